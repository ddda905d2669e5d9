// Replacement of the app's web service: product activation, which it always refuses (a licence check).
using System.Collections.Specialized;

namespace WebService
{
    /// <summary>
    /// Product activation is a licence check: this replacement reports no activation for any
    /// device and refuses every activation code.
    /// </summary>
    public static class ActivationService
    {
        // the client's ActivationClass.ERR_ACTIVATE_CODE_NOT_VAILD
        public const int ERR_ACTIVATE_CODE_NOT_VAILD = -3;

        public static void Register(AppServer server)
        {
            server.Methods["getActivateInfos"] = GetActivateInfos;
            server.Methods["productActivate"] = ProductActivate;
        }

        // str = the device id the (empty) list belongs to
        static object GetActivateInfos(NameValueCollection q)
        {
            return AppServer.Answer(1, q["deviceId"] ?? "", new object[0]);
        }

        static object ProductActivate(NameValueCollection q)
        {
            return AppServer.Answer(ERR_ACTIVATE_CODE_NOT_VAILD, "");
        }
    }
}
