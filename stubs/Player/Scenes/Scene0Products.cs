// Scene 0, product part: the product screens (root page 12) with their own stack - loading page (0), product
// browser (1), activation code page (2), activation help (3), product help overlay (4), delete confirmation (5) -,
// the download managers, the strips' item prefabs, the icon packages and the main menu's product button.
using CustomUI;
using ResourceManager;
using StartScene;
using StartScene.Production;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Scene0Products
    {
        // `show` names a card's centre icon by its texture (download, update, purchase, ready), the OK mark and a
        // category's update notice.
        static Scene0Products()
        {
            // texture?.name yields null when the icon has no texture, and concatenation turns that
            // into just "[Icon] ".
            PlayerCommands.Describers.Add(go => go.name == "CenterIcon" && go.GetComponentInParent<ProductNodeDisplayClass>() != null
                ? "[Icon] " + go.GetComponent<RawImage>().texture?.name : null);
            PlayerCommands.Describers.Add(go => go.name == "OKImage" && go.GetComponentInParent<ProductDisplayClass>() != null ? "[Icon] ready" : null);
            PlayerCommands.Describers.Add(go => go.name == "NoticeIcon" && go.GetComponentInParent<ProductCategoryDisplayClass>() != null ? "[Icon] update" : null);
        }

        // The icon packages the server's image bundles hold (img_category.ab, img_product.ab).
        [PrefabPart]
        static void IconPackages()
        {
            EngineHost.RegisterPrefab("img_category", CategoryPackage());
            EngineHost.RegisterPrefab("img_product", ProductPackage());
        }

        // Category toggle: textures on, off; click size, image and notice icon size/pos; product spacing,
        // edge scale, centre offset.
        static ImageAssetBundlePackageInfo CategoryPackage()
        {
            ImageAssetBundlePackageInfo p = ScriptableObject.CreateInstance<ImageAssetBundlePackageInfo>();
            p.m_Textures = new Texture[] { UiKit.Texture(120, 60), UiKit.Texture(120, 60) };
            p.m_VecValues = new[] { new Vector4(120, 60, 0, 0), new Vector4(120, 60, 0, 0), new Vector4(16, 16, 50, 20) };
            p.m_FloatValues = new[] { 300f, 0.8f, 0f };
            return p;
        }

        // Product card: picture; picture, centre icon and upper-right button size/pos.
        static ImageAssetBundlePackageInfo ProductPackage()
        {
            ImageAssetBundlePackageInfo p = ScriptableObject.CreateInstance<ImageAssetBundlePackageInfo>();
            p.m_Textures = new Texture[] { UiKit.Texture(256, 256) };
            p.m_VecValues = new[] { new Vector4(256, 256, 0, 0), new Vector4(64, 64, 0, 0), new Vector4(40, 40, 110, 110) };
            return p;
        }

        [ScenePart(0, 40)]
        static void Pages()
        {
            GameObject root = Scenes.Root("StartCanvas");
            ResourceTaskHelper resHelper = root.GetComponentInChildren<ResourceTaskHelper>(true);
            // a demo product: its made-up start-up record never unlocks a product that needs activation
            root.GetComponentInChildren<StartupTaskClass>(true).m_ProductID = 2;
            MainPageButton menu = root.GetComponentInChildren<MainPageButton>(true);
            menu.m_ProductButton = UiKit.Button("ProductButton", menu, "产品");

            // 12: the product screens, with their own page stack (filled from the child pages)
            ProductPageRoot products = UiKit.Page<ProductPageRoot>("ProductPageRoot", root.transform);
            products.gameObject.AddComponent<PageStackManager>();
            products.m_MovingCurve = UiKit.Curve();

            // the download managers: one object, active while the product screens are
            GameObject managers = UiKit.Obj("ProductManager", products);
            ProductDownloadHelper downloader = managers.AddComponent<ProductDownloadHelper>();
            downloader.m_ResInfoHelper = resHelper;
            ProductTreeManager tree = managers.AddComponent<ProductTreeManager>();
            ProductDownloadManager manager = managers.AddComponent<ProductDownloadManager>();
            // CategoryPackage and ProductPackage build a new ScriptableObject on every call, so
            // the tree's defaults are separate instances from the packages registered under
            // img_category and img_product.
            tree.m_DefulatCategoryRes = CategoryPackage();
            tree.m_DefulatProductNodeRes = ProductPackage();
            tree.m_SpecialUser = root.GetComponentInChildren<SpecialUserClass>(true);

            // 0: loading page with its spinner
            ProductPage0 page0 = UiKit.Page<ProductPage0>("ProductPage0", products);
            page0.gameObject.AddComponent<RawImage>();
            page0.m_BGSourceImg = UiKit.Texture();
            page0.m_CropMaterial = UiKit.Material();
            page0.m_AnimRectTrans = UiKit.Rect(UiKit.Image("Spinner", page0).gameObject);
            page0.m_MovingCurve = UiKit.Curve();
            page0.m_ProductTreeManager = tree;
            page0.m_ProductManager = manager;

            // 1: the browser: category strip, product strip, description, state widget, close
            ProductPage1 page1 = UiKit.Page<ProductPage1>("ProductPage1", products);
            page1.gameObject.AddComponent<RawImage>();
            page1.m_BGSourceImg = UiKit.Texture();
            page1.m_CropMaterial = UiKit.Material();
            page1.m_MovingCurve = UiKit.Curve();
            page1.m_ProductTreeManager = tree;
            page1.m_ProductDownloadManager = manager;
            page1.m_NodeURResumeButton = UiKit.Button("ResumeButton", page1);
            tree.m_ProductManagerPage = page1;
            tree.m_CategoryView = Strip("CategoryView", page1, CategoryItem(), 250);
            tree.m_ProductView = Strip("ProductView", page1, ProductItem(), 300);
            Image textBG = UiKit.Image("TextBG", page1);
            TextContainerClass text = UiKit.Obj("TextContainer", UiKit.Obj("TextView", textBG).transform).AddComponent<TextContainerClass>();
            text.m_Text = UiKit.Label("Text", text, "");
            page1.m_ShowText = text;
            ProductDisplayClass display = UiKit.Obj("ProductDisplay", page1).AddComponent<ProductDisplayClass>();
            display.m_DownloadButton = UiKit.Button("DownloadButton", display, "下载");
            display.m_UpdateButton = UiKit.Button("UpdateButton", display, "更新");
            display.m_OKImage = UiKit.Image("OKImage", display);
            display.m_DownloadProgress = Progress("DownloadProgress", display);
            display.m_UpdateProgress = Progress("UpdateProgress", display);
            page1.m_ProductDisplayClass = display;
            page1.m_CloseButton = UiKit.Button("CloseButton", page1, "关闭");

            // 2: activation code entry; the table holds the messages its answers show
            ActivateCodeInputPage code = UiKit.Page<ActivateCodeInputPage>("ActivateCodeInputPage", products);
            code.m_MovingCurve = UiKit.Curve();
            code.m_ActivateCodeInput = UiKit.Input("ActivateCodeInput", code);
            code.m_ActivateButton = UiKit.Button("ActivateButton", code, "激活");
            code.m_CancelButton = UiKit.Button("CancelButton", code, "取消");
            code.m_ActivateHelpButton = UiKit.Button("ActivateHelpButton", code, "如何获得激活码");
            // A duplicate key in this initializer throws ArgumentException when Pages runs, so
            // WebCommu.ActivationClass.ERR_DEVICE_NOT_FOUND must differ from every other id listed
            // here.
            code.m_MsgTable = Messages(code.gameObject, new Dictionary<int, string>
            {
                { 0, "正在激活，请稍候…" },
                { 301, "用户不存在" },
                { 502, "请输入激活码" },
                { 503, "激活码无效" },
                { 504, "该产品已经激活" },
                { 505, "激活成功" },
                { -1, "激活失败，请稍后再试" },
                { WebCommu.ActivationClass.ERR_DEVICE_NOT_FOUND, "设备未找到" },
            });

            // 3: how to get an activation code
            ActivateHelpPage help = UiKit.Page<ActivateHelpPage>("ActivateHelpPage", products);
            help.m_MovingCurve = UiKit.Curve();
            UiKit.Label("HelpText", help, "激活码随实体卡片附赠，请查看卡片包装。");
            help.m_helpBtn = UiKit.Button("HelpCloseButton", help, "返回");

            // 4: first-time help overlay; the whole page is its close button
            ProductNavigationClass overlay = UiKit.Page<ProductNavigationClass>("ProductHelp", products);
            overlay.gameObject.AddComponent<RawImage>();
            overlay.gameObject.AddComponent<Button>();
            overlay.m_BGSourceImg = UiKit.Texture();
            overlay.m_CropMaterial = UiKit.Material();
            overlay.m_MovingCurve = UiKit.Curve();

            // 5: delete confirmation
            ProductDeleteConfirmPage confirm = UiKit.Page<ProductDeleteConfirmPage>("ProductDeleteConfirmPage", products);
            confirm.m_MovingCurve = UiKit.Curve();
            UiKit.Label("ConfirmText", confirm, "删除该产品的内容？");
            confirm.m_OKButton = UiKit.Button("OKButton", confirm, "确定");
            confirm.m_CancelButton = UiKit.Button("CancelButton", confirm, "取消");
        }

        static NonLoopDragContentsClass Strip(string name, Component parent, GameObject item, float y)
        {
            NonLoopDragContentsClass strip = UiKit.Obj(name, parent).AddComponent<NonLoopDragContentsClass>();
            UiKit.Place(strip.gameObject, 0, y);
            strip.m_ItemPrefab = item;
            return strip;
        }

        static GameObject CategoryItem()
        {
            GameObject item = EngineHost.CreatePrefab("CategoryItem");
            item.AddComponent<RectTransform>();
            item.AddComponent<Toggle>();
            ProductCategoryDisplayClass display = item.AddComponent<ProductCategoryDisplayClass>();
            display.m_ImgPanel = UiKit.RawImage("Image", item.transform);
            display.m_NoticeIconPanel = UiKit.Image("NoticeIcon", item.transform);
            return item;
        }

        static GameObject ProductItem()
        {
            GameObject item = EngineHost.CreatePrefab("ProductItem");
            item.AddComponent<RectTransform>();
            ProductNodeDisplayClass display = item.AddComponent<ProductNodeDisplayClass>();
            display.m_SubImage = UiKit.RawImage("SubImage", item.transform);
            display.m_SubImage.gameObject.AddComponent<LongPressButton>();
            display.m_RawImage_Center = UiKit.RawImage("CenterIcon", item.transform);
            display.m_Button_UpperRight = UiKit.Button("UpperRightButton", item.transform);
            display.m_TransitCurve = UiKit.Curve();
            display.m_DownloadTexture = Named("download");
            display.m_UpdateTexture = Named("update");
            display.m_PurchaseTexture = Named("purchase");
            display.m_ReadyTexture = Named("ready");
            return item;
        }

        static Texture Named(string name)
        {
            Texture2D tex = UiKit.Texture(64, 64);
            tex.name = name;
            return tex;
        }

        static ProductProgressClass Progress(string name, Component parent)
        {
            ProductProgressClass progress = UiKit.Obj(name, parent).AddComponent<ProductProgressClass>();
            progress.m_BGImg = UiKit.Image("BG", progress);
            progress.m_RollImg = UiKit.Image("Roll", progress);
            progress.m_CoverImg = UiKit.Image("Cover", progress);
            progress.m_ShowText = UiKit.Label("Percent", progress, "");
            return progress;
        }

        static MessageTable Messages(GameObject go, Dictionary<int, string> msgs)
        {
            MessageTable table = go.AddComponent<MessageTable>();
            table.m_Msgs = new List<MessageTable.MsgClass>();
            // Entries are added in the dictionary's enumeration order, one text per id.
            foreach (KeyValuePair<int, string> m in msgs)
            {
                table.m_Msgs.Add(new MessageTable.MsgClass { m_ID = m.Key, m_Msgs = new[] { m.Value } });
            }
            return table;
        }
    }
}
