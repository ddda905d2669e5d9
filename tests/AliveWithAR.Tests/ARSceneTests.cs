/*
 * Each test gets a fresh AppServer and Player and enters the trial, then drives cards with `target
 * … found/lost`, clicks and waits, and reads the `show` listing, where a line ending right after
 * "[Button]" means the control is on screen and enabled. The listing shows where an object hangs:
 * under its card, under CenterView in the close-up, or nowhere. Waits of 1.1 s follow a found card
 * because the object appears only after its intro effect. One test works on MutexARObjGroup alone,
 * with no scene.
 */
namespace AliveWithAR.Tests
{
    // The AR scene as a user meets it: the trial from the welcome page (the two demo cards), the cards shown to
    // the camera with `target`, the AppServer in-process with a copy of its catalogue. The user has closed the
    // first-run AR help before, so cards show at once.
    public class ARSceneTests : AppTestBase
    {
        /// <summary>
        /// The help state is cleared only after the 15 s start-up wait, so the trial entered by
        /// each test skips the first-run help.
        /// </summary>
        public ARSceneTests()
        {
            StartServer(true);
            Start("wait 15");
            Box.SetShowHelpState(0);
        }

        /// <summary>
        /// Looked up on every use because each test builds a new scene; the pool test reaches
        /// ARObjPool through the object it returns.
        /// </summary>
        static ARObjManager Manager => Find<ARObjManager>();

        /// <summary>
        /// GameObject.Find returns only active objects, so a null here also covers an object that
        /// exists but is hidden.
        /// </summary>
        static GameObject Model(string path) => GameObject.Find(path);

        [Fact]
        public void TrialEntersTheARSceneWithTheDemoCards()
        {
            // The transition cover is listed 0.7 s after the click; 2.3 s later (3 s in all) the
            // AR scene is loaded and the cover is gone.
            Assert.Contains("TransitCanvas_trial(Clone) [Transition]", Show("click TrialButton", "wait 0.7"));
            string shown = Show("wait 2.3");

            Assert.Equal("scene 1 ARScene", m_Player.Execute("scene"));
            Assert.DoesNotContain("[Transition]", shown);
            Assert.Contains("Canvas/ARUI/LeftPanel/ReturnButton [Button]", shown);
            Assert.Contains("Canvas/ARUI/CenterCloseButton [Button] (off screen)", shown);
            // The trial accepts only its own cards: a catalogue card outside it is refused with
            // this answer, while both demo cards are taken.
            Assert.Equal("no active image target \"card_dino1\"", m_Player.Execute("target card_dino1 found"));
            Do("target card_demo1 found", "target card_demo2 found");
        }

        [Fact]
        public void FoundCardShowsItsObjectWithIdleParticleNarrationAndPages()
        {
            Trial();
            // The object does not appear at once: first only the intro effect is listed, then
            // after 1.1 s the object with its idle clip, narration and two info pages, and by 1.6
            // s the effect has ended.
            string shown = Show("target card_demo1 found");
            Assert.Contains("card_demo1/IntroParticle(Clone) [Intro particle]", shown);
            Assert.DoesNotContain("[AR object", shown);

            shown = Show("wait 1.1");
            Assert.Contains("card_demo1/mdl_demo1(Clone) [AR object, playing \"idle\", narration \"mdl_demo1 narration\", info panel 2 pages]", shown);

            Assert.DoesNotContain("[Intro particle]", Show("wait 0.5"));

            // played again before its end, the effect lasts its full time from the new play
            Do("target card_demo1 lost", "wait 0.1", "target card_demo1 found", "wait 1", "target card_demo1 lost", "wait 0.1", "target card_demo1 found");
            // After the last `found` the effect is still listed 1.1 s later, although the first
            // play had ended by 1.6 s. So its time restarts with each play instead of running on
            // from the earlier one.
            Assert.Contains("[Intro particle]", Show("wait 1.1"));
        }

