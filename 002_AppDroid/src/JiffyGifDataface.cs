/*
 * Holds a single string key constant for a video path value.
 */
namespace App.Droid
{
    public static class JiffyGifDataface
    {
        public const string JiffyGifVideoPath = "JiffyGif_VideoPath";
    }
}
