using System.IO;
using Player;
using UnityEngine;
using Xunit;
namespace AliveWithAR.Tests
{
    public class DebugTmp7
    {
        [Fact]
        public void Dump()
        {
            string data = Path.Combine(Path.GetTempPath(), "awar-dbg7" + System.Guid.NewGuid());
            var p = new PlayerCommands();
            Scenes.Init(data, "http://127.0.0.1:9/app_http_service.jspx?");
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            EngineHost.Step();
            var sw = new StringWriter();
            foreach (var c in new[] { "wait 10", "click TrialButton", "wait 5", "show", "click HelpPage0", "wait 1", "click HelpPage1", "wait 1", "target card_demo2 found", "wait 3", "show", "tap 705 429", "wait 1", "show" }) sw.WriteLine("> " + c + "\n" + p.Execute(c));
            File.WriteAllText("/tmp/dbg7.txt", sw.ToString());
        }
    }
}