        [Fact]
        public void LostCardsMoveTheObjectToTheCloseUpUntilClosedOrFoundAgain()
        {
            Trial();
            // A single lost card does not hide its object: 0.1 s later the object sits under
            // CenterView with the close-up camera, and the close button is on screen.
            string shown = Show("target card_demo1 found", "wait 1.1", "target card_demo1 lost", "wait 0.1");
            Assert.Contains("CenterView/CenterObjRoot/mdl_demo1(Clone) [AR object, playing \"idle\"", shown);
            Assert.Contains("CenterView/CenterCamera [Close-up camera]", shown);
            Assert.Contains("Canvas/ARUI/CenterCloseButton [Button]\n", shown);

            // Closing removes both the object and the close-up camera and slides the button off
            // screen.
            shown = Show("click CenterCloseButton", "wait 0.1");
            Assert.DoesNotContain("[AR object", shown);
            Assert.DoesNotContain("[Close-up camera]", shown);
            Assert.Contains("CenterCloseButton [Button] (off screen)", shown);

            // A new card found while an object is in the close-up: at 0.5 s the close-up still
            // stands, and by 1.1 s the new card's object is shown and the close-up and the old
            // object are gone.
            Do("target card_demo1 found", "wait 1.1", "target card_demo1 lost", "wait 0.1", "target card_demo2 found");
            Assert.Contains("[Close-up camera]", Show("wait 0.5"));
            shown = Show("wait 0.6");
            Assert.Contains("card_demo2/mdl_demo2(Clone) [AR object", shown);
            Assert.DoesNotContain("mdl_demo1(Clone) [AR object", shown);
            Assert.DoesNotContain("[Close-up camera]", shown);
        }

        [Fact]
        public void ReturnButtonGoesBackToTheWelcomePageThroughTheTransition()
        {
            Trial();
            Do("target card_demo1 found", "wait 1.1");
            // The cover appears on the click itself, with no wait.
            Assert.Contains("TransitCanvas_trial(Clone) [Transition]", Show("click ReturnButton"));

            string shown = Show("wait 3");
            Assert.Equal("scene 0 StartScene", m_Player.Execute("scene"));
            Assert.Contains("UserLogRootPage/Buttons/TrialRoot/TrialButton [Button]", shown);
            Assert.DoesNotContain("[Transition]", shown);
            // Entering the trial a second time still shows cards, so the return leaves the scene
            // in a state that can be entered again.
            Trial();
            Assert.Contains("card_demo1/mdl_demo1(Clone) [AR object", Show("target card_demo1 found", "wait 1.1"));
        }

        // Show cap 2: a third card waits in the reserve while two are shown, and is shown when one is lost.
        [Fact]
        public void ShowCapReservesTheThirdCardUntilOneIsLost()
        {
            // card_pair1 uses the same model as card_demo2, so the asserts tell the two apart by
            // the card in the path.
            Trial();
            string shown = Show("target card_demo1 found", "wait 1.1", "target card_demo2 found", "wait 1.1", "target card_pair1 found", "wait 1.1");
            Assert.Contains("card_demo2/mdl_demo2(Clone) [AR object", shown);
            Assert.DoesNotContain("card_pair1/mdl_demo2(Clone) [AR object", shown);

            // Losing one of the two shown cards frees a slot for the reserved card. The lost
            // card's object is not listed anywhere afterwards, not even in the close-up.
            shown = Show("target card_demo1 lost", "wait 0.1");
            Assert.Contains("card_pair1/mdl_demo2(Clone) [AR object, playing \"idle\", narration \"mdl_demo2 narration\"", shown);
            Assert.DoesNotContain("mdl_demo1(Clone) [AR object", shown);
        }

        // The exclusive card takes over from the shown one, which comes back when the exclusive is lost.
        [Fact]
        public void ExclusiveCardTakesOverAndGivesBack()
        {
            Trial();
            // While the exclusive card is shown, the object of the card shown before it is not
            // listed.
            string shown = Show("target card_demo1 found", "wait 1.1", "target card_exclusive found", "wait 1.1");
            Assert.Contains("card_exclusive/mdl_demo2(Clone) [AR object", shown);
            Assert.DoesNotContain("mdl_demo1(Clone) [AR object", shown);

            shown = Show("target card_exclusive lost", "wait 0.1");
            Assert.Contains("card_demo1/mdl_demo1(Clone) [AR object", shown);
            Assert.DoesNotContain("mdl_demo2(Clone) [AR object", shown);
        }

