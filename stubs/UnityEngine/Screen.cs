// Stand-in for the Unity engine (UnityEngine): not the real engine; just what the game code calls.

namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    // No display here: the screen is the size the game is laid out for until SetResolution
    // changes it, and that is the only mode on offer.
    public static class Screen
    {
        static int s_width = 1920;
        static int s_height = 1080;
        static bool s_fullScreen = true;

        public static int width
        {
            get { return s_width; }
        }

        public static int height
        {
            get { return s_height; }
        }

        public static bool fullScreen
        {
            get { return s_fullScreen; }
            set { s_fullScreen = value; }
        }

        public static Resolution[] resolutions
        {
            get { return new Resolution[] { new Resolution { width = s_width, height = s_height, refreshRate = 60 } }; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_width = width;
            s_height = height;
            s_fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }
}
