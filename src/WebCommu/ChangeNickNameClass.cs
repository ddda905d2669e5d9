/*
 * Sends changeNickname with phone and nickname through WebCallClass.CallMethod; nothing is sent
 * until the returned enumerator runs as a coroutine.
 */
using System;
using System.Collections;
using UnityJsonInterface;

namespace WebCommu
{
    public class ChangeNickNameClass
    {
        // str = the nickname as stored; 1 done, -1 unknown phone
        public static IEnumerator ChangeNickName(string phone, string nickname, Action<int, string> callback, WebCallClass web, JsonInterface json)
        {
            return web.CallMethod(json, callback, "changeNickname",
                "phone", phone, "nickname", nickname);
        }
    }
}
