using System.Linq;

namespace AliveWithAR.Tests
{
    // Photo, share and save to the gallery as a new user meets them: trial from the welcome page into the AR scene,
    // the take-photo button, the share screen's buttons and the user's answer on the share sheet (`share ok|cancel|fail`).
    public class ShareTests : AppTestBase
    {
        const string Toast = "NotifyCanvas/NotifyMsg/NotifyText [Text] ";

        // In the AR scene with a photo taken and the share screen's buttons shown.
        public ShareTests()
        {
            Init();
            Box.SetShowHelpState(0);
            Load("wait 10", "click TrialButton", "wait 5");
            Assert.Contains("TakePhotoButton", m_Player.Execute("show"));
            Do("click TakePhotoButton", "wait 1");
        }

        string Photo => Directory.GetFiles(Local("Shot")).Single();

        string[] Outbox => Directory.Exists(Local("outbox")) ? Directory.GetFiles(Local("outbox")) : new string[0];

        [Fact]
        public void PhotoIsSavedAndShownOnShareScreenInPlaceOfARUI()
        {
            string shown = m_Player.Execute("show");
            Assert.Contains("ShareCanvas/Elements/BG [Photo 1280x720]", shown);
            foreach (string button in new[] { "CloseRoot/ClostBtn", "BottomBG/ShareWeibo", "BottomBG/ShareFriend", "BottomBG/ShareMoments", "BottomBG/SaveDCIM" })
            {
                Assert.Contains("ShareCanvas/Elements/" + button + " [Button]", shown);
            }
            Assert.DoesNotContain("Canvas/ARUI", shown);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(Photo).Take(4));
        }

        [Fact]
        public void ShareSendsPhotoAndTextAndOkOnWeiboShowsSuccess()
        {
            Do("click ShareMoments");
            string sent = File.ReadAllText(Outbox.Single());
            Assert.Contains("\"platform\":\"WeChatMoments\"", sent);
            Assert.Contains("\"imagePath\":\"" + Photo + "\"", sent);
            Assert.Contains("\"text\":\"天才联盟AR\"", sent);
            // only a Weibo result has a notice
            Assert.DoesNotContain(Toast, Show("share ok"));

            Assert.Contains(Toast + "\"微博分享成功！\"", Show("click ShareWeibo", "share ok"));
        }

        [Fact]
        public void WeiboCancelFailAndMissingPhotoShowFailure()
        {
            Assert.Contains(Toast + "\"微博分享失败！\"", Show("click ShareWeibo", "share cancel"));
            Assert.DoesNotContain(Toast, Show("wait 4"));
            Assert.Contains(Toast + "\"微博分享失败！\"", Show("click ShareWeibo", "share fail"));

            // without the photo file nothing is sent and the failure shows at once
            File.Delete(Photo);
            Do("wait 4");
            Assert.Contains(Toast + "\"微博分享失败！\"", Show("click ShareWeibo"));
            Assert.Equal(2, Outbox.Length);
        }

        [Fact]
        public void SaveToGalleryCopiesPhotoAndShowsSaved()
        {
            string shown = Show("click SaveDCIM");
            Assert.True(File.Exists(Path.Combine(Local("DCIM"), Path.GetFileName(Photo))));
            Assert.Contains(Toast + "\"照片存储完毕！\"", shown);
        }

        [Fact]
        public void CloseBringsBackARUI()
        {
            string shown = Show("click ClostBtn");
            Assert.DoesNotContain("ShareCanvas", shown);
            Assert.Contains("Canvas/ARUI/LeftPanel/TakePhotoButton [Button]\n", shown);
            Assert.Contains("ShareCanvas/Elements/BG [Photo 1280x720]", Show("click TakePhotoButton", "wait 1"));
        }
    }
}
