/*
 * Drives the product pages through the Player's typed commands against an in-process AppServer,
 * and checks both the screen and the state behind it: card icons, download results, files in the
 * data folder, activation stats and the load list. The constructor starts the server and adds one
 * account. Most tests then sign in through SignInAndOpenProducts, pick a card with Card, and act
 * with Do or Show. Several tests edit the server's catalogue (products.json, resinfos.json,
 * files/) before a start of the Player or before sign-in. Card and ShowUntil read the text of
 * `show` with regular expressions, so they depend on its "path [Kind] value" form.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ActivateInfo;
using ResourceManager;

namespace AliveWithAR.Tests
{
    // The product jobs as a user does them: scene 0 built by the Player, the typed commands, the AppServer
    // in-process with a copy of its catalogue. Product 1 is the prepacked demo, 2 the downloadable demo (the
    // second card of category item 0), 3 the product that needs activation (category item 1).
    public class ProductTests : AppTestBase
    {
        /// <summary>
        /// The same number is given to ServerAccount and typed into PhoneInput, so sign-in only
        /// works while both use this constant.
        /// </summary>
        const string Phone = "13800004444";

        public ProductTests()
        {
            StartServer(true);
            // The password "abc123" is typed again in SignInAndOpenProducts, so changing it here
            // alone breaks every sign-in.
            ServerAccount(Phone, "abc123", "Tester");
        }

        /// <summary>
        /// Gives a path under the Player's "Res" folder in the local data folder; the tests check
        /// for files there after a download, delete or update.
        /// </summary>
        string Res(string file) => Path.Combine(Local("Res"), file);

        // A start of the Player on the same data folder, through the intro movie and the start-up.
        void StartApp()
        {
            // The 15 s wait lets later clicks find the main menu already up.
            Start("wait 15");
        }

        // Frames until `show` holds text (at most 3 s), as a user watches the screen.
        string ShowUntil(string text)
        {
            // This starts empty so the loop runs at least once.
            string shown = "";
            // Polls at most 30 frames of 0.1 s, about 3 s. It stops as soon as the text appears.
            // If the text never appears, the last `show` output is returned anyway, so callers
            // must assert on the result.
            for (int i = 0; i < 30 && !shown.Contains(text); i++)
            {
                shown = Show("wait 0.1");
            }
            return shown;
        }

        // Signed in through the welcome and sign-in pages, then the product screens from the main menu; the
        // help overlay shows on the first visit only.
        void SignInAndOpenProducts()
        {
            StartApp();
            Do("click SignInButton", "wait 2", "type PhoneInput " + Phone, "type PasswordInput abc123", "click NextButton", "wait 5");
            OpenProducts();
        }

        void OpenProducts()
        {
            // The help overlay appears only on the first visit and is dismissed only when present.
            // This lets OpenProducts work both on a fresh start and after a restart.
            if (Show("click ProductButton", "wait 3").Contains("ProductHelp [Page 4]"))
            {
                Do("click ProductHelp", "wait 1");
            }
        }

        // The centre icon of a category's card, centred by dragging the strip a card's width a step.
        string Card(string category, int card = 0)
        {
            // The drag offset is -300 per card step: card 0 drags 0 px and card 1 drags -300 px.
            // This assumes the card width is 300.
            string shown = Show("click " + category, "wait 1", "drag ProductView " + -300 * card + " 0 0.5", "wait 1");
            // Returns the word after "[Icon]" on ProductItem{card}/CenterIcon, such as "purchase",
            // "download", "ready" or "update". It returns an empty string when nothing matches.
            return Regex.Match(shown, "ProductItem" + card + "/CenterIcon \\[Icon\\] (\\w+)").Groups[1].Value;
        }

        void DownloadDino()
        {
            // Product 2 is the second card (index 1) of category item 0.
            Card("CategoryItem0", 1);
            Do("click DownloadButton", "wait 3");
        }

        [Fact]
        public void ProductScreensShowCategoriesAndCardStates()
        {
            SignInAndOpenProducts();
            string shown = m_Player.Execute("show");

            Assert.Contains("ProductPageRoot/ProductPage1 [Page 1]", shown);
            // There must be exactly two category toggles.
            Assert.Equal(2, Regex.Matches(shown, "CategoryView/CategoryItem\\d \\[Toggle\\]").Count);
            Assert.Contains("Text [Text] \"六张示例卡片，随应用附带。\"", shown);
            Assert.Equal("purchase", Card("CategoryItem0"));
            Assert.Equal("download", Card("CategoryItem0", 1));
            Assert.Equal("purchase", Card("CategoryItem1"));
            // Closing and reopening the page gives a second visit, so the help overlay must be
            // gone (checked next) and the download button shown.
            Assert.Contains("DownloadButton [Button] \"下载\"", Show("click CloseButton", "wait 2", "click ProductButton", "wait 3"));
            Assert.DoesNotContain("ProductHelp", m_Player.Execute("show"));
        }

        [Fact]
        public void DragOnTheStripCentresTheSecondCardAndItsDownloadWorks()
        {
            SignInAndOpenProducts();
            // Drags the card itself rather than ProductView, to check that a drag on a card also
            // moves the strip.
            string shown = Show("click CategoryItem0", "wait 1", "drag ProductItem0 -300 0 0.5", "wait 1");

            Assert.Contains("Text [Text] \"一张恐龙示例卡片，可下载。\"", shown);
            Assert.Contains("OKImage [Icon] ready", Show("click DownloadButton", "wait 3"));
        }

        [Fact]
        public void DownloadShowsProgressThenReadyWithFilesInDataFolder()
        {
            SignInAndOpenProducts();
            Card("CategoryItem0", 1);
            Do("click DownloadButton");
            HashSet<string> seen = new HashSet<string>();
            // Collects every percent text seen in 60 polls of 0.03 s, about 1.8 s. The next assert
            // needs at least one value other than 0.0% and 100.0%, meaning progress was shown
            // midway.
            for (int i = 0; i < 60; i++)
            {
                seen.UnionWith(Regex.Matches(Show("wait 0.03"), "DownloadProgress/Percent \\[Text\\] \"([\\d.]+%)\"").Select(m => m.Groups[1].Value));
            }

            Assert.Contains(seen, p => p != "0.0%" && p != "100.0%");
            Assert.Contains("OKImage [Icon] ready", m_Player.Execute("show"));
            Assert.Equal("ready", Card("CategoryItem0", 1));
            // These are the three files the download of product 2 must leave in the data folder.
            foreach (string file in new[] { "targets/tar_dino1.ab", "QCAR/DinoSet.xml", "models/mdl_dino1.ab" })
            {
                Assert.True(File.Exists(Res(file)), file);
            }
        }

        [Fact]
        public void CancelMidwayLeavesTheProductNotDownloaded()
        {
            SignInAndOpenProducts();
            Card("CategoryItem0", 1);
            // Cancel is clicked with no wait after Download, so the download is still running when
            // it is cancelled.
            Do("click DownloadButton", "click UpperRightButton", "wait 3");

            // -2 is the result for a cancel; a failed download gives -1 instead.
            Assert.Equal(-2, Find<ProductDownloadHelper>().m_DownloadResult);
            Assert.DoesNotContain("PanelText", m_Player.Execute("show"));
            Assert.Equal("download", Card("CategoryItem0", 1));
            // This only requires that the target and the model are not both present.
            Assert.False(File.Exists(Res("targets/tar_dino1.ab")) && File.Exists(Res("models/mdl_dino1.ab")));
        }

        [Fact]
        public void DeleteAfterConfirmingRemovesTheFiles()
        {
            SignInAndOpenProducts();
            DownloadDino();
            // Holding the card's SubImage for 1 s and then clicking UpperRightButton opens the
            // delete confirmation. The first pass cancels, and the card must still be ready.
            Assert.Contains("DeleteConfirmPage/OKButton", Show("hold ProductItem1/SubImage 1", "click UpperRightButton", "wait 1"));
            Do("click CancelButton", "wait 1");
            Assert.Equal("ready", Card("CategoryItem0", 1));

            Do("hold ProductItem1/SubImage 1", "click UpperRightButton", "wait 1", "click OKButton", "wait 1");

            Assert.Equal("download", Card("CategoryItem0", 1));
            Assert.False(File.Exists(Res("models/mdl_dino1.ab")));
        }

        [Fact]
        public void UpdatedProductOnServerShowsUpdateAndUpdates()
        {
            SignInAndOpenProducts();
            DownloadDino();
            // Raises the model's version from 1 to 2 by plain text replacement. If the spacing in
            // resinfos.json differs, nothing is replaced and the later asserts fail.
            File.WriteAllText(Server("resinfos.json"), File.ReadAllText(Server("resinfos.json"))
                .Replace("\"mdl_dino1\", \"m_Version\": 1", "\"mdl_dino1\", \"m_Version\": 2"));
            // A new start lets the Player see the changed catalogue.
            StartApp();
            OpenProducts();

            Assert.Contains("CategoryItem0/NoticeIcon [Icon] update", m_Player.Execute("show"));
            Assert.Equal("update", Card("CategoryItem0", 1));
            Assert.Contains("新版本：恐龙模型更新。", m_Player.Execute("show"));
            Do("click UpdateButton", "wait 3");
            Assert.Equal("ready", Card("CategoryItem0", 1));
            // The local model info must record the new version after the update.
            Assert.Equal(2, Box.m_ModelAssetInfoManager.GetModelAssetInfo("mdl_dino1").m_Version);
        }

        [Fact]
        public void ActivationCodeIsRefusedAndAnEmptyCodeAsked()
        {
            SignInAndOpenProducts();
            Card("CategoryItem1");
            Do("click DownloadButton", "wait 1");
            // The first click has no code typed yet, so the panel asks for one.
            Assert.Contains("ActivateCodeInputPage/ActivateButton", Show("click ActivateButton", "wait 0.3"));
            Assert.Contains("PanelText [Text] \"请输入激活码\"", m_Player.Execute("show"));

            // The 3 s wait lets the first notice go before the code is typed.
            string shown = Show("wait 3", "type ActivateCodeInput ABCD-1234", "click ActivateButton", "wait 0.3");

            Assert.Contains("PanelText [Text] \"激活码无效\"", shown);
            Do("wait 3", "click CancelButton", "wait 1");
            Assert.Equal("purchase", Card("CategoryItem1"));
            // Product 3 must not have become Activated for this device.
            Assert.NotEqual(ActivateStat.Activated, Box.m_ActivateInfo.GetProductActivationStat(ActivateInfoManager.GetDeviceUUID(), 3));
        }

        [Fact]
        public void MainMenuStartLoadsDownloadedProductsOnly()
        {
            SignInAndOpenProducts();
            // With only the prepacked demo ready, Start keeps the Player on the main menu in scene
            // 0.
            Do("click CloseButton", "wait 2", "click StartButton", "wait 3");
            Assert.Contains("MainPageButton/StartRoot/StartButton", Show());
            Assert.Equal("scene 0 StartScene", m_Player.Execute("scene"));

            OpenProducts();
            DownloadDino();
            Do("click CloseButton", "wait 2");

            Do("click StartButton");
            // Waits up to 3 s for the transition that Start shows once product 2 is downloaded.
            Assert.Contains("TransitCanvas(Clone) [Transition]", ShowUntil("[Transition]"));
            // The load list holds exactly the downloaded product's target and dataset.
            Assert.Equal(new[] { "tar_dino1" }, Box.GetTargets());
            Assert.Equal(new[] { "DinoSet" }, Box.GetDatasets());
        }

        [Fact]
        public void RestartKeepsDownloadedProductsReady()
        {
            SignInAndOpenProducts();
            DownloadDino();
            StartApp();
            // After a restart the main menu must be up before OpenProducts clicks in it.
            Assert.Contains("MainPageButton/ProductButton", m_Player.Execute("show"));
            OpenProducts();

            Assert.Equal("ready", Card("CategoryItem0", 1));
        }

        // Rules the jobs rest on.

        [Fact]
        public void ResourceStateFollowsTheFilesOfEachProduct()
        {
            SignInAndOpenProducts();
            ProductDownloadHelper helper = Find<ProductDownloadHelper>();
            // Each call recomputes a product's state from its files, so deleting DinoSet.xml later
            // turns product 2 back to NotDown. Product 1 is Ready without any download.
            Func<int, ProductResSet.ResourceStat> stat = pid => helper.RefreshProductStat(pid, Box.m_AllProductResSet);
            Assert.Equal(ProductResSet.ResourceStat.Ready, stat(1));
            Assert.Equal(ProductResSet.ResourceStat.NotDown, stat(2));
            Assert.Equal(ProductResSet.ResourceStat.NotDown, stat(3));

            DownloadDino();
            Assert.Equal(ProductResSet.ResourceStat.Ready, stat(2));
            File.Delete(Res("QCAR/DinoSet.xml"));
            Assert.Equal(ProductResSet.ResourceStat.NotDown, stat(2));
        }

        [Fact]
        public void FailedUpdateKeepsTheOlderFilesReady()
        {
            SignInAndOpenProducts();
            DownloadDino();
            File.WriteAllText(Server("resinfos.json"), File.ReadAllText(Server("resinfos.json"))
                .Replace("\"mdl_dino1\", \"m_Version\": 1", "\"mdl_dino1\", \"m_Version\": 2"));
            // Removing the model from the server makes the update's download fail while the older
            // local files stay in place.
            File.Delete(Server("files/models/mdl_dino1.ab"));
            StartApp();
            OpenProducts();
            Assert.Equal(ProductResSet.ResourceStat.PendingUpdate, Box.m_AllProductResSet[2].GetProductStat());

            Card("CategoryItem0", 1);
            Do("click UpdateButton", "wait 3");

            Assert.Equal(ProductResSet.ResourceStat.UpdateError, Box.m_AllProductResSet[2].GetProductStat());
            Assert.Equal("ready", Card("CategoryItem0", 1));
            // The load list can still be built from the older files.
            Assert.True(Box.GenProductLoadList(false));
        }

        [Fact]
        public void ProductThatIsNoDemoStaysOutOfTheLoadListWithoutActivation()
        {
            // Runs without signing in.
            StartApp();
            Dictionary<int, ActivateStat> stats = new Dictionary<int, ActivateStat>();
            Find<SpecialUserClass>().GetProductActivationStats(stats);
            // Only product 2 gets an activation stat.
            Assert.Equal(new[] { 2 }, stats.Keys);
            Assert.False(Box.m_ProductInfoManager.IsProductRequired(3));
            // Clears activation info before the load list is built with true.
            Box.m_ActivateInfo.Reset();
            Assert.True(Box.GenProductLoadList(true));
            Assert.DoesNotContain("tar_animal1", Box.GetTargets());
        }

        [Fact]
        public void LoadListDropsTargetsWithARepeatedPrefab()
        {
            // Adds a second target, tar_dino2, to the product. It uses the same file and the same
            // main prefab tar_dino1 as the first target.
            File.WriteAllText(Server("products.json"), File.ReadAllText(Server("products.json")).Replace("[ \"tar_dino1\" ]", "[ \"tar_dino1\", \"tar_dino2\" ]"));
            File.WriteAllText(Server("resinfos.json"), File.ReadAllText(Server("resinfos.json")).Replace("\"target\": [", "\"target\": [\n"
                + "{ \"m_ID\": \"tar_dino2\", \"m_Version\": 1, \"m_File\": \"targets/tar_dino1.ab\", \"m_MainPrefabName\": \"tar_dino1\", \"m_DatasetID\": \"DinoSet\", \"m_ModelIDs\": [ \"mdl_dino1\" ] },"));
            SignInAndOpenProducts();
            DownloadDino();

            Assert.True(Box.GenProductLoadList(false));
            // Of the two targets sharing one prefab, only one stays in the list, and the dataset
            // is listed once.
            Assert.Single(Box.GetTargets());
            Assert.Equal(new[] { "DinoSet" }, Box.GetDatasets());
        }

        [Fact]
        public void MissingFileOnServerFailsTheDownloadWithANotice()
        {
            // The server file is deleted before sign-in, so the first download attempt fails.
            File.Delete(Server("files/models/mdl_dino1.ab"));
            SignInAndOpenProducts();
            Card("CategoryItem0", 1);
            string shown = Show("click DownloadButton", "wait 0.5");

            Assert.Contains("PanelText [Text] \"下载失败！\"", shown);
            Assert.Equal(-1, Find<ProductDownloadHelper>().m_DownloadResult);
            Assert.Equal("download", Card("CategoryItem0", 1));
        }
    }
}
