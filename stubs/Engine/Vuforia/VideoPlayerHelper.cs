// Stand-in of the device video player: plays a placeholder video file (text "duration=SECONDS") in the engine's time, drawing nothing.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Vuforia;

public class VideoPlayerHelper
{
    // Every state of a loaded video is below NOT_READY, as the callers test.
    public enum MediaState
    {
        REACHED_END,
        PAUSED,
        STOPPED,
        PLAYING,
        READY,
        NOT_READY,
        ERROR,
        PLAYING_FULLSCREEN
    }

    public enum MediaType
    {
        ON_TEXTURE,
        FULLSCREEN,
        ON_TEXTURE_FULLSCREEN
    }

    private string m_Filename;
    private MediaState m_State = MediaState.NOT_READY;
    private float m_Length;
    // Position at the last play, pause, stop or seek, and the Time.time of that moment while playing.
    private float m_Position;
    private float m_PlayTime;
    private float m_Volume = 1f;
    private IntPtr m_TexturePtr;

    public bool SetFilename(string filename)
    {
        m_Filename = filename;
        return true;
    }

    public bool Init(VuforiaRenderer.RendererAPI rendererAPI)
    {
        return true;
    }

    // The player lets go of the loaded video, as on a device: after the next Init it has to be loaded again.
    public bool Deinit()
    {
        OnPause();
        return Unload();
    }

    // Relative names are in the app's StreamingAssets, as on a device.
    public bool Load(string filename, MediaType requestedType, bool playOnTextureImmediately, float seekPosition)
    {
        m_Filename = filename;
        m_Length = ReadDuration(Path.IsPathRooted(filename) ? filename : Path.Combine(Application.streamingAssetsPath, filename));
        if (m_Length <= 0)
        {
            m_State = MediaState.ERROR;
            return false;
        }
        m_Position = Mathf.Clamp(seekPosition, 0, m_Length);
        m_State = MediaState.READY;
        if (playOnTextureImmediately)
        {
            Play(false, m_Position);
        }
        return true;
    }

    public bool Unload()
    {
        m_State = MediaState.NOT_READY;
        m_Length = 0;
        m_Position = 0;
        return true;
    }

    public bool IsPlayableOnTexture()
    {
        return true;
    }

    public bool SetVideoTexturePtr(IntPtr texturePtr)
    {
        m_TexturePtr = texturePtr;
        return true;
    }

    public MediaState GetStatus()
    {
        if (m_State == MediaState.PLAYING && GetCurrentPosition() >= m_Length)
        {
            m_Position = m_Length;
            m_State = MediaState.REACHED_END;
        }
        return m_State;
    }

    // Would copy the current frame into the texture; here it only reports the state.
    public MediaState UpdateVideoData()
    {
        return GetStatus();
    }

    public int GetVideoWidth()
    {
        return IsLoaded() ? 640 : 0;
    }

    public int GetVideoHeight()
    {
        return IsLoaded() ? 360 : 0;
    }

    public float GetLength()
    {
        return m_Length;
    }

    public float GetCurrentPosition()
    {
        if (m_State == MediaState.PLAYING)
        {
            return Mathf.Min(m_Position + Time.time - m_PlayTime, m_Length);
        }
        return m_Position;
    }

    // A negative seekPosition plays on from the current position; from the end it starts over.
    public bool Play(bool fullScreen, float seekPosition)
    {
        if (!IsLoaded())
        {
            return false;
        }
        if (seekPosition >= 0)
        {
            m_Position = Mathf.Clamp(seekPosition, 0, m_Length);
        }
        else if (GetStatus() == MediaState.REACHED_END)
        {
            m_Position = 0;
        }
        m_PlayTime = Time.time;
        m_State = MediaState.PLAYING;
        return true;
    }

    public bool Pause()
    {
        if (GetStatus() != MediaState.PLAYING)
        {
            return false;
        }
        m_Position = GetCurrentPosition();
        m_State = MediaState.PAUSED;
        return true;
    }

    public bool Stop()
    {
        if (!IsLoaded())
        {
            return false;
        }
        m_Position = 0;
        m_State = MediaState.STOPPED;
        return true;
    }

    public bool SeekTo(float position)
    {
        if (!IsLoaded())
        {
            return false;
        }
        m_Position = Mathf.Clamp(position, 0, m_Length);
        m_PlayTime = Time.time;
        return true;
    }

    public bool SetVolume(float value)
    {
        m_Volume = Mathf.Clamp01(value);
        return true;
    }

    public void OnPause()
    {
        Pause();
    }

    private bool IsLoaded()
    {
        return m_State < MediaState.NOT_READY;
    }

    // The length in seconds from the line "duration=SECONDS"; 0 when the file is missing or says no length.
    private static float ReadDuration(string path)
    {
        if (!File.Exists(path))
        {
            return 0;
        }
        foreach (string line in File.ReadAllLines(path))
        {
            string[] parts = line.Split('=');
            float seconds;
            if (parts.Length == 2 && parts[0].Trim() == "duration"
                && float.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                return seconds;
            }
        }
        return 0;
    }
}
