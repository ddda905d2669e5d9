// Scene 0, accounts part: the shared message table, the settings (4), sign-up (5) and sign-in (6) page roots,
// each with its own page stack of sub-pages; and the "Arial" font the settings header measures with.
using System.Collections.Generic;
using StartScene.Setting;
using StartScene.SignIn;
using StartScene.SignUp;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static class Scene0Accounts
    {
        // The texts the account pages show, by the ids they ask for.
        static readonly object[] s_Msgs =
        {
            0, "请稍候……", -4, "服务器没有响应，请检查网络", -1, "操作失败",
            100, "发送太频繁，请稍后再试", 101, "请输入正确的手机号码", 102, "验证码已发送",
            103, "验证码发送失败，点击关闭", 104, "验证码还未收到，请稍候", 105, "验证码错误",
            106, "请先获取验证码", 107, "手机号码已改动，请重新获取验证码",
            108, "获取验证码", 109, "重新获取",
            201, "昵称应为1到31个字符", 202, "密码只能由字母和数字组成", 203, "密码应为6到32位",
            204, "两次输入的密码不一致", 205, "注册成功", 206, "该手机号码已注册",
            301, "用户不存在", 302, "密码错误", 303, "登录成功",
            401, "昵称已修改", 402, "原密码应为6到32位", 403, "原密码只能由字母和数字组成", 404, "密码已修改",
        };

        [PrefabPart]
        static void Fonts()
        {
            EngineHost.RegisterPrefab("Arial", UiKit.Font("Arial"));
        }

        [ScenePart(0, 10)]
        static void Pages()
        {
            Transform t = Scenes.Root("StartCanvas").transform;
            MessageTable msgs = UiKit.Obj("AccountMessages", t).AddComponent<MessageTable>();
            msgs.m_Msgs = new List<MessageTable.MsgClass>();
            // s_Msgs alternates an int id with its string text, so the loop steps by two and reads
            // the pair at i and i + 1; an odd length makes s_Msgs[i + 1] throw
            // IndexOutOfRangeException, and a misplaced entry fails its cast.
            for (int i = 0; i < s_Msgs.Length; i += 2)
            {
                // Each id gets a one-element text array, and a repeated id in s_Msgs adds a second
                // entry rather than replacing the first.
                msgs.m_Msgs.Add(new MessageTable.MsgClass { m_ID = (int)s_Msgs[i], m_Msgs = new[] { (string)s_Msgs[i + 1] } });
            }
            // The three page groups share this one table, so changing a text in s_Msgs changes it
            // on the settings, sign-up and sign-in pages alike.
            Settings(t, msgs);
            SignUp(t, msgs);
            SignIn(t, msgs);
        }

        // 4: settings with four tabs (nickname, password, control speeds, info) and the sign-out confirmation
        static void Settings(Transform t, MessageTable msgs)
        {
            SettingPageRoot root = Root<SettingPageRoot>("SettingPageRoot", t);
            root.m_MovingCurve = UiKit.Curve();
            root.gameObject.AddComponent<RawImage>();
            root.m_BGSourceImg = UiKit.Texture();
            root.m_CropMaterial = UiKit.Material();
            root.m_NickNameText = UiKit.Label("NickNameText", root, "");
            UiKit.Rect(root.m_NickNameText.gameObject).sizeDelta = new Vector2(300, 40);
            root.m_ReturnButton = UiKit.Button("ReturnButton", root, "返回");
            string[] tabs = { "NameTab", "昵称", "PassTab", "密码", "GameTab", "操作", "InfoTab", "信息" };
            SettingPageRoot.SettingPageButtonClass[] group = new SettingPageRoot.SettingPageButtonClass[4];
            for (int i = 0; i < 4; i++)
            {
                // tabs holds name and label pairs, so tab i takes entries 2i and 2i+1, for example
                // i = 2 gives "GameTab"; its normal y is 200 - 100i (200, 100, 0, -100) and the
                // selected position sits 10 to the right.
                Button tab = UiKit.Button(tabs[2 * i], root, tabs[2 * i + 1]);
                group[i] = new SettingPageRoot.SettingPageButtonClass
                {
                    m_NormalTex = UiKit.Texture(160, 60), m_SelectedTex = UiKit.Texture(180, 70),
                    m_Image = tab.GetComponent<Image>(), m_Button = tab,
                    m_NormalPos = new Vector3(-500, 200 - 100 * i, 0), m_SelectedPos = new Vector3(-490, 200 - 100 * i, 0),
                    m_NormalSize = new Vector2(160, 60), m_SelectedSize = new Vector2(180, 70),
                };
            }
            UiKit.Set(root, "m_ButtonInfoGroup", group);

            SettingPage_ChangeName name = UiKit.Page<SettingPage_ChangeName>("ChangeNamePage", root);
            name.m_MovingCurve = UiKit.Curve();
            name.m_MsgTable = msgs;
            name.m_PhoneNumberText = UiKit.Label("PhoneNumberText", name, "");
            name.m_NickNameInput = UiKit.Input("NickNameInput", name);
            name.m_ApplyButton = UiKit.Button("ApplyButton", name, "修改");
            name.m_SignoutButton = UiKit.Button("SignOutButton", name, "退出登录");

            SettingPage_ChangePass pass = UiKit.Page<SettingPage_ChangePass>("ChangePassPage", root);
            pass.m_MovingCurve = UiKit.Curve();
            pass.m_MsgTable = msgs;
            pass.m_OldPasswordInput = UiKit.Input("OldPasswordInput", pass);
            pass.m_PasswordInput = UiKit.Input("PasswordInput", pass);
            pass.m_PasswordConfirmInput = UiKit.Input("PasswordConfirmInput", pass);
            pass.m_ApplyButton = UiKit.Button("ApplyButton", pass, "修改");

            SettingPage_Game game = UiKit.Page<SettingPage_Game>("GamePage", root);
            game.m_MovingCurve = UiKit.Curve();
            game.m_PanSlider = Slider("PanSlider", game, 0, "旋转速度");
            game.m_DistantSlider = Slider("DistSlider", game, 2, "缩放速度");

            SettingPage_Info info = UiKit.Page<SettingPage_Info>("InfoPage", root);
            info.m_MovingCurve = UiKit.Curve();
            UiKit.Label("InfoText", info, "AR卡片 版本 1.0");

            ConfirmPage confirm = UiKit.Page<ConfirmPage>("ConfirmPage", root);
            confirm.m_MovingCurve = UiKit.Curve();
            UiKit.Label("ConfirmText", confirm, "确定退出登录吗？");
            confirm.m_OKButton = UiKit.Button("OKButton", confirm, "确定");
            confirm.m_CancelButton = UiKit.Button("CancelButton", confirm, "取消");
        }

        // A stepped slider of four images; its steps and +/- buttons sit on the background shown while it is selected.
        static SliderButton Slider(string name, Component parent, int id, string label)
        {
            GameObject go = UiKit.Obj(name, parent);
            GameObject bg = UiKit.Obj("BG", go.transform);
            UiKit.Group(bg);
            SliderButton slider = go.AddComponent<SliderButton>();
            slider.m_ID = id;
            slider.m_UIImages = new Image[4];
            for (int i = 0; i < 4; i++)
            {
                slider.m_UIImages[i] = UiKit.Image("Step" + i, bg.transform);
            }
            slider.m_DecreaseBtn = UiKit.Button("DecreaseButton", bg.transform, "-");
            slider.m_IncreaseBtn = UiKit.Button("IncreaseButton", bg.transform, "+");
            slider.m_SelectedBtn = UiKit.Button("SelectButton", go.transform, label);
            slider.m_SelectedBtnSprite = new[] { UiKit.Sprite(), UiKit.Sprite() };
            slider.m_AnimCurve = UiKit.Curve();
            slider.m_AnimTime = 0.3f;
            return slider;
        }

        // 5: sign-up: phone and SMS code, then nickname and password, and the agreement over them
        static void SignUp(Transform t, MessageTable msgs)
        {
            SignUpPageRoot root = Root<SignUpPageRoot>("SignUpPageRoot", t);
            root.m_MovingCurve = UiKit.Curve();

            StartScene.SignUp.GetSMSPage sms = UiKit.Page<StartScene.SignUp.GetSMSPage>("SignUpSMSPage", root);
            sms.m_MovingCurve = UiKit.Curve();
            sms.m_MsgTable = msgs;
            sms.m_PhoneNumInput = UiKit.Input("PhoneInput", sms);
            sms.m_SMSCodeInput = UiKit.Input("SMSCodeInput", sms);
            sms.m_SendCodeButton = UiKit.Button("SendCodeButton", sms, "");
            sms.m_NextButton = UiKit.Button("NextButton", sms, "下一步");
            sms.m_BackButton = UiKit.Button("BackButton", sms, "返回");
            sms.m_CloseButton = UiKit.Button("CloseButton", sms, "关闭");
            sms.m_NextButtonPos = new Vector4(0, -250, 150, -250);
            sms.m_SMSBtnMsgID = new[] { 108, 109 };

            FillInfoPage fill = UiKit.Page<FillInfoPage>("FillInfoPage", root);
            fill.m_MovingCurve = UiKit.Curve();
            fill.m_MsgTable = msgs;
            fill.m_NickNameInput = UiKit.Input("NickNameInput", fill);
            fill.m_PasswordInput = UiKit.Input("PasswordInput", fill);
            fill.m_PasswordConfirmInput = UiKit.Input("PasswordConfirmInput", fill);
            fill.m_AgreementButton = UiKit.Button("AgreementButton", fill, "用户协议");
            fill.m_NextButton = UiKit.Button("NextButton", fill, "注册");
            fill.m_BackButton = UiKit.Button("BackButton", fill, "上一步");
            fill.m_ReturnButton = UiKit.Button("ReturnButton", fill, "返回");

            // the whole page is its close button
            AgreementPage agreement = UiKit.Page<AgreementPage>("AgreementPage", root);
            agreement.m_MovingCurve = UiKit.Curve();
            agreement.gameObject.AddComponent<Image>();
            agreement.gameObject.AddComponent<Button>();
            UiKit.Label("AgreementText", agreement, "用户协议：注册即表示同意本应用的使用条款。");
        }

        // 6: sign-in, and the forgotten password: phone and SMS code, then the new password
        static void SignIn(Transform t, MessageTable msgs)
        {
            SignInPageRoot root = Root<SignInPageRoot>("SignInPageRoot", t);
            root.m_MovingCurve = UiKit.Curve();

            SigninPage signin = UiKit.Page<SigninPage>("SigninPage", root);
            signin.m_MovingCurve = UiKit.Curve();
            signin.m_MsgTable = msgs;
            signin.m_PhoneNumInput = UiKit.Input("PhoneInput", signin);
            signin.m_PasswordInput = UiKit.Input("PasswordInput", signin);
            signin.m_NextButton = UiKit.Button("NextButton", signin, "登录");
            signin.m_BackButton = UiKit.Button("BackButton", signin, "返回");
            signin.m_ForgetPassButton = UiKit.Button("ForgetPassButton", signin, "忘记密码");
            signin.m_SignupButton = UiKit.Button("GoSignUpButton", signin, "注册");
            signin.m_Notify = UiKit.Label("Notify", signin, "");

            StartScene.SignIn.GetSMSPage sms = UiKit.Page<StartScene.SignIn.GetSMSPage>("SigninSMSPage", root);
            sms.m_MovingCurve = UiKit.Curve();
            sms.m_MsgTable = msgs;
            sms.m_PhoneNumInput = UiKit.Input("PhoneInput", sms);
            sms.m_SMSCodeInput = UiKit.Input("SMSCodeInput", sms);
            sms.m_SendCodeButton = UiKit.Button("SendCodeButton", sms, "");
            sms.m_NextButton = UiKit.Button("NextButton", sms, "下一步");
            sms.m_BackButton = UiKit.Button("BackButton", sms, "返回");
            sms.m_CloseButton = UiKit.Button("CloseButton", sms, "关闭");
            sms.m_SMSBtnMsgID = new[] { 108, 109 };

            ForgetPassPage forget = UiKit.Page<ForgetPassPage>("ForgetPassPage", root);
            forget.m_MovingCurve = UiKit.Curve();
            forget.m_MsgTable = msgs;
            forget.m_PhoneNumberText = UiKit.Label("PhoneNumberText", forget, "");
            forget.m_PasswordInput = UiKit.Input("PasswordInput", forget);
            forget.m_PasswordConfirmInput = UiKit.Input("PasswordConfirmInput", forget);
            forget.m_NextButton = UiKit.Button("NextButton", forget, "确定");
            forget.m_BackButton = UiKit.Button("BackButton", forget, "返回");
            forget.m_CloseButton = UiKit.Button("CloseButton", forget, "关闭");
        }

        // A page root with its own page stack; its sub-pages are its direct children.
        static T Root<T>(string name, Transform parent) where T : Component
        {
            T page = UiKit.Page<T>(name, parent);
            page.gameObject.AddComponent<PageStackManager>();
            return page;
        }
    }
}
