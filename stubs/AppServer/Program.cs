// Replacement of the app's web service: the program's start.
using System;
using System.IO;
using System.Threading;

namespace WebService
{
    /// <summary>
    /// dotnet run --project stubs/AppServer -- [--port 8088] [--data DIR]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = 8088;
            // default: the data folder built beside the program (a copy of stubs/AppServer/data)
            string data = Path.Combine(AppContext.BaseDirectory, "data");
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                else if (args[i] == "--data")
                    data = args[i + 1];
                else
                {
                    Console.WriteLine("usage: AppServer [--port 8088] [--data DIR]");
                    return;
                }
            }

            AppServer server = new AppServer(data, port);
            server.Start();
            Console.WriteLine("AppServer on " + server.BaseUrl + " data " + server.DataDir);
            ManualResetEvent quit = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; quit.Set(); };
            quit.WaitOne();
            server.Stop();
        }
    }
}
