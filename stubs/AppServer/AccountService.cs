// Replacement of the app's web service: accounts and SMS codes.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using Newtonsoft.Json;

namespace WebService
{
    /// <summary>
    /// Accounts kept in a JSON file: sign up, sign in, reset and change password, change
    /// nickname, and SMS codes (written to the console and kept per phone; sign up and reset
    /// password carry the code the user typed, checked here).
    /// Results: 1 done, 0 refused by a rule, -1 phone not known.
    /// </summary>
    public class AccountService
    {
        private string m_File;
        private Dictionary<string, Account> m_Accounts;
        private Random m_Random = new Random();
        private Dictionary<string, string> m_SentCodes = new Dictionary<string, string>();

        public AccountService(string file)
        {
            m_File = file;
            if (File.Exists(m_File))
                m_Accounts = JsonConvert.DeserializeObject<Dictionary<string, Account>>(File.ReadAllText(m_File));
            if (m_Accounts == null)
            {
                m_Accounts = new Dictionary<string, Account>();
                Save();
            }
        }

        public void Register(AppServer server)
        {
            server.Methods["userSignup"] = UserSignup;
            server.Methods["userSignin"] = UserSignin;
            server.Methods["getSmsCode"] = GetSmsCode;
            server.Methods["resetPass"] = ResetPass;
            server.Methods["changeNickname"] = ChangeNickname;
            server.Methods["changePass"] = ChangePass;
        }

        // null when the phone has no account
        public Account GetAccount(string phone)
        {
            Account account;
            m_Accounts.TryGetValue(phone ?? "", out account);
            return account;
        }

        // the last code sent to the phone and not yet used, or null
        public string SentCode(string phone)
        {
            string code;
            m_SentCodes.TryGetValue(phone ?? "", out code);
            return code;
        }

        // true when code is the one sent to phone; a code serves once
        bool UseCode(string phone, string code)
        {
            if (code == null || SentCode(phone) != code)
                return false;
            m_SentCodes.Remove(phone);
            return true;
        }

        object UserSignup(NameValueCollection q)
        {
            string phone = q["phone"] ?? "";
            if (phone == "")
                return AppServer.Answer(-1, "");
            if (GetAccount(phone) != null)
                return AppServer.Answer(0, "");
            if (!UseCode(phone, q["code"]))
                return AppServer.Answer(-1, "");
            Account account = new Account();
            account.m_Nickname = q["nickname"] ?? "";
            account.m_Password = q["password"] ?? "";
            m_Accounts[phone] = account;
            Save();
            return AppServer.Answer(1, account.m_Nickname);
        }

        object UserSignin(NameValueCollection q)
        {
            Account account = GetAccount(q["phone"]);
            if (account == null)
                return AppServer.Answer(-1, "");
            if (account.m_Password != (q["password"] ?? ""))
                return AppServer.Answer(0, "");
            return AppServer.Answer(1, account.m_Nickname);
        }

        // existingUser=true (forgotten password) needs an account, false (sign up) needs none
        object GetSmsCode(NameValueCollection q)
        {
            string phone = q["phone"] ?? "";
            bool existing = string.Equals(q["existingUser"], "true", StringComparison.OrdinalIgnoreCase);
            if (phone == "" || (existing && GetAccount(phone) == null))
                return AppServer.Answer(-1, "");
            if (!existing && GetAccount(phone) != null)
                return AppServer.Answer(0, "");
            string code = m_Random.Next(0, 1000000).ToString("D6");
            m_SentCodes[phone] = code;
            Console.WriteLine("SMS to " + phone + ": " + code);
            return AppServer.Answer(1, "");
        }

        object ResetPass(NameValueCollection q)
        {
            Account account = GetAccount(q["phone"]);
            if (account == null)
                return AppServer.Answer(-1, "");
            if (!UseCode(q["phone"], q["code"]))
                return AppServer.Answer(0, "");
            account.m_Password = q["password"] ?? "";
            Save();
            return AppServer.Answer(1, "");
        }

        object ChangeNickname(NameValueCollection q)
        {
            Account account = GetAccount(q["phone"]);
            if (account == null)
                return AppServer.Answer(-1, "");
            account.m_Nickname = q["nickname"] ?? "";
            Save();
            return AppServer.Answer(1, account.m_Nickname);
        }

        object ChangePass(NameValueCollection q)
        {
            Account account = GetAccount(q["phone"]);
            if (account == null)
                return AppServer.Answer(-1, "");
            if (account.m_Password != (q["oldPassword"] ?? ""))
                return AppServer.Answer(0, "");
            account.m_Password = q["newPassword"] ?? "";
            Save();
            return AppServer.Answer(1, "");
        }

        void Save()
        {
            File.WriteAllText(m_File, JsonConvert.SerializeObject(m_Accounts, Formatting.Indented));
        }
    }
}
