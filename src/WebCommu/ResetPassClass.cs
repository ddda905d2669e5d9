using System;
using System.Collections;
using UnityJsonInterface;

namespace WebCommu
{
    public class ResetPassClass
    {
        // 1 done, -1 unknown phone
        public static IEnumerator ResetUserPass(string phone, string password, Action<int, string> callback, WebCallClass web, JsonInterface json)
        {
            return web.CallMethod(json, callback, "resetPass",
                "phone", phone, "password", password);
        }
    }
}
