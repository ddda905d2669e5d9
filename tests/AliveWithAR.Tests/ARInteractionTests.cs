using System.Collections.Generic;
using Vuforia;

namespace AliveWithAR.Tests
{
    // Taps, gestures, combinations, the AR buttons, pause and the first-run help as a user meets them: trial from the
    // welcome page, cards shown with `target`, touches with tap/drag/pinch. Screen points: the first demo object's Head
    // at 640 360 and Body at 640 430, empty space at 300 600, the info panel over x 50..530.
    public class ARInteractionTests : AppTestBase
    {
        const string Demo1 = "card_demo1/mdl_demo1(Clone) [AR object";

        public ARInteractionTests()
        {
            Start("wait 10");
        }

        // Into the AR scene as a user who has seen the help, with the first demo card's object shown.
        void Enter(bool card = true)
        {
            Box.SetShowHelpState(0);
            Trial();
            if (card)
            {
                Do("target card_demo1 found", "wait 1.1");
            }
        }

        [Fact]
        public void HelpShowsOnTheFirstVisitPagedAndClosedAndNotAgain()
        {
            string shown = Show("click TrialButton", "wait 3", "target card_demo1 found", "wait 1.1");
            Assert.Contains("Canvas/DescTempStartUp/HelpPage0 [Page 0] [Button]", shown);
            Assert.Contains("ReturnButton [Button] (disabled)", shown);
            Assert.DoesNotContain("[AR object", shown);

            Assert.Contains("HelpPage1 [Page 1] [Button]", Show("click HelpPage0", "wait 0.5"));
            shown = Show("click HelpPage1", "wait 1.5");
            Assert.DoesNotContain("DescTempStartUp", shown);
            Assert.Contains("ReturnButton [Button]\n", shown);
            Assert.Contains(Demo1, shown);

            Do("click ReturnButton", "wait 3", "click TrialButton", "wait 3");
            Assert.DoesNotContain("DescTempStartUp", m_Player.Execute("show"));
            Assert.Equal(0, Box.GetShowHelpState());
        }

        [Fact]
        public void TapOnAPartPlaysItsClipWithItsSoundThenIdleAndEmptySpaceDoesNothing()
        {
            Enter();
            Assert.Contains(Demo1 + ", playing \"wave\"", Show("tap 640 360"));
            Assert.Contains(Demo1 + ", playing \"idle\"", Show("wait 1.5"));

            Assert.Contains(Demo1 + ", playing \"jump\"", Show("tap 640 430"));
            Assert.Contains("[sound \"jump sound\"]", Show("wait 0.3"));
            Assert.Contains(Demo1 + ", playing \"idle\"", Show("wait 1.2"));

            Assert.Contains(Demo1 + ", playing \"idle\"", Show("tap 300 600"));
        }

        [Fact]
        public void TapOnADescriptionPartOpensItsOverlay()
        {
            Enter(false);
            string shown = Show("target card_demo2 found", "wait 3", "tap 746 381", "wait 3");
            Assert.Contains("Canvas/DescTemp1 [Backdrop on screen]", shown);
            Assert.DoesNotContain("[AR object", shown);
        }

        [Fact]
        public void DemoCardsFoundTogetherChangePhaseAndIdle()
        {
            Enter();
            Assert.Contains("playing \"dance\"] [phase 1]", Show("target card_demo2 found", "wait 1.1"));
            // in phase 1 a tap's clip goes back to the dance
            Assert.Contains(Demo1 + ", playing \"wave\"] [phase 1]", Show("tap 640 360"));
            Assert.Contains(Demo1 + ", playing \"dance\"] [phase 1]", Show("wait 1.5"));

            string shown = Show("target card_demo2 lost", "wait 0.1");
            Assert.Contains(Demo1 + ", playing \"idle\"", shown);
            Assert.DoesNotContain("[phase", shown);
        }

