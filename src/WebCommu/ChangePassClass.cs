/*
 * Wraps the changePass call; both passwords travel as query values escaped by MakeUrl, and the
 * callback runs once with the result.
 */
using System;
using System.Collections;
using UnityJsonInterface;

namespace WebCommu
{
    public class ChangePassClass
    {
        // 1 done, 0 old password wrong, -1 unknown phone
        public static IEnumerator ChangeUserPass(string phone, string oldPassword, string newPassword, Action<int, string> callback, WebCallClass web, JsonInterface json)
        {
            return web.CallMethod(json, callback, "changePass",
                "phone", phone, "oldPassword", oldPassword, "newPassword", newPassword);
        }
    }
}
