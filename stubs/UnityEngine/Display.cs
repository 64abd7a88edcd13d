// Stand-in for Unity's Screen, Resolution, ScreenOrientation and SystemInfo: a windowed desktop screen
// that keeps what is set on it, and this machine's identity.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        static Resolution R(int w, int h) => new Resolution { width = w, height = h, refreshRate = 60 };

        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; }
        /// <summary>
        /// Always 1920 x 1080 at 60 Hz here; Unity reports the display's actual mode.
        /// </summary>
        public static Resolution currentResolution => R(1920, 1080);
        public static Resolution[] resolutions => new[] { R(1024, 768), R(1280, 720), R(1366, 768), R(1600, 900), R(1920, 1080) };
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Landscape;
        public static bool autorotateToPortrait { get; set; }
        public static bool autorotateToPortraitUpsideDown { get; set; }
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = -2;

        /// <summary>
        /// Only stores the values and they read back at once; Unity applies a resolution switch
        /// when the current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full)
        {
            width = w; height = h; fullScreen = full;
        }
    }

    public static class SystemInfo
    {
        static string id;
        /// <summary>Stable per machine and user: a hash of both names.</summary>
        public static string deviceUniqueIdentifier => id ??= Convert.ToHexString(
            SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName))).ToLowerInvariant();
        public static string deviceModel => "PC (" + RuntimeInformation.OSArchitecture + ")";
        public static string operatingSystem => RuntimeInformation.OSDescription;
    }
}