        // The special card (id 7) shows no object, and glows only while it completes the first card's set.
        [Fact]
        public void SpecialCardGlowsOnlyWhenCombined()
        {
            Enter(false);
            string shown = Show("target card_special found", "wait 1");
            Assert.DoesNotContain("[Intro particle]", shown);
            Assert.DoesNotContain("[AR object", shown);

            shown = Show("target card_demo1 found", "wait 1.1");
            Assert.Contains("card_special/tar_special(Clone)/IntroParticle(Clone) [Intro particle]", shown);
            Assert.Contains(Demo1 + ", playing \"dance\"", shown);

            Assert.DoesNotContain("[Intro particle]", Show("target card_demo1 lost", "wait 0.1"));
        }

        [Fact]
        public void DragTurnsTheObjectOnItsCard()
        {
            Enter();
            Assert.Contains("[turned -87°]", Show("drag 400 200 700 200 0.5"));
            Assert.DoesNotContain("[turned", Show("drag 700 200 400 200 0.5"));
        }

        // Close-up: a quick sideways drag orbits, a pinch zooms within the distance limits (17.3 to 40), a drag after a
        // hold shifts the view.
        [Fact]
        public void CloseUpDragOrbitsPinchZoomsAndHoldDragShifts()
        {
            Enter();
            string shown = Show("target card_demo1 lost", "wait 0.5");
            Assert.Contains("[Close-up camera] [pan 0.00 tilt 0.50 distance 19.0 shift 0,0]", shown);
            Assert.Contains("CenterObjRoot/mdl_demo1(Clone) [AR object, playing \"wave\"", Show("tap 640 360"));
            Assert.Contains("[pan 5.41 tilt 0.50 distance 19.0 shift 0,0]", Show("drag 400 300 700 300 0.2", "wait 1"));
            Assert.Contains("distance 17.3 ", Show("pinch 640 360 100 400 0.5", "wait 1"));
            Assert.Contains("distance 40.0 ", Show("pinch 640 360 400 20 1", "wait 2"));
            Assert.Contains("tilt 0.42 distance 40.0 shift 0,109]", Show("drag 640 360 640 500 1.5", "wait 1"));
        }

        // A tap off the parts pauses the playing video object and the next resumes it.
        [Fact]
        public void TapOffThePartsPausesAndResumesAPlayingVideo()
        {
            Enter(false);
            Do("target card_demo2 found", "wait 3", "tap 705 429", "wait 1");
            Assert.Contains("VideoPlayer0 [Movie] PAUSED 1.0/4.0 s", Show("tap 300 600", "wait 2"));
            Assert.Contains("VideoPlayer0 [Movie] PLAYING 2.1/4.0 s", Show("tap 300 600", "wait 1"));
        }

        [Fact]
        public void InfoButtonShowsPagesThatScrollAndCloses()
        {
            Enter();
            Assert.Contains("InfoBg/InfoPage [Info page 1 of 2, scrolled to 0.00, \"mdl_demo1 page 1\"]", Show("click ShowInfoButton", "wait 1"));
            Assert.Contains("[Info page 2 of 2, scrolled to 1.00, \"mdl_demo1 page 2\"]", Show("drag 300 120 300 640 0.5", "drag 300 120 300 640 0.5"));
            Assert.Contains("[Info page 1 of 2, scrolled to 0.43, ", Show("drag 300 640 300 300 0.5"));
            Assert.DoesNotContain("[turned", m_Player.Execute("show"));
            Assert.DoesNotContain("InfoPage", Show("click ShowInfoButton", "wait 1"));
            Find<ARInfoPanelManager>().OpenPanelInstant();
            Assert.Contains("InfoBg/InfoPage [Info page 1 of 2, scrolled to 0.00, ", m_Player.Execute("show"));
        }

