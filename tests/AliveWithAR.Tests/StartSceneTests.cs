/*
 * Checks scene 0 on a fresh start: the page stack's return codes while a fade runs and for an
 * unknown page id, and a waiting panel made tap-to-close. The constructor gives each test a new
 * data folder. Each test waits 10 s for start-up before reaching into components.
 */
namespace AliveWithAR.Tests
{
    public class StartSceneTests : AppTestBase
    {
        // A new data folder each test; the web helper points at a closed loopback port.
        public StartSceneTests()
        {
            Start();
        }

        [Fact]
        public void PageStackRefusesChangesDuringFadeAndUnknownPages()
        {
            m_Player.Execute("wait 10");
            PageStackManager stack = Find<StartScene.StartSceneClass>().GetComponent<PageStackManager>();

            // Page id 42 is unknown, so both push and replace return -1.
            Assert.Equal(-1, stack.PushPage(42, 0, null));
            Assert.Equal(-1, stack.ReplacePage(42, 0));

            // This replace returns 1 and starts a fade. The push and pop right after it return 0,
            // and the next asserts show they changed nothing: the main menu is up and
            // UserLogRootPage is absent.
            Assert.Equal(1, stack.ReplacePage(1, 0));
            Assert.Equal(0, stack.PushPage(2, 1));
            Assert.Equal(0, stack.PopPage());

            m_Player.Execute("wait 2");
            string shown = m_Player.Execute("show");
            Assert.Contains("MainPageButton/StartRoot/StartButton [Button]", shown);
            Assert.DoesNotContain("UserLogRootPage", shown);

            // Once the fade is over, a pop returns 1 and removes the main menu.
            Assert.Equal(1, stack.PopPage());
            m_Player.Execute("wait 2");
            Assert.DoesNotContain("MainPageButton", m_Player.Execute("show"));
            Assert.Equal(1, stack.PopPage());
            m_Player.Execute("wait 1");
            Assert.Equal(-1, stack.PopPage());
        }

        // A waiting panel made tap-to-close in the frame it shows closes on a tap.
        [Fact]
        public void WaitingPanelMadeTapToCloseAsItShowsClosesOnATap()
        {
            m_Player.Execute("wait 10");
            WaitingPanelScript waiting = Toolbox.RegisterComponent<WaitingPanelScript>();
            waiting.ShowWaitingPanel("a");
            // The intent is set in the same frame as the panel is shown, before any wait.
            waiting.SetPanelIntent(1, "b", 0, null);
            Do("wait 1", "click PanelButton", "wait 1");
            Assert.DoesNotContain("PanelText", m_Player.Execute("show"));
        }
    }
}
