using System;
using System.Collections;
using UnityJsonInterface;

namespace WebCommu
{
    public class GetSMSCodeClass
    {
        // the code goes by SMS only; existingUser true: -1 unknown phone, false: 0 phone already registered
        public static IEnumerator GetSMSCode(string phone, bool existingUser, Action<int, string> callback, WebCallClass web, JsonInterface json)
        {
            return web.CallMethod(json, callback, "getSmsCode",
                "phone", phone, "existingUser", existingUser ? "true" : "false");
        }
    }
}
