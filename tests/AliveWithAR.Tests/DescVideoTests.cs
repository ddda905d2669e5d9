/*
 * Every test here starts the Player through the base class's Start without an AppServer, so the
 * web helper points at the closed loopback port and everything runs on the bundled demo data. The
 * constructor brings each test into the AR scene past the help pages. A test then marks the second
 * demo card found and drives taps, drags, pinches and waits as typed commands, asserting on the
 * text of the "show" dump. Where a command cannot reach a value, a test reads or sets engine
 * objects directly through Find and the Toolbox singleton.
 */
namespace AliveWithAR.Tests
{
    // The description overlays and the video part of the second demo card's model, as a new user meets them: trial
    // from the welcome page, the first-run help tapped through, the card found, taps on the model's parts (screen
    // points of Body, PlayButton, Book, Board, RepeatButton, RandomButton).
    public class DescVideoTests : AppTestBase
    {
        /// <summary>
        /// Each constant is a whole typed command, so it can be passed to Do or Show among other
        /// commands.
        /// </summary>
        const string Body = "tap 640 381", PlayButton = "tap 705 429", Book = "tap 746 381", Board = "tap 534 381";
        const string RepeatButton = "tap 575 429", RandomButton = "tap 640 459";

        public DescVideoTests()
        {
            // xUnit makes a new instance for each test, so every test begins after this same
            // sequence: ten seconds of startup, the trial button, then both help pages clicked
            // away.
            Start("wait 10", "click TrialButton", "wait 5", "click HelpPage0", "wait 1", "click HelpPage1", "wait 1");
        }

        void Found()
        {
            // Kept apart from the constructor so a test can change state first; the missing-file
            // test changes a video's file path before the card is found.
            Do("target card_demo2 found", "wait 3");
        }

        [Fact]
        public void BookOpensModelViewThatTurnsZoomsShowsTopicsAndCloses()
        {
            Found();
            // The Book tap opens the first description overlay with its three view buttons listed
            // in this order, starting at yaw 0, tilt 0.5 and distance 5.
            string shown = Show(Book, "wait 3");
            Assert.Contains("DescTemp1 [Backdrop on screen]", shown);
            Assert.Matches("Buttons/整体 .*\n.*Buttons/细节 .*\n.*Buttons/内部 ", shown);
            Assert.Contains("[3D view \"DemoWhole(Clone)\" yaw 0.00 tilt 0.50 distance 5.00]", shown);
            // The window's render texture is kept so the end of the test can check what happened
            // to it.
            RenderTexture first = Find<DescCameraScript>().m_RT;

            // A 300-pixel drag to the right and a pinch spreading from 100 to 400 change the view,
            // and the new yaw -0.98 and distance 4 remain when the detail model replaces the whole
            // model.
            shown = Show("drag 700 360 1000 360 1", "pinch 780 360 100 400 1", "click 细节");
            Assert.Contains("[3D view \"DemoDetail(Clone)\" yaw -0.98 tilt 0.50 distance 4.00]", shown);
            Assert.Contains("[3D view \"DemoInside(Clone)\"", Show("click 内部"));

            shown = Show("click Desc1Close", "wait 3");
            Assert.Contains("DescTemp1 [Backdrop off screen]", shown);
            Assert.DoesNotContain("3D view", shown);
            // The Body tap playing the spin animation shows that taps reach the model again once
            // the overlay is closed.
            Assert.Contains("playing \"spin\"", Show(Body, "wait 0.5"));

            // opened again: the window's render texture is made anew and the old one let go
            Do(Book, "wait 3");
            // Unity's overloaded == reports a destroyed Object as equal to null, so this proves
            // the old texture was destroyed and not merely dropped.
            Assert.True(first == null);
        }

        [Fact]
        public void BoardOpensPanelsThatPageAndClose()
        {
            Found();
            string shown = Show(Board, "wait 1");
            Assert.Contains("DescTemp3 [Backdrop on screen]", shown);
            Assert.Contains("PanelButtons/PanelButton1(Clone) [Button] \"图集\"", shown);

            // Two Next clicks go from page 1 to page 3 of 3, and the panel buttons leave the dump
            // while a panel is open.
            shown = Show("click PanelButton0(Clone)", "wait 1", "click Panel0Next", "wait 0.5", "click Panel0Next", "wait 0.5");
            Assert.Contains("DescPanel0(Clone) [Panel page 3/3]", shown);
            Assert.DoesNotContain("PanelButton0", shown);
            Assert.Contains("[Panel page 2/3]", Show("click Panel0Prev", "wait 0.5"));

            shown = Show("click Panel0Close", "wait 1");
            Assert.DoesNotContain("[Panel", shown);
            Assert.Contains("PanelButton0(Clone) [Button]", shown);
            shown = Show("click Desc3Close", "wait 2");
            Assert.Contains("DescTemp3 [Backdrop off screen]", shown);
            // Once the board overlay closes, the card's AR model is listed again.
            Assert.Contains("mdl_demo2(Clone) [AR object", shown);
        }