        // The replay button restarts the narration once it has ended (and has nothing to replay without a card).
        [Fact]
        public void ReplayButtonReplaysTheNarration()
        {
            Enter();
            Assert.DoesNotContain("narration", Show("wait 6.5"));
            Do("click HideButton", "wait 1.2");
            Assert.Contains(Demo1 + ", playing \"idle\", narration \"mdl_demo1 narration\"", Show("click ReplayVoiceButton"));

            Do("target card_demo1 lost", "wait 0.1", "click CenterCloseButton", "wait 0.1", "click ReplayVoiceButton");
            Assert.Contains("NotifyText [Text] \"请扫描卡片！\"", m_Player.Execute("show"));
        }

        // The second demo object has narration and pages in locale 1 too: choosing it (the toggles act as one group)
        // plays and shows those. The first has locale 0 only: with it alone shown, locale 1 brings a notice.
        [Fact]
        public void LocaleToggleSwitchesNarrationAndPagesOrGivesANotice()
        {
            Enter(false);
            Do("target card_demo2 found", "wait 1.1", "click ChangeLocaleButton", "wait 0.5");
            string shown = Show("click Btn_1", "wait 1", "click ShowInfoButton", "wait 1");
            Assert.DoesNotContain("NotifyText", shown);
            Assert.Contains("LocalePanel/Btn_0 [Toggle] off", shown);
            Assert.Contains("card_demo2/mdl_demo2(Clone) [AR object, playing \"idle\", narration \"mdl_demo2 narration (locale 1)\"", shown);
            Assert.Contains("[Info page 1 of 1, scrolled to 0.00, \"mdl_demo2 page 1 (locale 1)\"]", shown);
            Assert.Equal(1, PlayerPrefs.GetInt("Locale"));
            GameObject.Find("card_demo2/mdl_demo2(Clone)").GetComponent<ARObjCommentaryClass>().PlayVoice(0, false, 0);
            Assert.Contains("playing \"idle\", narration \"mdl_demo2 narration\", info panel", m_Player.Execute("show"));

            Do("target card_demo2 lost", "wait 0.1", "click CenterCloseButton", "target card_demo1 found", "wait 1.1");
            Do("click ChangeLocaleButton", "wait 0.5", "click Btn_0", "wait 0.5");
            Assert.DoesNotContain("NotifyText", m_Player.Execute("show"));
            shown = Show("click ChangeLocaleButton", "wait 0.5", "click Btn_1", "wait 0.5");
            Assert.Contains("NotifyText [Text] \"当前展品只支持中文！\"", shown);
            Assert.Contains(Demo1 + ", playing \"idle\", narration \"mdl_demo1 narration\"", shown);
        }

        [Fact]
        public void CameraButtonSwitchesCameraAndFocusButtonsRefocus()
        {
            Enter();
            Assert.Contains("ARCamera [Back camera]", m_Player.Execute("show"));
            Assert.Contains("ARCamera [Front camera, focusing]", Show("click ChangeCamButton"));
            Assert.Contains("ARCamera [Front camera]", Show("wait 1.2"));
            Assert.Contains("ARCamera [Front camera, focusing]", Show("click FocusRButton"));
            Assert.Contains("ARCamera [Back camera, focusing]", Show("wait 1.2", "click ChangeCamButton", "click FocusLButton"));
        }

        // At start the scene opens the camera last chosen.
        [Fact]
        public void SceneStartOpensTheCameraLastChosen()
        {
            CameraDevice.Instance.Init(CameraDevice.CameraDirection.CAMERA_BACK);
            Box.m_bBackCamera = false;
            Enter(false);
            Assert.Contains("ARCamera [Front camera]", m_Player.Execute("show"));
        }

        [Fact]
        public void SidePanelsHideAfterFiveIdleSecondsAndTheHideButtonBringsThemBack()
        {
            Enter();
            Assert.Contains("LeftPanel/ReturnButton [Button]\n", Show("wait 3.5"));
            string shown = Show("wait 3");
            Assert.Contains("LeftPanel/ReturnButton [Button] (off screen) (disabled)", shown);
            Assert.Contains("RightPanel/ReplayVoiceButton [Button] (off screen) (disabled)", shown);

            Assert.Contains("LeftPanel/ReturnButton [Button]\n", Show("click HideButton", "wait 1.2"));
            Assert.Contains("(off screen) (disabled)", Show("wait 5"));
        }

