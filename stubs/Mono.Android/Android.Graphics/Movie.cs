// Stand-in for Android.Graphics.Movie: an animated picture (a GIF). It keeps its size (from the
// file's header) and the time it is set to; it draws nothing visible.
using System.IO;
using System.Threading.Tasks;

namespace Android.Graphics
{
    public class Movie : Java.Lang.Object
    {
        readonly int _Width;
        readonly int _Height;
        int _Time;

        Movie(int width, int height)
        {
            _Width = width;
            _Height = height;
        }

        public static Movie DecodeFile(string pathName)
        {
            string mimeType;
            int width, height;
            if (pathName == null || !File.Exists(pathName) || !ImageHeaders.Read(File.ReadAllBytes(pathName), out mimeType, out width, out height))
                return null;
            return new Movie(width, height);
        }

        public static Task<Movie> DecodeFileAsync(string pathName) => Task.Run(() => DecodeFile(pathName));

        public int Width() => _Width;

        public int Height() => _Height;

        // Frame timings are not read here: a movie lasts no time.
        public int Duration() => 0;

        public bool SetTime(int relativeMilliseconds)
        {
            _Time = relativeMilliseconds;
            return true;
        }

        public void Draw(Canvas canvas, float x, float y)
        {
        }
    }
}
