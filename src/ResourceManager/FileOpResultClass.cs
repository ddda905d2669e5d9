using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace ResourceManager
{
    /// <summary>
    /// What the clear passes did: the files they deleted and how many they could not delete.
    /// </summary>
    public class FileOpResultClass
    {
        public List<string> m_DeletedFiles = new List<string>();
        public int m_FailedCount;

        public FileOpResultClass()
        {
        }

        public void DeleteFile(string path)
        {
            try
            {
                File.Delete(path);
                m_DeletedFiles.Add(path);
            }
            catch (System.Exception e)
            {
                Debug.Log("Cannot delete " + path + ": " + e.Message);
                m_FailedCount++;
            }
        }
    }
}