        // The side columns and the hide button's holder slide between their own start and end positions, both ways.
        [Fact]
        public void SidePanelsAndHideButtonSlideBetweenTheirOwnPositions()
        {
            Enter();
            foreach (string shown in new[] { Show("wait 5.6"), Show("wait 1", "click HideButton", "wait 0.7") })
            {
                Assert.Contains("LeftPanel/ReturnButton [Button] (off screen) (disabled)", shown);
                Assert.Contains("HideRoot/HideButton [Button] (off screen)", shown);
            }
        }

        // Opened again after a manual close, the language panel stays its full five seconds.
        [Fact]
        public void LocalePanelStaysFiveSecondsEachTimeItOpens()
        {
            Enter();
            Do("click ChangeLocaleButton", "wait 3", "click ChangeLocaleButton", "wait 0.5", "click ChangeLocaleButton");
            Assert.Contains("LocalePanel/Btn_0 [Toggle] on\n", Show("wait 4"));
            Assert.Contains("LocalePanel/Btn_0 [Toggle] on (off screen)", Show("wait 2"));
        }

        // An open panel holds the side panels out; closed at once (here the language panel, by a photo) it lets them go.
        [Fact]
        public void SidePanelsStillHideAfterAnInstantPanelClose()
        {
            Enter();
            Do("click ChangeLocaleButton", "wait 1", "click TakePhotoButton", "wait 1", "click ClostBtn", "wait 1");
            Assert.Contains("LeftPanel/ReturnButton [Button]\n", m_Player.Execute("show"));
            Assert.Contains("LeftPanel/ReturnButton [Button] (off screen) (disabled)", Show("wait 6"));
        }

        // Scene 2 has no code in the first commit: the transition loads an empty scene and its cover stays.
        [Fact]
        public void AITalkButtonLoadsTheEmptySceneTwo()
        {
            Enter();
            string shown = Show("click AITalkButton", "wait 3");
            Assert.Equal("scene 2 AIScene", m_Player.Execute("scene"));
            Assert.Equal("TransitCanvasAI(Clone) [Transition]", shown);
        }

        [Fact]
        public void AppPauseHidesObjectsAndPanelsAndResumeShowsThemAgain()
        {
            Enter();
            Do("click ShowInfoButton", "wait 1");
            string shown = Show("app pause", "wait 1");
            Assert.DoesNotContain("[AR object", shown);
            Assert.DoesNotContain("InfoPage", shown);

            Assert.Contains(Demo1 + ", playing \"idle\", narration \"mdl_demo1 narration\"", Show("app resume", "wait 1.1"));
        }

        // Rules under the jobs.

