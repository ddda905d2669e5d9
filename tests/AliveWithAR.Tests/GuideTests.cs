/*
 * These tests check the start scene's intro movie, startup spinner, instruction guide, pattern
 * page, about panel and activation help. The constructor starts an AppServer with an empty data
 * folder and points the engine at it, but it loads no scene. Each test loads scene 0 itself
 * through StartApp, with a wait it picks, so the scene can be checked at different moments of
 * startup. Sign-in tests first create the account on the server side and then sign in through the
 * typed commands. Some tests push pages straight onto the scene's PageStackManager to reach a
 * state the commands do not reach.
 */
namespace AliveWithAR.Tests
{
    // The intro movie, the instruction guide with its pattern page, the about panel and the activation help, as a
    // new user meets them: the start scene built by the Player, the typed commands, the AppServer in-process.
    public class GuideTests : AppTestBase
    {
        /// <summary>
        /// Path prefix of the guide pages in the show dump.
        /// </summary>
        const string Guide = "StartCanvas/InstructionPageRoot/";

        public GuideTests()
        {
            // No catalogue is copied; the server only needs to create accounts and answer sign-in.
            StartServer(false);
            Init();
        }

        void StartApp(float seconds)
        {
            // Load also runs scene 0's first frame before the wait.
            Load("wait " + seconds);
        }

        // A signed-in user on the main menu.
        void SignInToMenu()
        {
            // The account is created on the server, with the code read back from its accounts,
            // before the app starts.
            ServerAccount("13800002222", "abc123", "小明");
            StartApp(10);
            Do("click SignInButton", "wait 1", "type PhoneInput 13800002222", "type PasswordInput abc123", "click NextButton", "wait 4");
            // Page 1 is the main menu.
            Assert.Contains("StartCanvas/MainPageButton [Page 1]", m_Player.Execute("show"));
        }

        [Fact]
        public void FirstStartPlaysTheMovieThenTheSpinnerRunsTheStartupThenWelcomeAndEscapeQuits()
        {
            StartApp(1);
            Assert.Contains("StartCanvas/IntroMoviePage [Page 7] [Movie] PLAYING", m_Player.Execute("show"));
            Assert.DoesNotContain("StartupWaitingPage", m_Player.Execute("show"));

            // the movie ends at 3 s; the page closes half a second later
            Assert.Contains("[Movie] REACHED_END 3.0/3.0 s", Show("wait 2.4"));
            string shown = Show("wait 0.6");
            Assert.Contains("StartCanvas/StartupWaitingPage [Page 11]", shown);

            shown = Show("wait 5");
            Assert.DoesNotContain("IntroMoviePage", shown);
            Assert.DoesNotContain("StartupWaitingPage", shown);

            // the faded-out movie page shown again with the movie
            Find<StartScene.StartSceneClass>().GetComponent<PageStackManager>().PushPage(7, 1, new StartScene.IntroMoviePageIntent { m_PlayMovie = 1 });
            Assert.Contains("StartCanvas/IntroMoviePage [Page 7] [Movie] PLAYING", Show("wait 1"));
            Assert.Equal(1f, Find<StartScene.IntroMoviePage>().GetComponent<UnityEngine.UI.RawImage>().color.a);
            Do("wait 3");
            foreach (string button in new[] { "SignUpButton", "SignInButton", "TrialButton", "InstructButton" })
            {
                // shown still holds the dump taken after the 5-second wait, and the added newline
                // lets the pattern's trailing newline match the last line.
                Assert.Matches("UserLogRootPage/Buttons/\\w+Root/" + button + " \\[Button\\]\n", shown + "\n");
            }

            Do("key Escape");
            // Escape on the welcome page sets the engine host's quit flag.
            Assert.True(EngineHost.QuitRequested);
        }

        [Fact]
        public void MoviePausedWhileLoadingPlaysWhenTheAppResumes()
        {
            StartApp(0.03f);
            // At 0.03 seconds the movie is still loading; after the pause and resume it stands at
            // 0.5 seconds after 0.5 seconds of waiting, so it begins counting from the resume.
            Assert.Contains("[Movie] PLAYING 0.5/3.0 s", Show("app pause", "app resume", "wait 0.5"));
        }

        [Fact]
        public void SceneZeroLoadedAgainInTheSameRunPlaysNoMovie()
        {
            StartApp(10);
            // The second load in the same run gets no movie and reaches the welcome page within 2
            // seconds.
            StartApp(0);
            Assert.DoesNotContain("IntroMoviePage", m_Player.Execute("show"));
            string shown = Show("wait 2");
            Assert.DoesNotContain("IntroMoviePage", shown);
            Assert.Contains("StartCanvas/UserLogRootPage [Page 2]", shown);
        }

        [Fact]
        public void MissingMovieFileLeadsOnToTheSpinner()
        {
            string movie = Path.Combine(Application.streamingAssetsPath, "IntroMovie.mp4");
            // The movie lives in the shared streaming assets folder, so the finally block moves it
            // back for the tests that follow.
            File.Move(movie, movie + ".away");
            try
            {
                StartApp(3);
                Assert.Contains("StartCanvas/IntroMoviePage [Page 7] [Movie] ERROR", m_Player.Execute("show"));
                Assert.Contains("StartCanvas/StartupWaitingPage [Page 11]", Show("wait 3"));
                // Error at 3 seconds, spinner by 6 seconds, welcome page by 11 seconds.
                Assert.Contains("StartCanvas/UserLogRootPage [Page 2]", Show("wait 5"));
            }
            finally
            {
                File.Move(movie + ".away", movie);
            }
        }

