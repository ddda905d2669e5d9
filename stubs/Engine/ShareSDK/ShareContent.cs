// Stand-in of the share service SDK (ShareSDK): the content of a share and the SDK's enums.
using System.Collections;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType
    {
        SinaWeibo,
        WeChat,
        WeChatMoments
    }

    public enum ResponseState
    {
        Begin,
        Success,
        Fail,
        Cancel
    }

    public class ContentType
    {
        public const int Image = 2;
    }

    public class ShareContent
    {
        // What the share sheet would send, by field name.
        internal readonly Hashtable m_Params = new Hashtable();

        public void SetTitle(string title)
        {
            m_Params["title"] = title;
        }

        public void SetText(string text)
        {
            m_Params["text"] = text;
        }

        public void SetImagePath(string imagePath)
        {
            m_Params["imagePath"] = imagePath;
        }

        public void SetImageUrl(string imageUrl)
        {
            m_Params["imageUrl"] = imageUrl;
        }

        public void SetTitleUrl(string titleUrl)
        {
            m_Params["titleUrl"] = titleUrl;
        }

        public void SetSite(string site)
        {
            m_Params["site"] = site;
        }

        public void SetSiteUrl(string siteUrl)
        {
            m_Params["siteUrl"] = siteUrl;
        }

        public void SetUrl(string url)
        {
            m_Params["url"] = url;
        }

        public void SetComment(string comment)
        {
            m_Params["comment"] = comment;
        }

        public void SetMusicUrl(string musicUrl)
        {
            m_Params["musicUrl"] = musicUrl;
        }

        public void SetShareType(int shareType)
        {
            m_Params["type"] = shareType;
        }
    }
}
