/*
 * The tests drive sign-up, sign-in, password reset, the settings tabs and sign-out through the
 * Player's typed commands and judge them by the popup text, the `show` listing, PlayerPrefs and
 * the server's account store. Console output is captured for the whole test, so the SMS codes the
 * server prints can be typed back. Some steps skip the UI: accounts are created on the server,
 * server methods are called by name, and the app's sign-in coroutine is run to read its raw result
 * code. PlayerPrefs survive StartApp, which lets a restart sign in with the saved user.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace AliveWithAR.Tests
{
    // The account jobs as a user does them: the start scene built by the Player, the typed commands,
    // and the AppServer in-process; its console (where the SMS codes go) is read like a user would.
    public class AccountTests : AppTestBase
    {
        /// <summary>
        /// The number every account test signs up or signs in with; the format theory also uses it
        /// to pick which page to go through.
        /// </summary>
        const string Phone = "13800001111";
        /// <summary>
        /// The writer in place before the capture, put back in Dispose.
        /// </summary>
        readonly TextWriter m_StdOut = Console.Out;
        /// <summary>
        /// Holds all console output since construction, so SmsCode can find codes sent earlier in
        /// the same test.
        /// </summary>
        readonly StringWriter m_Console = new StringWriter();

        public AccountTests()
        {
            // The capture is set up before the server starts, so the codes it prints go into
            // m_Console.
            Console.SetOut(m_Console);
            StartServer(false);
            StartApp();
        }

        /// <summary>
        /// Puts the console back after the base clean-up, so later tests write to the real output
        /// again.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            Console.SetOut(m_StdOut);
        }

        // A start of the Player on the same data folder, through the intro movie and the start-up.
        void StartApp()
        {
            // The wait covers the intro movie and the start-up, including the automatic sign-in
            // with a saved user.
            Start("wait 10");
        }

        /// <summary>
        /// Every command has to answer with an empty string, except `slide`, whose answer is not
        /// checked; a failure names the command and its answer.
        /// </summary>
        protected override void Do(params string[] commands)
        {
            foreach (string c in commands)
            {
                string answer = m_Player.Execute(c);
                Assert.True(answer == "" || c.StartsWith("slide"), c + ": " + answer);
            }
        }

        // The text of the popup that the command opens; then waits until it has closed.
        string Popup(string command)
        {
            // The popup is read 0.3 s after the command. The pattern takes the quoted text of the
            // PanelText line, and because "." stops at a line end, the match stays on that line.
            Match m = Regex.Match(Show(command, "wait 0.3"), "PanelText \\[Text\\] \"(.*)\"");
            // The 3 s wait lets the popup close before the next command, so its text is not read
            // again by the next Popup.
            Do("wait 3");
            return m.Groups[1].Value;
        }

        string SmsCode(string phone)
        {
            // Taking the last match gives the newest code, since a test can send several codes to
            // one number (the sign-up test sends two). With no code sent, indexing at -1 throws.
            MatchCollection codes = Regex.Matches(m_Console.ToString(), "SMS to " + Regex.Escape(phone) + ": (\\d+)");
            return codes[codes.Count - 1].Groups[1].Value;
        }

        // What the server answers the app's sign-in call.
        int ServerSignin(string phone, string password)
        {
            // The app's own sign-in coroutine is run on Box and the engine advanced 0.1 s. Exactly
            // one callback is required, and its code is returned: in these tests 1 for a right
            // password, 0 for a wrong one and -4 when the server does not answer.
            List<int> results = new List<int>();
            Box.StartCoroutine(WebCommu.UserSigninClass.UserSignin(phone, password, (code, str) => results.Add(code), Box.m_WebCallHelper, Box.m_Json));
            EngineHost.Run(0.1f);
            return Assert.Single(results);
        }

        void SignIn(string phone, string password)
        {
            // This starts from the start page and expects the sign-in success popup.
            Do("click SignInButton", "wait 1", "type PhoneInput " + phone, "type PasswordInput " + password);
            Assert.Equal("登录成功", Popup("click NextButton"));
        }

        void OpenSettings()
        {
            // The account is made on the server directly, so only sign-in and the settings page go
            // through the UI.
            ServerAccount(Phone, "abc123", "小明");
            SignIn(Phone, "abc123");
            Do("click SettingButton", "wait 1.5");
        }

        [Fact]
        public void SignUpMakesTheAccountAndLeadsToSignIn()
        {
            Do("click SignUpButton", "wait 1");
            // With no number typed, the phone format check rejects the request before any code is
            // sent.
            Assert.Equal("请输入正确的手机号码", Popup("click SendCodeButton"));
            Do("type PhoneInput " + Phone);
            Assert.Equal("验证码已发送", Popup("click SendCodeButton"));
            // Next with an empty code field is stopped on the page with the code message.
            Assert.Equal("验证码错误", Popup("click NextButton"));

            // a wrong code is refused by the server: no account, back to the code
            Do("type SMSCodeInput 00000x", "click NextButton", "wait 1.5");
            Do("type NickNameInput 小明", "type PasswordInput abc123", "type PasswordConfirmInput abc123");
            Assert.Equal("操作失败", Popup("click NextButton"));
            // The failed final step leaves no account on the server for the number.
            Assert.Null(m_Server.Accounts.GetAccount(Phone));
            Do("click FillInfoPage/BackButton", "wait 1.5");
            // The real code is read from the captured console and typed on the code page after
            // going back.
            Do("type SMSCodeInput " + SmsCode(Phone), "click NextButton", "wait 1.5");
            Do("type NickNameInput 小明", "type PasswordInput abc123", "type PasswordConfirmInput abc123");

            Assert.Equal("注册成功", Popup("click NextButton"));
            Assert.Equal("小明", m_Server.Accounts.GetAccount(Phone).m_Nickname);
            string shown = m_Player.Execute("show");
            // After a successful sign-up the sign-in page opens with the number already filled in.
            Assert.Contains("SignInPageRoot/SigninPage/PhoneInput [InputField] \"" + Phone + "\"", shown);

            // sign up again from the sign-in page, once the code button's countdown is over: the number is taken
            Do("click GoSignUpButton", "wait 60", "type PhoneInput " + Phone);
            // The send-code step already refuses a number that has an account.
            Assert.Equal("该手机号码已注册", Popup("click SendCodeButton"));
        }

        [Fact]
        public void SignUpShownDirectlyOpensTheCodePageWithTheNumber()
        {
            // Pushing page 5 with a SignupPageIntent opens the sign-up SMS page with the intent's
            // number filled in, without going through the start page.
            Find<StartScene.StartSceneClass>().GetComponent<PageStackManager>().PushPage(5, 1, new StartScene.SignUp.SignupPageIntent { m_PhoneNumber = Phone });
            Assert.Contains("SignUpPageRoot/SignUpSMSPage/PhoneInput [InputField] \"" + Phone + "\"", m_Player.Execute("show"));
        }

        [Fact]
        public void SignInChecksTheAccountAndOpensTheMenu()
        {
            ServerAccount(Phone, "abc123", "小明");
            Do("click SignInButton", "wait 1", "type PhoneInput " + Phone, "type PasswordInput abc999");
            Assert.Equal("密码错误", Popup("click NextButton"));
            // Both fields are typed again; an unknown number gets its own message instead of the
            // wrong-password one.
            Do("type PhoneInput 13900009999", "type PasswordInput abc123");
            Assert.Equal("用户不存在", Popup("click NextButton"));
            // Only the number is retyped: the password field still holds abc123 from the line
            // before.
            Do("type PhoneInput " + Phone);

            Assert.Equal("登录成功", Popup("click NextButton"));
            Assert.Contains("StartCanvas/MainPageButton [Page 1]", m_Player.Execute("show"));
        }

        [Fact]
        public void RestartSignsInBySelfUntilTheServerRefuses()
        {
            ServerAccount(Phone, "abc123", "小明");
            SignIn(Phone, "abc123");

            // A second start with the same saved data lands on the main page, with no sign-in by
            // hand.
            StartApp();
            Assert.Contains("StartCanvas/MainPageButton [Page 1]", m_Player.Execute("show"));

            // the password was changed elsewhere: the saved user is dropped at the next start
            m_Server.Methods["getSmsCode"](new NameValueCollection { { "phone", Phone }, { "existingUser", "true" } });
            // The password is changed through the server's own methods: getSmsCode with
            // existingUser true, then resetPass with the code read from the console.
            m_Server.Methods["resetPass"](new NameValueCollection { { "phone", Phone }, { "password", "other1" }, { "code", SmsCode(Phone) } });
            StartApp();
            string shown = m_Player.Execute("show");
            // The saved password now fails, so the start ends on the sign-in/sign-up page and not
            // on the main page.
            Assert.Contains("StartCanvas/UserLogRootPage [Page 2]", shown);
            Assert.DoesNotContain("MainPageButton", shown);
        }

        [Fact]
        public void ForgottenPasswordIsResetByAnSmsCode()
        {
            ServerAccount(Phone, "abc123", "小明");
            Do("click SignInButton", "wait 1", "type PhoneInput " + Phone, "type PasswordInput abc999");
            Assert.Equal("密码错误", Popup("click NextButton"));
            Do("click ForgetPassButton", "wait 1.5");
            // The forgotten-password page takes over the number typed on the sign-in page.
            Assert.Contains("SigninSMSPage/PhoneInput [InputField] \"" + Phone + "\"", m_Player.Execute("show"));
            Assert.Equal("验证码已发送", Popup("click SendCodeButton"));

            // a wrong code is refused by the server: the password stays, back to the code
            Do("type SMSCodeInput 00000x", "click NextButton", "wait 1.5", "type PasswordInput new123", "type PasswordConfirmInput new123");
            Assert.Equal("操作失败", Popup("click NextButton"));
            // The refused reset left the old password working on the server.
            Assert.Equal(1, ServerSignin(Phone, "abc123"));
            Do("click ForgetPassPage/BackButton", "wait 1.5");
            Do("type SMSCodeInput " + SmsCode(Phone), "click NextButton", "wait 1.5");
            // After a good code the number is shown as text on the reset page, not as an input.
            Assert.Contains("ForgetPassPage/PhoneNumberText [Text] \"" + Phone + "\"", m_Player.Execute("show"));
            Do("type PasswordInput new123", "type PasswordConfirmInput new123");

            Assert.Equal("密码已修改", Popup("click NextButton"));
            Do("wait 1");
            // Back on the sign-in page only the password is retyped: the old one now fails and the
            // new one signs in.
            Do("type PasswordInput abc123");
            Assert.Equal("密码错误", Popup("click NextButton"));
            Do("type PasswordInput new123");
            Assert.Equal("登录成功", Popup("click NextButton"));
        }

        [Fact]
        public void NicknameChangeShowsInTheHeaderAndOnTheServer()
        {
            OpenSettings();
            Assert.Contains("SettingPageRoot/NickNameText [Text] \"小明\"", m_Player.Execute("show"));
            Do("type NickNameInput 大熊");

            Assert.Equal("昵称已修改", Popup("click ApplyButton"));
            // The new name shows in the header and is stored on the server.
            Assert.Contains("SettingPageRoot/NickNameText [Text] \"大熊\"", m_Player.Execute("show"));
            Assert.Equal("大熊", m_Server.Accounts.GetAccount(Phone).m_Nickname);

            // a name too wide for the header is cut with "..."
            Do("type NickNameInput 大熊猫的好朋友小明同学在这里玩");
            Assert.Equal("昵称已修改", Popup("click ApplyButton"));
            // The header shows the first six characters of this name followed by "...".
            Assert.Contains("NickNameText [Text] \"大熊猫的好朋...\"", m_Player.Execute("show"));
        }

        [Fact]
        public void PasswordChangeChecksTheOldPassword()
        {
            OpenSettings();
            // The old password is checked before the new one is saved, and the first try gives the
            // wrong-password popup.
            Do("click PassTab", "wait 1.5", "type OldPasswordInput abc999", "type PasswordInput new123", "type PasswordConfirmInput new123");
            Assert.Equal("密码错误", Popup("click ApplyButton"));
            Do("type OldPasswordInput abc123", "type PasswordInput new123", "type PasswordConfirmInput new123");

            Assert.Equal("密码已修改", Popup("click ApplyButton"));
            // The server now accepts only the new password: 1 for new123, 0 for abc123.
            Assert.Equal(1, ServerSignin(Phone, "new123"));
            Assert.Equal(0, ServerSignin(Phone, "abc123"));
        }

        [Fact]
        public void SettingsShownDirectlyOpenOnTheNameTabAndEachTabOpens()
        {
            ServerAccount(Phone, "abc123", "小明");
            SignIn(Phone, "abc123");
            PageStackManager stack = Find<StartScene.StartSceneClass>().GetComponent<PageStackManager>();
            // Pushed directly, the settings page opens on its name tab. After a visit that ended
            // on the password tab, the second push opens on the name tab again.
            stack.PushPage(4, 1);
            Assert.Contains("SettingPageRoot/ChangeNamePage [Page 0]", Show("wait 0.5"));
            Do("click PassTab", "wait 1.5", "click ReturnButton", "wait 1.5");

            stack.PushPage(4, 1);
            Assert.Contains("SettingPageRoot/ChangeNamePage [Page 0]", Show("wait 0.5"));
            Assert.Contains("OldPasswordInput", Show("click PassTab", "wait 1.5"));
        }

        [Fact]
        public void SpeedSlidersAreKeptAndInfoTabShows()
        {
            OpenSettings();
            // The pan slider is set to 1 through the `slide` command, whose answer Do does not
            // check.
            Do("click GameTab", "wait 1.5", "slide PanSlider 1");
            Assert.Contains("DistSlider/SelectButton", m_Player.Execute("show"));
            Assert.DoesNotContain("DistSlider/BG/IncreaseButton", m_Player.Execute("show"));
            // A click on the distance slider's select button makes the pan slider's increase
            // button appear at 0.1 s and go again by 0.5 s.
            Assert.Contains("PanSlider/BG/IncreaseButton", Show("click DistSlider/SelectButton", "wait 0.1"));
            Assert.DoesNotContain("PanSlider/BG/IncreaseButton", Show("wait 0.4"));
            Do("slide DistSlider 0.25");
            // Both slider values are written to PlayerPrefs at once, and the reopened settings
            // page shows them.
            Assert.Equal(1f, PlayerPrefs.GetFloat("PanSpeed"));
            Assert.Equal(0.25f, PlayerPrefs.GetFloat("DistSpeed"));

            Assert.Contains("InfoPage/InfoText [Text]", Show("click InfoTab", "wait 1.5"));
            string shown = Show("click ReturnButton", "wait 1.5", "click SettingButton", "wait 1.5", "click GameTab", "wait 1.5");
            Assert.Contains("PanSlider [Slider] 1\n", shown);
            Assert.Contains("DistSlider [Slider] 0.25\n", shown);
        }

        [Fact]
        public void SignOutAsksThenForgetsTheUser()
        {
            OpenSettings();
            // Sign-out asks first: cancelling closes the confirm page and keeps the saved number.
            Assert.Contains("ConfirmPage [Page 4]", Show("click SignOutButton", "wait 1"));
            Assert.DoesNotContain("ConfirmPage", Show("click CancelButton", "wait 1"));
            Assert.True(PlayerPrefs.HasKey("PhoneNumber"));

            string shown = Show("click SignOutButton", "wait 1", "click OKButton", "wait 2");
            Assert.Contains("StartCanvas/UserLogRootPage/Buttons/SignInRoot/SignInButton [Button]\n", shown);
            Assert.DoesNotContain("SettingPageRoot", shown);
            // Confirming removes both the saved number and the saved password and returns to the
            // start page.
            Assert.False(PlayerPrefs.HasKey("PhoneNumber"));
            Assert.False(PlayerPrefs.HasKey("Password"));
        }

        // The formats the pages check before any web call.
        [Theory]
        [InlineData("1380000111", "abc123", "abc123", "小明", "请输入正确的手机号码")]
        [InlineData(Phone, "abc12", "abc12", "小明", "密码应为6到32位")]
        [InlineData(Phone, "abc 123", "abc 123", "小明", "密码只能由字母和数字组成")]
        [InlineData(Phone, "abc123", "abc124", "小明", "两次输入的密码不一致")]
        [InlineData(Phone, "abc123", "abc123", "", "昵称应为1到31个字符")]
        public void FormatsAreCheckedOnThePages(string phone, string password, string confirm, string nickname, string message)
        {
            // A number that is not Phone goes through the sign-in page, where its format fails
            // before any web call. Every other row reaches the sign-up info page with a real code,
            // so only its own field check can fail.
            if (phone != Phone)
            {
                Do("click SignInButton", "wait 1", "type PhoneInput " + phone, "type PasswordInput " + password);
            }
            else
            {
                // the sign-up info page, reached with a good code
                Do("click SignUpButton", "wait 1", "type PhoneInput " + phone);
                // The code-sent popup is waited out; its text is not checked here.
                Popup("click SendCodeButton");
                Do("type SMSCodeInput " + SmsCode(phone), "click NextButton", "wait 1.5",
                    nickname == "" ? "wait 0" : "type NickNameInput " + nickname, "type PasswordInput " + password, "type PasswordConfirmInput " + confirm);
            }
            Assert.Equal(message, Popup("click NextButton"));
            // In every row the check stops the page before an account is made.
            Assert.Null(m_Server.Accounts.GetAccount(Phone));
        }

        [Fact]
        public void ForgottenPasswordPageRefusesBadCharactersAndUnknownNumbers()
        {
            Do("click SignInButton", "wait 1", "click ForgetPassButton", "wait 1.5", "type PhoneInput 13900009999");
            // An unknown number is refused when the code is requested, before any code is sent.
            Assert.Equal("用户不存在", Popup("click SendCodeButton"));

            ServerAccount(Phone, "abc123", "小明");
            Do("type PhoneInput " + Phone);
            Popup("click SendCodeButton");
            // The account is created only now, so the same page goes on with a real code. An
            // underscore then fails the character rule on the client.
            Do("type SMSCodeInput " + SmsCode(Phone), "click NextButton", "wait 1.5", "type PasswordInput abc_123", "type PasswordConfirmInput abc_123");
            Assert.Equal("密码只能由字母和数字组成", Popup("click NextButton"));
            // The old password still signs in, so the refused reset changed nothing on the server.
            Assert.Equal(1, ServerSignin(Phone, "abc123"));
        }

        [Fact]
        public void NoAnswerCallsBackOnceAndShowsItsMessage()
        {
            ServerAccount(Phone, "abc123", "小明");
            // With the server stopped, the raw call gives -4 and calls back only once.
            m_Server.Stop();
            Assert.Equal(-4, ServerSignin(Phone, "abc123"));

            Do("click SignInButton", "wait 1", "type PhoneInput " + Phone, "type PasswordInput abc123");
            Assert.Equal("服务器没有响应，请检查网络", Popup("click NextButton"));
            // After the no-answer popup no control on the page is left disabled.
            Assert.DoesNotContain("(disabled)", m_Player.Execute("show"));
        }
    }
}
