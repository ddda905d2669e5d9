using System.IO;
using UnityEngine;

namespace ResourceManager
{
    /// <summary>
    /// Deletes the files the clear passes find unused.
    /// </summary>
    public class FileOpResultClass
    {
        public FileOpResultClass()
        {
        }

        public void DeleteFile(string path)
        {
            try
            {
                File.Delete(path);
            }
            catch (System.Exception e)
            {
                Debug.Log("Cannot delete " + path + ": " + e.Message);
            }
        }
    }
}