        [Fact]
        public void GuideOpensFromWelcomePagesThroughAllPagesAndCloses()
        {
            StartApp(10);
            // The first guide page, InstructionPage1, is page 0; page 1 is the pattern page, and
            // the pages after it keep matching numbers.
            Assert.Contains(Guide + "InstructionPage1 [Page 0]", Show("click InstructButton", "wait 1"));

            // page 0 has no next button: a left swipe goes on
            Assert.Contains(Guide + "InstructionPage2 [Page 2]", Show("drag 1000 360 200 360 0.3", "wait 1"));
            foreach (int page in new[] { 3, 4, 5 })
            {
                Assert.Contains(Guide + "InstructionPage" + page + " [Page " + page + "]", Show("click NextButton", "wait 1"));
            }
            foreach (int page in new[] { 4, 3, 2 })
            {
                Assert.Contains(Guide + "InstructionPage" + page + " [Page " + page + "]", Show("click PrevButton", "wait 1"));
            }
            // Prev from page 2 goes back to page 0, past the pattern page.
            Assert.Contains(Guide + "InstructionPage1 [Page 0]", Show("click PrevButton", "wait 1"));

            string shown = Show("click CloseButton", "wait 1");
            Assert.DoesNotContain("InstructionPageRoot", shown);
            Assert.Contains("UserLogRootPage/Buttons/InstructRoot/InstructButton [Button]", shown);
            Assert.DoesNotContain("(disabled)", shown);

            // shown again directly, without the fade-in, after the fade-out
            Find<StartScene.StartSceneClass>().GetComponent<PageStackManager>().PushPage(3, 1);
            Assert.Contains(Guide + "InstructionPage1 [Page 0]", m_Player.Execute("show"));
        }

        [Fact]
        public void PatternPageSavesItsImageIntoTheAlbumAndShowsTheToast()
        {
            StartApp(10);
            string shown = Show("click InstructButton", "wait 1", "click PatternButton2", "wait 1", "click DownloadButton");

            // The image is saved under the Player's own data folder.
            Assert.True(File.Exists(Local("DCIM/pattern_2.png")));
            Assert.Contains("StartCanvas/NotifyMsg/NotifyText [Text] \"扫描卡片存储完毕！\"", shown);
            // Closing the pattern page returns to guide page 0.
            Assert.Contains(Guide + "InstructionPage1 [Page 0]", Show("click PatternCloseButton", "wait 1"));
        }

        [Fact]
        public void GuideStaysAtItsFirstAndLastPageAndUnderThePatternPage()
        {
            StartApp(10);
            // A rightward swipe on page 0 leaves page 0 in place.
            Assert.Contains(Guide + "InstructionPage1 [Page 0]", Show("click InstructButton", "wait 1", "drag 200 360 1000 360 0.3", "wait 1"));

            // a swipe on page 0 under the open pattern page leaves page 0 where it is
            string shown = Show("click PatternButton1", "wait 1", "drag 1000 360 200 360 0.3", "wait 1");
            Assert.Contains(Guide + "InstructionPatternPage [Page 1]", shown);
            Assert.DoesNotContain("InstructionPage2", shown);

            // The pattern page is closed, a swipe goes to page 2, and three Next clicks reach page
            // 5.
            Do("click PatternCloseButton", "wait 1", "drag 1000 360 200 360 0.3", "wait 1", "click NextButton", "wait 1",
                "click NextButton", "wait 1", "click NextButton", "wait 1");
            shown = Show("drag 1000 360 200 360 0.3", "wait 1");
            Assert.Contains(Guide + "InstructionPage5 [Page 5]", shown);
            // A further left swipe stays on page 5, which has no Next button.
            Assert.DoesNotContain("NextButton", shown);
        }

        [Fact]
        public void AboutPanelOpensFromTheMenuAndCloses()
        {
            SignInToMenu();
            string shown = Show("click AboutButton", "wait 1.5");
            Assert.Contains("StartCanvas/AboutPanel/AboutCloseButton [Button]", shown);
            // While the panel is open the About button is disabled; it is enabled again once the
            // panel closes.
            Assert.Contains("MainPageButton/AboutButton [Button] \"关于\" (disabled)", shown);

            shown = Show("click AboutCloseButton", "wait 1.5");
            Assert.DoesNotContain("AboutPanel", shown);
            Assert.Contains("MainPageButton/AboutButton [Button] \"关于\"", shown);
            Assert.DoesNotContain("(disabled)", shown);
        }

        [Fact]
        public void ActivationHelpOpensFromTheCodePageAndCloses()
        {
            SignInToMenu();
            // These steps lead from the menu to the activation code input page.
            Do("click ProductButton", "wait 6", "click ProductHelp", "wait 2", "click DownloadButton", "wait 1");
            string shown = Show("click ActivateHelpButton", "wait 1");
            Assert.Contains("ProductPageRoot/ActivateHelpPage/HelpCloseButton [Button]", shown);

            shown = Show("click HelpCloseButton", "wait 1");
            Assert.DoesNotContain("ActivateHelpPage", shown);
            Assert.Contains("ActivateCodeInputPage/ActivateHelpButton [Button]", shown);
        }
    }
}
