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
        private bool m_Inited;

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
            m_Inited = false;
            return true;
        }

        public bool Start()
        {
            return m_Inited;
        }

        public bool Stop()
        {
            return true;
        }

        public bool SetFocusMode(FocusMode mode)
        {
            // Every mode is accepted and ignored; Vuforia returns false for a focus mode the
            // device does not support.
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
