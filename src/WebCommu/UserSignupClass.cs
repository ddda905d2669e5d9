using System;
using System.Collections;
using UnityJsonInterface;

namespace WebCommu
{
    public class UserSignupClass
    {
        // 1 done, 0 phone already registered
        public static IEnumerator UserSignup(string phone, string password, string nickname, Action<int, string> callback, WebCallClass web, JsonInterface json)
        {
            return web.CallMethod(json, callback, "userSignup",
                "phone", phone, "password", password, "nickname", nickname);
        }
    }
}
