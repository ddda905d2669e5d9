using System;
using System.IO;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;
namespace AliveWithAR.Tests
{
    public class TmpPlayerCheck
    {
        readonly ITestOutputHelper o;
        public TmpPlayerCheck(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void Check()
        {
            string d = Path.Combine(Path.GetTempPath(), "tmpcheck" + Guid.NewGuid().ToString("N"));
            Scenes.Init(d, "http://127.0.0.1:9/x?");
            SceneManager.LoadScene(0);
            EngineHost.Step();
            var p = new PlayerCommands();
            p.Execute("wait 5");
            Toolbox.RegisterComponent<WaitingPanelScript>().ShowWaitingPanel("wait please");
            UnityEngine.Object.FindObjectOfType<StartScene.StartSceneClass>().SetNotifyMsg("toast!");
            p.Execute("wait 0.5");
            o.WriteLine(p.Execute("show"));
            Toolbox.RegisterComponent<WaitingPanelScript>().SetPanelIntent(1, "done", 0, null);
            o.WriteLine(p.Execute("click PanelButton"));
            p.Execute("wait 1");
            o.WriteLine("--\n" + p.Execute("show"));
            p.Execute("click TrialButton");
            p.Execute("wait 0.3");
            o.WriteLine("--\n" + p.Execute("show"));
        }
    }
}