        [Fact]
        public void VideoButtonsPlayTheClipsInOrderRoundAndRoundAndAtRandom()
        {
            Found();
            string shown = Show(PlayButton, "wait 1");
            // One second after the Play tap the first clip is at 1.0 of its 4.0 seconds.
            Assert.Contains("VideoPlayer0 [Movie] PLAYING 1.0/4.0 s [Video \"vid_demo1.mp4\"]", shown);
            Assert.Contains("Screen [Video quad movie, on the card]", shown);

            // end of the first clip, the gap, then the second clip; after it the player is given back
            Assert.Contains("PLAYING 0.9/3.0 s [Video \"vid_demo2.mp4\"]", Show("wait 7"));
            // By 14 seconds the second clip, begun at about 7.1 seconds, has ended, and the player
            // reports NOT_READY.
            Assert.Contains("VideoPlayer0 [Movie] NOT_READY", Show("wait 6"));

            // round and round: after the second clip the first again
            Assert.Matches("PLAYING 0.\\d/3.0 s \\[Video \"vid_demo2.mp4\"\\]", Show(RepeatButton, "wait 8"));
            // After the second clip ends, the first clip plays again.
            Assert.Matches("PLAYING 1.\\d/4.0 s \\[Video \"vid_demo1.mp4\"\\]", Show("wait 7"));

            // at random: a clip of the group starts, and clips go on without end
            Assert.Contains("[Movie] PLAYING 1.0/", Show(RandomButton, "wait 1"));
            for (int i = 0; i < 4; i++)
            {
                // Sixteen seconds of checks in four-second steps: at each step the player is
                // playing or has just reached the end of one of the two clips, and it never
                // reports NOT_READY.
                Assert.Matches("\\[Movie\\] (PLAYING|REACHED_END) .* \\[Video \"vid_demo[12].mp4\"\\]", Show("wait 4"));
            }
        }

        [Fact]
        public void MissingVideoFileIsReportedOnceAndTheGroupGoesOn()
        {
            // The file is changed before Found so the video part meets the broken path when it
            // first plays.
            Box.m_VideoFileInfoManager.GetVideoAssetInfo("vid_demo1").m_File = "videos/gone.mp4";
            Found();

            Assert.Contains("[Movie] ERROR 0.0/0.0 s [Video \"gone.mp4\"]", Show(PlayButton, "wait 1"));
            // The second clip is at 1.9 seconds after 5 seconds in all, so it began about 3.1
            // seconds after the failed first clip.
            Assert.Contains("PLAYING 1.9/3.0 s [Video \"vid_demo2.mp4\"]", Show("wait 4"));
        }

        [Fact]
        public void VideoGoesFullScreenInTheCloseUpWhereItsCameraFollowsTheARCamera()
        {
            Found();
            // Losing the card while a clip plays puts the video full screen; closing the close-up
            // and finding the card again returns it to the card.
            Assert.Contains("Screen [Video quad movie, full screen]", Show(PlayButton, "wait 1", "target card_demo2 lost", "wait 2"));
            Assert.Contains("Screen [Video quad movie, on the card]", Show("click CenterCloseButton", "wait 2", "target card_demo2 found", "wait 2"));

            Camera ar = Find<ARObjManager>().m_ARCam;
            ar.transform.position = new Vector3(5, 20, -40);
            ar.fieldOfView = 45;
            // One 0.1-second step lets the full-screen video camera copy the moved AR camera's
            // position and field of view.
            Do("wait 0.1");
            Camera video = Find<FullScreenVideoCam>().GetComponent<Camera>();
            Assert.Equal(ar.transform.position, video.transform.position);
            Assert.Equal(45, video.fieldOfView);
        }

        [Fact]
        public void ColourTunerStepsTheVideoColourWhileTheScreenIsOn()
        {
            Found();
            // Tracing the wrap: 255 minus one gives 254, plus one gives 255, plus one again gives
            // 0; for blue, 255 plus one wraps to 0, then minus one gives 255.
            Assert.Contains("Canvas/Edit/RText [Text] \"254\"", Show("click RDeBtn"));
            Assert.Contains("Canvas/Edit/RText [Text] \"0\"", Show("click RInBtn", "click RInBtn"));
            Assert.Contains("Canvas/Edit/BText [Text] \"255\"", Show("click BInBtn", "click BDeBtn"));

            // hidden with the screen when the close-up is closed, back when the card is found again
            Assert.DoesNotContain("Canvas/Edit", Show("target card_demo2 lost", "wait 2", "click CenterCloseButton", "wait 2"));
            // The blue value of 255 set before the close is kept when the tuner comes back.
            Assert.Contains("Canvas/Edit/BText [Text] \"255\"", Show("target card_demo2 found", "wait 2"));
        }

