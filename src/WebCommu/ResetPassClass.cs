/*
 * Wraps resetPass, sending the SMS code as "code" and the new password as "password"; nothing is
 * sent until the enumerator runs.
 */
using System;
using System.Collections;
using UnityJsonInterface;

namespace WebCommu
{
    public class ResetPassClass
    {
        // 1 done, -1 unknown phone, 0 wrong SMS code
        public static IEnumerator ResetUserPass(string phone, string password, string smsCode, Action<int, string> callback, WebCallClass web, JsonInterface json)
        {
            return web.CallMethod(json, callback, "resetPass",
                "phone", phone, "password", password, "code", smsCode);
        }
    }
}
