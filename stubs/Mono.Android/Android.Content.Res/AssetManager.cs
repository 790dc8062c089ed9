// Stand-in for Android.Content.Res.AssetManager: the app's packaged asset files, read here from
// the "Assets" folder beside the program.
using System;
using System.IO;
using System.Linq;
using Android.Runtime;

namespace Android.Content.Res
{
    public sealed class AssetManager : Java.Lang.Object
    {
        public static string Root { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");

        internal AssetManager() { }

        public Stream Open(string fileName) => new FileStream(Path.Combine(Root, fileName), FileMode.Open, FileAccess.Read);

        /// <summary>
        /// The access mode is ignored in this stub; Android takes it as a hint for how the asset is
        /// read.
        /// </summary>
        public Stream Open(string fileName, Access accessMode) => Open(fileName);

        public string[] List(string path)
        {
            var dir = Path.Combine(Root, path ?? "");
            return Directory.Exists(dir) ? Directory.EnumerateFileSystemEntries(dir).Select(Path.GetFileName).ToArray() : new string[0];
        }
    }

    public enum Access
    {
        Unknown = 0,
        Random = 1,
        Streaming = 2,
        Buffer = 3,
    }
}
