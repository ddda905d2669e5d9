// The stand-in of the Unity player and the program's start: loads scene 0, runs frames, reads typed commands.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = "playerdata";
            string service = "http://127.0.0.1:8088/app_http_service.jspx?";
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                {
                    data = args[++i];
                }
                else if (args[i] == "--service" && i + 1 < args.Length)
                {
                    service = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: Player [--data DIR] [--service URL]");
                    return 2;
                }
            }

            Scenes.Init(Path.GetFullPath(data), service);
            SceneManager.LoadScene(0);
            EngineHost.Step();

            PlayerCommands commands = new PlayerCommands();
            string line;
            // Frames advance only when a command steps or waits, so no time passes between
            // commands, unlike the Unity player, which runs frames continuously.
            while (!commands.QuitRequested && !EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                {
                    Console.WriteLine("> " + line);
                }
                string answer;
                try
                {
                    answer = commands.Execute(line);
                }
                catch (Exception e)
                {
                    answer = "error: " + e.GetType().Name + ": " + e.Message;
                }
                if (answer.Length > 0)
                {
                    Console.WriteLine(answer);
                }
            }
            if (EngineHost.QuitRequested)
            {
                Console.WriteLine("the app quit");
            }
            // as the Unity player does on quit
            PlayerPrefs.Save();
            return 0;
        }
    }
}
