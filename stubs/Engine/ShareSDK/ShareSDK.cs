// Stand-in of the share service SDK (ShareSDK): requests go to an outbox folder and wait for the user's answer on the share sheet (ShareSDKHost).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public class ShareSDK : MonoBehaviour
    {
        public delegate void EventHandler(int reqID, ResponseState state, PlatformType type, Hashtable data);

        public EventHandler authHandler;
        public EventHandler shareHandler;
        public EventHandler showUserHandler;
        public EventHandler getFriendsHandler;
        public EventHandler followFriendHandler;

        private static int s_NextReqID = 1;

        public int ShareContent(PlatformType platform, ShareContent content)
        {
            return Send(platform, "share", content.m_Params);
        }

        // The user would pick the platform on the sheet; the request is recorded as WeChat.
        public int ShowPlatformList(PlatformType[] platforms, ShareContent content, int x, int y)
        {
            return Send(PlatformType.WeChat, "share", content.m_Params);
        }

        public int Authorize(PlatformType platform)
        {
            return Send(platform, "authorize", new Hashtable());
        }

        public int GetUserInfo(PlatformType platform)
        {
            return Send(platform, "getUserInfo", new Hashtable());
        }

        public int GetFriendList(PlatformType platform, int count, int page)
        {
            Hashtable request = new Hashtable();
            request["count"] = count;
            request["page"] = page;
            return Send(platform, "getFriendList", request);
        }

        // Writes what would be sent into DATA/outbox/ and waits for ShareSDKHost.Answer.
        private int Send(PlatformType platform, string action, Hashtable content)
        {
            int reqID = s_NextReqID++;
            Hashtable request = new Hashtable();
            request["reqID"] = reqID;
            request["action"] = action;
            request["platform"] = platform.ToString();
            request["content"] = content;
            string folder = Path.Combine(Application.persistentDataPath, "outbox");
            Directory.CreateDirectory(folder);
            string name = System.DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fff") + "_" + reqID + "_" + action + ".json";
            File.WriteAllText(Path.Combine(folder, name), MiniJSON.jsonEncode(request));
            ShareSDKHost.s_Pending.Enqueue(new ShareSDKHost.Request { m_SDK = this, m_ReqID = reqID, m_Action = action, m_Platform = platform });
            return reqID;
        }

        internal EventHandler HandlerFor(string action)
        {
            switch (action)
            {
                case "share": return shareHandler;
                case "authorize": return authHandler;
                case "getUserInfo": return showUserHandler;
                default: return getFriendsHandler;
            }
        }
    }

    public static class ShareSDKHost
    {
        internal class Request
        {
            public ShareSDK m_SDK;
            public int m_ReqID;
            public string m_Action;
            public PlatformType m_Platform;
        }

        internal static readonly Queue<Request> s_Pending = new Queue<Request>();

        // The user's answer on the sheet to the oldest pending request: "ok", "cancel" or "fail".
        // Calls its handler at once (the caller is on the main thread); false when nothing is pending.
        public static bool Answer(string how)
        {
            if (how != "ok" && how != "cancel" && how != "fail")
            {
                return false;
            }
            ResponseState state = how == "ok" ? ResponseState.Success : how == "cancel" ? ResponseState.Cancel : ResponseState.Fail;
            while (s_Pending.Count > 0)
            {
                Request request = s_Pending.Dequeue();
                if (request.m_SDK == null)
                {
                    continue;   // its scene is gone
                }
                Hashtable data = new Hashtable();
                if (state == ResponseState.Success)
                {
                    data["platform"] = request.m_Platform.ToString();
                    data["reqID"] = request.m_ReqID;
                }
                else if (state == ResponseState.Fail)
                {
                    data["msg"] = "The share service reported an error.";
                    data["stack"] = "";
                }
                ShareSDK.EventHandler handler = request.m_SDK.HandlerFor(request.m_Action);
                if (handler != null)
                {
                    handler(request.m_ReqID, state, request.m_Platform, data);
                }
                return true;
            }
            return false;
        }
    }
}