        // One object over the two pair cards (a "plane" target): it follows the card still seen, and after both were lost
        // it shows on the card that is seen again.
        [Fact]
        public void ObjectOverSeveralCardsFollowsTheCardSeen()
        {
            Trial();
            // The second pair card is found while the first is still seen, so the object stays on
            // card_pair1. Losing card_pair1 moves the object to card_pair2 at once, with no wait.
            Assert.Contains("card_pair1/mdl_demo2(Clone) [AR object", Show("target card_pair1 found", "wait 1.1", "target card_pair2 found"));
            Assert.Contains("card_pair2/mdl_demo2(Clone) [AR object", Show("target card_pair1 lost"));

            // With both cards lost and the close-up closed, the object still exists under
            // card_pair1. When card_pair2 is found again it moves there, and no copy is left on
            // card_pair1.
            Do("target card_pair2 lost", "wait 0.1", "click CenterCloseButton", "wait 0.1");
            Assert.NotNull(Model("card_pair1/mdl_demo2(Clone)"));
            string shown = Show("target card_pair2 found", "wait 1.1");
            Assert.Contains("card_pair2/mdl_demo2(Clone) [AR object", shown);
            Assert.DoesNotContain("card_pair1/mdl_demo2", shown);
        }

        [Fact]
        public void MutexGroupHandsOverToTheLowestTargetStillSeen()
        {
            // Init runs before the roots are attached, and index i pairs trackable name i with
            // roots[i].
            GameObject[] roots = { new GameObject("A"), new GameObject("B"), new GameObject("C") };
            MutexARObjGroup group = new MutexARObjGroup { m_TrackableNames = new[] { "a", "b", "c" } };
            group.Init();
            for (int i = 0; i < 3; i++)
            {
                group.SetTrackableObj(i, roots[i]);
            }

            // Detections in the order 2, 1, 0: the root taken from the first detection stays while
            // the others join, and taking it is not reported as a change.
            group.SetTrackerDetected(2);
            group.SetTrackerDetected(1);
            group.SetTrackerDetected(0);
            Assert.Same(roots[2], group.GetDetectedRoot());
            Assert.False(group.IsRootChanged());

            // Losing the current root hands over to the lowest index still seen, 0 rather than 1.
            // IsRootChanged reports that once and then reads false.
            group.SetTrackerLost(2);
            Assert.Same(roots[0], group.GetDetectedRoot());
            Assert.True(group.IsRootChanged());
            Assert.False(group.IsRootChanged());

            // With all targets lost there is no detected root, but GetRootObj keeps the last one,
            // 0, and no change is flagged.
            group.SetTrackerLost(0);
            group.SetTrackerLost(1);
            Assert.Null(group.GetDetectedRoot());
            Assert.Same(roots[0], group.GetRootObj());
            Assert.False(group.IsRootChanged());
        }

        // The pool keeps a hidden object for the card's next showing, and evicts the least recently used idle ones at
        // its limit.
        [Fact]
        public void PoolReusesObjectsAndEvictsIdleOnesAtItsLimit()
        {
            Trial();
            Do("target card_demo1 found", "wait 1.1");
            // The reference is kept so that the object's identity can be compared after it has
            // been hidden and shown again.
            GameObject first = Model("card_demo1/mdl_demo1(Clone)");
            Do("target card_demo1 lost", "wait 0.1", "click CenterCloseButton", "target card_demo1 found", "wait 1.1");
            Assert.Same(first, Model("card_demo1/mdl_demo1(Clone)"));

            // The limit is lowered on the live pool, so the next card's showing has to evict the
            // idle demo1 object.
            Manager.GetComponent<ARObjPool>().m_ARObjLimit = 1;
            Do("target card_demo1 lost", "wait 0.1", "click CenterCloseButton", "target card_demo2 found", "wait 1.1");
            // Unity's overloaded == is true for a destroyed object even though the C# reference is
            // not null, which is why Assert.Null is not used here.
            Assert.True(first == null);
            Assert.Contains("card_demo2/mdl_demo2(Clone) [AR object", m_Player.Execute("show"));
            // After the eviction the first card still shows, from an object built anew.
            Do("target card_demo2 lost", "wait 0.1", "click CenterCloseButton", "target card_demo1 found", "wait 1.1");
            Assert.Contains("card_demo1/mdl_demo1(Clone) [AR object", m_Player.Execute("show"));
        }
    }
}
