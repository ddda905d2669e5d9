using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityJsonInterface;

namespace WebCommu
{
    /// <summary>
    /// Sends the app's web calls: GET {base}method=NAME&amp;key=value... answered with
    /// {"result":int,"str":string,"list":[...]}.
    /// </summary>
    public class WebCallClass
    {
        // no answer, an HTTP error or an answer that is not the expected JSON
        public const int RESULT_NO_RESPONSE = -4;

        private string m_BaseUrl = "";

        public void SetBaseUrl(string url)
        {
            m_BaseUrl = url;
        }

        /// <summary>
        /// args are key, value pairs; values are URL-escaped.
        /// </summary>
        public string MakeUrl(string method, params string[] args)
        {
            StringBuilder url = new StringBuilder(m_BaseUrl);
            url.Append("method=").Append(Uri.EscapeDataString(method));
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                url.Append('&').Append(args[i]).Append('=').Append(Uri.EscapeDataString(args[i + 1] ?? ""));
            }
            return url.ToString();
        }

        // for the calls that answer no list
        public IEnumerator CallMethod(JsonInterface json, Action<int, string> done, string method, params string[] args)
        {
            return CallMethod<object>(json, (result, str, list) => done(result, str), method, args);
        }

        /// <summary>
        /// Calls done exactly once: with the answer, or with RESULT_NO_RESPONSE, "" and an empty list.
        /// </summary>
        public IEnumerator CallMethod<T>(JsonInterface json, Action<int, string, List<T>> done, string method, params string[] args)
        {
            WebAnswer<T> answer = null;
            using (UnityWebRequest request = UnityWebRequest.Get(MakeUrl(method, args)))
            {
                yield return request.SendWebRequest();
                if (request.responseCode == 200)
                {
                    try
                    {
                        answer = json.DeserializeObject<WebAnswer<T>>(request.downloadHandler.text);
                    }
                    catch (Exception e)
                    {
                        Debug.Log("Web call " + method + ": bad answer: " + e.Message);
                    }
                }
                else
                {
                    Debug.Log("Web call " + method + " failed: " + request.responseCode);
                }
            }

            if (answer == null)
                done(RESULT_NO_RESPONSE, "", new List<T>());
            else
                done(answer.result, answer.str ?? "", answer.list ?? new List<T>());
        }
    }
}
