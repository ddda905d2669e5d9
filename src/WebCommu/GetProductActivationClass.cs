/*
 * Asks for the activation records of one device; the callback gets the result, the string, and a
 * list that is empty when no answer arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityJsonInterface;

namespace WebCommu
{
    public class GetProductActivationClass
    {
        // str = the device id the list belongs to
        public static IEnumerator GetActivateInfos(string deviceUUID, Action<int, string, List<ProductActivateInfo>> callback, WebCallClass web, JsonInterface json)
        {
            return web.CallMethod<ProductActivateInfo>(json, callback, "getActivateInfos", "deviceId", deviceUUID);
        }
    }
}
