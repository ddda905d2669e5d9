// Replacement of the app's web service: the product catalogue and the infos of the product resources.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using Newtonsoft.Json.Linq;

namespace WebService
{
    /// <summary>
    /// The product catalogue (data/products.json) and the infos of the product resources
    /// (data/resinfos.json, one list per kind); the files themselves are served by getFile from
    /// data/files. Both JSON files are read at each call, so an edit shows at once.
    /// </summary>
    public static class ProductService
    {
        public static void Register(AppServer server)
        {
            server.Methods["getProductInfos"] = q => GetProductInfos(server);
            server.Methods["getResInfos"] = q => GetResInfos(server, q);
        }

        static object GetProductInfos(AppServer server)
        {
            return AppServer.Answer(1, "", JArray.Parse(File.ReadAllText(Path.Combine(server.DataDir, "products.json"))));
        }

        // getResInfos(kind, ids): the infos of the comma-separated ids of one kind (target,
        // dataset, model, video, image); ids the server does not know are left out
        static object GetResInfos(AppServer server, NameValueCollection q)
        {
            JObject all = JObject.Parse(File.ReadAllText(Path.Combine(server.DataDir, "resinfos.json")));
            JArray infos = all[q["kind"] ?? ""] as JArray;
            if (infos == null)
                return AppServer.Answer(-1, "unknown kind");
            HashSet<string> ids = new HashSet<string>((q["ids"] ?? "").Split(','));
            JArray list = new JArray();
            foreach (JToken info in infos)
            {
                if (ids.Contains((string)info["m_ID"]))
                    list.Add(info);
            }
            return AppServer.Answer(1, "", list);
        }
    }
}
