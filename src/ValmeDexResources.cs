/*
 * Holds the plug-in's images as 16 by 16 bitmaps, each made once by its class's static initializer
 * and shared by every caller.
 */
using System.Drawing;

namespace QualaTra.ValmeDex
{
    /// <summary>The plug-in's images: blank placeholders.</summary>
    internal static class ValmeDexResources
    {
        internal static readonly Image Downloader = new Bitmap(16, 16);
        internal static readonly Image DownloadSynchro = new Bitmap(16, 16);
    }

    internal static class Resources
    {
        internal static readonly Image Download = new Bitmap(16, 16);
    }
}