        [Fact]
        public void VideoQuadPutFullScreenBeforeItsFirstInitStaysFullScreen()
        {
            // The model is instantiated straight from Resources and never found, so its quad is
            // moved full screen before it has been initialised, and with no clip loaded it shows
            // blank.
            VideoSetRTClass quad = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("mdl_demo2")).GetComponentInChildren<VideoSetRTClass>(true);
            quad.ChangeRoot(1, Find<ARObjManager>().m_VideoCam);
            Assert.Contains("Screen [Video quad blank, full screen]", Show("wait 0.1"));
        }

        [Fact]
        public void IdlePictureGivenLaterIsFittedToThePlayersOwnIdleSize()
        {
            VideoControl.VideoPlayerControlClass second = Find<VideoControl.VideoPlayerControlManager>().GetController(1);
            second.SetIdleTexture(new Texture2D(640, 360), VideoControl.VideoPlayerControlClass.IdleTextureBlitMode.Crop);
            float asp = 0;
            bool alpha = false;
            Assert.IsType<RenderTexture>(second.GetTexture(ref asp, ref alpha));
            // An aspect of 2 comes from the player's own idle size and not from the 640 by 360
            // picture, which would give about 1.78.
            Assert.Equal(2, asp);
        }

        // Rules under the jobs.

        // A follow-on group queued behind the one playing goes with it when the card is lost or the video is reset.
        [Fact]
        public void LostOrResetVideoDropsItsQueuedFollowOn()
        {
            Found();
            ARObjVideoAnimClass video = Find<ARObjVideoAnimClass>();
            // The trigger animation is started directly instead of through a tap.
            video.StartPlayTriggerAnim(0, 1);
            // The card is lost, the close-up closed and the card found again, and afterwards
            // nothing is playing.
            Do("wait 1", "target card_demo2 lost", "wait 0.1", "click CenterCloseButton", "wait 1", "target card_demo2 found");
            Assert.DoesNotContain("PLAYING", Show("wait 2"));
            video.StartPlayTriggerAnim(0, 1);
            Do("wait 1");
            // A reset while the first group plays removes its follow-on in the same way.
            video.ResetAnim();
            Assert.DoesNotContain("PLAYING", Show("wait 1"));
        }

        [Fact]
        public void GapAfterAClipFollowsTheToolboxGrabTimeElseTheClipsOwn()
        {
            Found();
            Box.m_VideoGrabTime = 0;
            // With a grab time of 0, the second clip is already showing at 4.5 seconds; at the
            // default timing of the earlier test it would start at about 7.1 seconds.
            Do(PlayButton, "wait 4.5");
            Assert.Contains("[Video \"vid_demo2.mp4\"]", m_Player.Execute("show"));
        }

        [Fact]
        public void ModelViewKeepsTiltAndDistanceWithinTheCameraLimits()
        {
            Found();
            // A long downward drag and a wide spreading pinch push the view to its lower limits,
            // tilt -0.30 and distance 1.30.
            Do(Book, "wait 3", "drag 700 100 700 650 4", "pinch 780 360 50 900 5");
            Assert.Contains("yaw 0.00 tilt -0.30 distance 1.30]", m_Player.Execute("show"));
            // An upward drag and four inward pinches push it to the upper limits, tilt 1.43 and
            // distance 10.00.
            Do("drag 700 650 700 100 4", "pinch 780 360 900 50 2", "pinch 780 360 900 50 2", "pinch 780 360 900 50 2", "pinch 780 360 900 50 4");
            Assert.Contains("tilt 1.43 distance 10.00]", m_Player.Execute("show"));
        }

        [Fact]
        public void DispatcherRefusesAnIdWithoutDescriptionAndInputStaysOpen()
        {
            Found();
            DescSceneDispatcher dispatcher = Find<DescSceneDispatcher>();
            // Id 99 has no description in either mode, so both calls return false.
            Assert.False(dispatcher.PrepareDescSceneMode(3, 99));
            Assert.False(dispatcher.PrepareDescSceneMode(1, 99));
            // After the refusals the dispatcher's CanvasGroup still blocks raycasts, and taps
            // still reach the model.
            Assert.True(dispatcher.GetComponent<CanvasGroup>().blocksRaycasts);
            Assert.Contains("playing \"spin\"", Show(Body, "wait 0.5"));
        }
    }
}
