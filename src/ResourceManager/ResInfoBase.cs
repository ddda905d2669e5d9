using UnityEngine;

namespace ResourceManager
{
    /// <summary>
    /// One resource file as the info managers keep it: a prepacked one lies in StreamingAssets, a
    /// downloaded one in the resource folder of the data folder, both under the same relative path.
    /// </summary>
    public class ResInfoBase
    {
        public string m_ID;
        public int m_Version;
        // relative path, as the web service names the file
        public string m_File;
        // 0 packaged with the app, 1 downloaded
        public int m_STORETYPE;

        public static string DataPath
        {
            get { return Application.persistentDataPath + "/Data"; }
        }

        public static string ResPath
        {
            get { return Application.persistentDataPath + "/Res"; }
        }

        public string GetLocalPath()
        {
            if (m_STORETYPE == 0)
            {
                return Application.streamingAssetsPath + "/" + m_File;
            }
            return ResPath + "/" + m_File;
        }
    }
}
