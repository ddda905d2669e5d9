/*
 * Fetches the whole product catalogue with no arguments; without an answer the callback gets -4
 * and an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityJsonInterface;

namespace WebCommu
{
    public class GetProductInfoClass
    {
        public static IEnumerator GetProductInfos(Action<int, string, List<WebProductInfo>> callback, WebCallClass web, JsonInterface json)
        {
            return web.CallMethod<WebProductInfo>(json, callback, "getProductInfos");
        }
    }
}
