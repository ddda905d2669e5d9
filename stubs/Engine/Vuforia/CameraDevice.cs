// Stand-in of the Vuforia SDK camera device and renderer: keeps the camera's state, always succeeds, draws nothing.
namespace Vuforia
{
    public class CameraDevice
    {
        public enum CameraDirection
        {
            CAMERA_DEFAULT,
            CAMERA_BACK,
            CAMERA_FRONT
        }

        public enum FocusMode
        {
            FOCUS_MODE_NORMAL,
            FOCUS_MODE_TRIGGERAUTO,
            FOCUS_MODE_CONTINUOUSAUTO
        }

        private static readonly CameraDevice s_Instance = new CameraDevice();
        private CameraDirection m_Direction = CameraDirection.CAMERA_DEFAULT;
        private FocusMode m_FocusMode = FocusMode.FOCUS_MODE_NORMAL;
        private bool m_Inited;
        private bool m_Started;

        public static CameraDevice Instance
        {
            get { return s_Instance; }
        }

        public bool Init(CameraDirection direction)
        {
            m_Direction = direction;
            m_Inited = true;
            return true;
        }

        public bool Deinit()
        {
            m_Started = false;
            m_Inited = false;
            return true;
        }

        public bool Start()
        {
            m_Started = m_Inited;
            return m_Started;
        }

        public bool Stop()
        {
            m_Started = false;
            return true;
        }

        public bool SetFocusMode(FocusMode mode)
        {
            m_FocusMode = mode;
            return true;
        }
    }

    public class VuforiaRenderer
    {
        public enum RendererAPI
        {
            GL_20,
            GL_30,
            METAL
        }

        private static readonly VuforiaRenderer s_Instance = new VuforiaRenderer();

        public static VuforiaRenderer Instance
        {
            get { return s_Instance; }
        }

        // Not GL, so the video players size their textures themselves.
        public RendererAPI GetRendererAPI()
        {
            return RendererAPI.METAL;
        }
    }
}
