using System;
using System.Collections;
using UnityJsonInterface;

namespace WebCommu
{
    public class UserSigninClass
    {
        // str = nickname; 1 signed in, 0 wrong password, -1 unknown phone, -4 no answer
        public static IEnumerator UserSignin(string phone, string password, Action<int, string> callback, WebCallClass web, JsonInterface json)
        {
            return web.CallMethod(json, callback, "userSignin",
                "phone", phone, "password", password);
        }
    }
}
