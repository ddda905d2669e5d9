using System;
using System.Collections;
using UnityJsonInterface;

namespace WebCommu
{
    public class ActivationClass
    {
        // refusals of ProductActivate (>0 is success, -4 no answer)
        public const int ERR_USER_NOT_FOUND = -1;
        public const int ERR_DEVICE_NOT_FOUND = -2;
        public const int ERR_ACTIVATE_CODE_NOT_VAILD = -3;
        public const int ACTIVATE_ALREADY_ACTIVATE = 0;

        // str = the JSON of the new ProductActivateInfo on success
        public static IEnumerator ProductActivate(string phone, string deviceUUID, int productId, string code, Action<int, string> callback, WebCallClass web, JsonInterface json)
        {
            return web.CallMethod(json, callback, "productActivate",
                "phone", phone, "deviceId", deviceUUID, "productId", productId.ToString(), "code", code);
        }
    }
}