        // For a click the rule with the most met conditions wins (earlier on ties, any unmet one rules it out); a click
        // without rules, or a table whose arrays disagree, does nothing; click id -1 names the phase's idle.
        [Fact]
        public void LogicTablePicksTheBestMatchingRule()
        {
            ARObjLogicClass logic = new GameObject("Logic").AddComponent<ARObjLogicClass>();
            logic.m_Phase = new[] { 0, 0, 0, 0, 1 };
            logic.m_ClickID = new[] { 0, 0, 0, 1, -1 };
            logic.m_ClickAction = new[] { ARObjLogicClass.ClickAction.PlayTriggerAnim, ARObjLogicClass.ClickAction.PlayTriggerAnim,
                ARObjLogicClass.ClickAction.SwitchScene, ARObjLogicClass.ClickAction.SwitchScene, ARObjLogicClass.ClickAction.PlayTriggerAnim };
            logic.m_DestIndex = new[] { 10, 11, 3, 1, 4 };
            logic.m_PostAnimIndex = new[] { -1, 5, -1, -1, -1 };
            logic.m_CurrentStates = new[] { Rule(), Rule(Cond(0, ARObjLogicClass.StatePairOp.Equal, 2)),
                Rule(Cond(0, ARObjLogicClass.StatePairOp.NotEqual, 2), Cond(1, ARObjLogicClass.StatePairOp.Equal, 1)), Rule(), Rule() };
            logic.InitPhaseStateLogic();

            Assert.Equal(11, logic.GetAction(0, new Dictionary<int, int> { { 0, 2 } }, 0).m_ActionDest);
            Assert.Equal(5, logic.GetAction(0, new Dictionary<int, int> { { 0, 2 } }, 0).m_PostAnimIndex);
            Assert.Equal(ARObjLogicClass.ClickAction.SwitchScene, logic.GetAction(0, new Dictionary<int, int> { { 0, 1 }, { 1, 1 } }, 0).m_Action);
            Assert.Equal(10, logic.GetAction(0, new Dictionary<int, int> { { 0, 1 }, { 1, 0 } }, 0).m_ActionDest);
            Assert.Equal(1, logic.GetAction(1, new Dictionary<int, int>(), 0).m_ActionDest);
            Assert.Equal(ARObjLogicClass.ClickAction.NoAction, logic.GetAction(1, new Dictionary<int, int>(), 1).m_Action);
            Assert.Equal(4, logic.GetPhaseIdleAnimIndex(1));
            Assert.Equal(-1, logic.GetPhaseIdleAnimIndex(0));

            logic.m_DestIndex = new[] { 10 };
            logic.InitPhaseStateLogic();
            Assert.Equal(ARObjLogicClass.ClickAction.NoAction, logic.GetAction(0, new Dictionary<int, int>(), 0).m_Action);
        }

        static ARObjLogicClass.StateBlock Rule(params ARObjLogicClass.StateExpression[] conditions)
        {
            return new ARObjLogicClass.StateBlock { m_States = new List<ARObjLogicClass.StateExpression>(conditions) };
        }

        static ARObjLogicClass.StateExpression Cond(int index, ARObjLogicClass.StatePairOp op, int state)
        {
            return new ARObjLogicClass.StateExpression { Index = index, OP = op, State = state };
        }

        // Clip groups over sub objects (ARObjAnimClass1), looked up by their group index: the idle group starts the
        // sub object, and a tapped group goes on to its post group when its clip ends.
        [Fact]
        public void ClipGroupGoesOnToItsPostGroup()
        {
            GameObject sub = new GameObject("Sub");
            Animation anim = sub.AddComponent<Animation>();
            foreach (string clip in new[] { "idle", "a", "b" })
            {
                anim.AddClip(new AnimationClip { name = clip, length = 1f, wrapMode = WrapMode.Loop }, clip);
            }
            ARObjAnimClass1 groups = new GameObject("Groups").AddComponent<ARObjAnimClass1>();
            groups.m_ARObjAnimSubClass = new[] { sub.AddComponent<ARObjAnimSubClass>() };
            groups.m_AnimNames = new[] { "idle", "a", "b" };
            groups.m_AnimObjIndexs = new[] { 0, 0, 0 };
            groups.m_AnimGroups = new[] { Group(1, 1), Group(0, 0), Group(2, 2) };
            groups.Init();

            groups.StartPlayTriggerAnim(1, 2);
            EngineHost.Step();
            Assert.True(anim["a"].enabled);
            Do("wait 1.1");
            Assert.True(anim["b"].enabled);
            Assert.Equal("idle", groups.m_ARObjAnimSubClass[0].m_IdleAnimName);

            // a post group shorter than the group: the clips past its end play without a post clip
            groups.m_AnimGroups = new[] { Group(0, 0), new ARObjAnimGroup { m_GroupIndex = 1, m_AnimIndexs = new List<int> { 1, 2 } } };
            groups.StartPlayTriggerAnim(1, 0);
            Do("wait 0.1");
            Assert.True(anim["b"].enabled);
        }

