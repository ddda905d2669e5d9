// Stand-in of the screenshot plug-in: saves the (blank) screen or a texture as a PNG file in an album folder under the data folder.
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class ScreenshotManager : MonoBehaviour
{
    public static event Action<Texture2D> OnScreenshotTaken;
    public static event Action<string> OnScreenshotSaved;
    public static event Action<string> OnImageSaved;

    // The device gallery.
    private const string GalleryAlbum = "DCIM";

    private static ScreenshotManager s_Instance;

    // Hosts the capture coroutine; made on first use and kept across scenes.
    private static ScreenshotManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                GameObject go = new GameObject("ScreenshotManager");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<ScreenshotManager>();
            }
            return s_Instance;
        }
    }

    // Captures at the end of this frame: OnScreenshotTaken(texture), then the file is written and OnScreenshotSaved(path).
    // The engine draws nothing and encodes PNG only, so the file is a blank PNG whatever fileType says.
    public static void SaveScreenshot(string fileName, string albumName, string fileType, Rect screenArea)
    {
        Instance.StartCoroutine(Instance.GrabScreenshot(fileName, albumName, screenArea));
    }

    // Saves the texture into the gallery and raises OnImageSaved(path).
    public static void SaveImage(Texture2D texture, string fileName, string fileType)
    {
        string path = Save(texture.EncodeToPNG(), string.IsNullOrEmpty(fileName) ? "Image" : fileName, GalleryAlbum);
        if (OnImageSaved != null)
        {
            OnImageSaved(path);
        }
    }

    // Copies a saved photo into the gallery, then raises OnScreenshotSaved("DCIM").
    public static void SaveToDCIM(string path)
    {
        if (!File.Exists(path))
        {
            Debug.LogError("ScreenshotManager: no file to save: " + path);
            return;
        }
        string folder = Path.Combine(Application.persistentDataPath, GalleryAlbum);
        Directory.CreateDirectory(folder);
        File.Copy(path, Path.Combine(folder, Path.GetFileName(path)), true);
        if (OnScreenshotSaved != null)
        {
            OnScreenshotSaved(GalleryAlbum);
        }
    }

    private IEnumerator GrabScreenshot(string fileName, string albumName, Rect screenArea)
    {
        yield return new WaitForEndOfFrame();

        // An empty area means the whole screen.
        int width = screenArea.width > 0 ? (int)screenArea.width : Screen.width;
        int height = screenArea.height > 0 ? (int)screenArea.height : Screen.height;
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
        byte[] bytes = texture.EncodeToPNG();
        if (OnScreenshotTaken != null)
        {
            OnScreenshotTaken(texture);
        }

        string path = Save(bytes, fileName + "_" + DateTime.Now.ToString("yyyy-MM-dd-HH-mm-ss-fff"), albumName);
        if (OnScreenshotSaved != null)
        {
            OnScreenshotSaved(path);
        }
    }

    private static string Save(byte[] bytes, string fileName, string albumName)
    {
        string folder = Path.Combine(Application.persistentDataPath, albumName);
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, fileName + ".png");
        File.WriteAllBytes(path, bytes);
        return path;
    }
}
