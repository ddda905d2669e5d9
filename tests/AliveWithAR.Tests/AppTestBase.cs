global using System;
global using System.IO;
global using Player;
global using UnityEngine;
global using Xunit;
using System.Collections.Specialized;
using UnityEngine.SceneManagement;

// The engine stand-in is one static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AliveWithAR.Tests
{
    // What every test class shares: a new data folder each test (the Player's under player/, the server's under
    // server/), the Player's typed commands, and the AppServer in-process for the classes that start it.
    public abstract class AppTestBase : IDisposable
    {
        protected readonly string m_Data = Path.Combine(Path.GetTempPath(), "awar-" + Guid.NewGuid().ToString("N"));
        protected readonly PlayerCommands m_Player = new PlayerCommands();
        protected WebService.AppServer m_Server;

        public virtual void Dispose()
        {
            m_Server?.Stop();
            Directory.Delete(m_Data, true);
        }

        protected string Local(string file) => Path.Combine(m_Data, "player", file);
        protected string Server(string file) => Path.Combine(m_Data, "server", file);
        protected static Toolbox Box => Singleton<Toolbox>.Instance;

        protected static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        // The AppServer in-process, with a copy of its catalogue when asked.
        protected void StartServer(bool catalogue)
        {
            string from = Path.Combine(AppContext.BaseDirectory, "data");
            foreach (string f in catalogue ? Directory.GetFiles(from, "*", SearchOption.AllDirectories) : new string[0])
            {
                string dest = Server(Path.GetRelativePath(from, f));
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                File.Copy(f, dest);
            }
            m_Server = new WebService.AppServer(Server(""), 0);
            m_Server.Start();
        }

        // An account made on the server with the code it sent.
        protected void ServerAccount(string phone, string password, string nickname)
        {
            m_Server.Methods["getSmsCode"](new NameValueCollection { { "phone", phone } });
            m_Server.Methods["userSignup"](new NameValueCollection { { "phone", phone }, { "password", password }, { "nickname", nickname }, { "code", m_Server.Accounts.SentCode(phone) } });
        }

        // The engine on the Player's data folder; the web helper points at the server, else at a closed loopback port.
        protected void Init()
        {
            Scenes.Init(Local(""), m_Server == null ? "http://127.0.0.1:9/app_http_service.jspx?" : m_Server.BaseUrl);
        }

        // Scene 0 loaded and its first frame run, then the commands.
        protected void Load(params string[] commands)
        {
            SceneManager.LoadScene(0);
            EngineHost.Step();
            Do(commands);
        }

        // A start of the Player on the same data folder, then the commands.
        protected void Start(params string[] commands)
        {
            Init();
            Load(commands);
        }

        protected virtual void Do(params string[] commands)
        {
            foreach (string c in commands)
            {
                Assert.Equal("", m_Player.Execute(c));
            }
        }

        protected string Show(params string[] commands)
        {
            Do(commands);
            return m_Player.Execute("show");
        }

        // Into the AR scene from the welcome page's trial button.
        protected void Trial()
        {
            Do("click TrialButton", "wait 3");
        }
    }
}