        static ARObjAnimGroup Group(int index, int clip)
        {
            return new ARObjAnimGroup { m_GroupIndex = index, m_AnimIndexs = new List<int> { clip } };
        }

        // Of the fully seen sets the one with the most cards gives the phase, the earlier on ties; when that one's phase
        // id is 0 or less the phase is 0.
        [Fact]
        public void PhaseComesFromTheLargestFullySeenSet()
        {
            ARObjPhaseClass phase = Resources.Load<GameObject>("mdl_demo1").GetComponent<ARObjPhaseClass>();
            ARObjPhaseClass.TargetSet pair = phase.m_TargetSet[0];
            phase.m_DestPhaseID = new[] { 2, 1, 5 };
            phase.m_TargetSet = new[] { new ARObjPhaseClass.TargetSet { m_Targets = new[] { pair.m_Targets[0] } }, pair, pair };
            Enter();

            Assert.Contains(Demo1 + ", playing \"idle\", narration \"mdl_demo1 narration\", info panel 2 pages] [phase 2]", m_Player.Execute("show"));
            Assert.Contains(Demo1 + ", playing \"dance\"] [phase 1]", Show("target card_demo2 found", "wait 1.1"));

            GameObject.Find("card_demo1/mdl_demo1(Clone)").GetComponent<ARObjPhaseClass>().m_DestPhaseID[1] = 0;
            string shown = Show("wait 0.1");
            Assert.Contains(Demo1 + ", playing \"idle\"]", shown);
            Assert.DoesNotContain("[phase", shown);
        }

        // The swipe the start-scene guide pages read while the finger moves: faster than 200 px/s to the left is 1, to
        // the right 2; slower is none, and lifting the finger clears it.
        [Fact]
        public void SwipeDirectionFollowsQuickMoves()
        {
            TouchManager swipe = Toolbox.RegisterComponent<TouchManager>();
            Assert.Equal(1, Finger(swipe, 1000, 900));
            Assert.Equal(0, swipe.GetMoveDirection());
            Assert.Equal(2, Finger(swipe, 200, 300));
            Assert.Equal(0, Finger(swipe, 600, 595));
        }

        // A finger down at x0, one frame later at x1; the direction read then.
        static int Finger(TouchManager swipe, float x0, float x1)
        {
            EngineHost.SetTouches(new Touch { position = new Vector2(x0, 360), phase = TouchPhase.Began });
            EngineHost.Step();
            EngineHost.SetTouches(new Touch { position = new Vector2(x1, 360), phase = TouchPhase.Moved });
            EngineHost.Step();
            EngineHost.SetTouches(new Touch { position = new Vector2(x1, 360), phase = TouchPhase.Ended });
            int direction = swipe.GetMoveDirection();
            EngineHost.Step();
            return direction;
        }

        // A model may bring its own close-up limits.
        [Fact]
        public void CloseUpKeepsTheModelsOwnLimits()
        {
            ARObjScript model = Resources.Load<GameObject>("mdl_demo1").GetComponent<ARObjScript>();
            model.m_OverrideCenterCamDefault = true;
            model.m_CenterCamDistanceLimit = new Vector2(10, 25);
            model.m_CenterCamDefaultVar = model.m_CenterCamDefaultVar_Alt = new Vector3(1, 0.2f, 12);
            Enter();

            Assert.Contains("[pan 1.00 tilt 0.20 distance 12.0", Show("target card_demo1 lost", "wait 0.5"));
            Assert.Contains("distance 10.0 ", Show("pinch 640 360 100 400 0.5", "wait 1"));
            Assert.Contains("distance 25.0 ", Show("pinch 640 360 400 20 1", "wait 2"));
        }
    }
}
