// Stand-in of the Vuforia SDK data set: a plain XML file listing its image targets as <ImageTarget name="..." />.
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;

namespace Vuforia
{
    public static class VuforiaUnity
    {
        public enum StorageType
        {
            STORAGE_APPRESOURCE,
            STORAGE_ABSOLUTE
        }
    }

    public class DataSet
    {
        internal readonly List<string> m_TargetNames = new List<string>();
        internal readonly List<TrackableBehaviour> m_Trackables = new List<TrackableBehaviour>();

        public static bool Exists(string name)
        {
            return Exists(name, VuforiaUnity.StorageType.STORAGE_APPRESOURCE);
        }

        public static bool Exists(string path, VuforiaUnity.StorageType storageType)
        {
            return File.Exists(GetPath(path, storageType));
        }

        public bool Load(string name)
        {
            return Load(name, VuforiaUnity.StorageType.STORAGE_APPRESOURCE);
        }

        public bool Load(string path, VuforiaUnity.StorageType storageType)
        {
            try
            {
                XDocument doc = XDocument.Load(GetPath(path, storageType));
                m_TargetNames.Clear();
                // Only ImageTarget elements count: other target elements in the file, which
                // Vuforia would also load, give no trackables here, and the .dat file that goes
                // with the XML is never read.
                foreach (XElement target in doc.Descendants("ImageTarget"))
                {
                    string name = (string)target.Attribute("name");
                    if (!string.IsNullOrEmpty(name))
                    {
                        m_TargetNames.Add(name);
                    }
                }
                return true;
            }
            catch (System.Exception e)
            {
                Debug.LogError("DataSet: cannot load " + path + ": " + e.Message);
                return false;
            }
        }

        // App resources are the app's StreamingAssets/QCAR/NAME.xml; an absolute path names the .xml file itself.
        private static string GetPath(string path, VuforiaUnity.StorageType storageType)
        {
            if (storageType == VuforiaUnity.StorageType.STORAGE_ABSOLUTE)
            {
                return path;
            }
            return Application.streamingAssetsPath + "/QCAR/" + path + ".xml";
        }
    }
}
