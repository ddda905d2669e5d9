/*
 * Wraps userSignup, sending phone, password, nickname and the SMS code as "code"; the callback
 * runs once, with -4 when there is no usable answer.
 */
using System;
using System.Collections;
using UnityJsonInterface;

namespace WebCommu
{
    public class UserSignupClass
    {
        // 1 done, 0 phone already registered, -1 wrong SMS code
        public static IEnumerator UserSignup(string phone, string password, string nickname, string smsCode, Action<int, string> callback, WebCallClass web, JsonInterface json)
        {
            return web.CallMethod(json, callback, "userSignup",
                "phone", phone, "password", password, "nickname", nickname, "code", smsCode);
        }
    }
}
