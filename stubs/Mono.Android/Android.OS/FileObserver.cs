// Stand-in for Android.OS.FileObserver: told of changes in a folder, watched here with a .NET
// FileSystemWatcher while StartWatching is in force.
using System;
using System.IO;
using Android.Runtime;

namespace Android.OS
{
    public abstract class FileObserver : Java.Lang.Object
    {
        readonly string _Path;
        readonly FileObserverEvents _Mask;
        FileSystemWatcher _Watcher;

        protected FileObserver(string path) : this(path, FileObserverEvents.AllEvents) { }

        protected FileObserver(string path, FileObserverEvents mask)
        {
            _Path = path;
            _Mask = mask;
        }

        protected FileObserver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract void OnEvent(FileObserverEvents e, string path);

        public void StartWatching()
        {
            if (_Watcher != null || _Path == null || !Directory.Exists(_Path))
                return;
            // Only Create, Delete, Modify, MovedFrom and MovedTo are ever raised; Android's
            // observer also reports Access, Attrib, Open, the close events and the Self events.
            _Watcher = new FileSystemWatcher(_Path);
            _Watcher.Created += (s, a) => Raise(FileObserverEvents.Create, a.Name);
            _Watcher.Deleted += (s, a) => Raise(FileObserverEvents.Delete, a.Name);
            _Watcher.Changed += (s, a) => Raise(FileObserverEvents.Modify, a.Name);
            _Watcher.Renamed += (s, a) =>
            {
                Raise(FileObserverEvents.MovedFrom, a.OldName);
                Raise(FileObserverEvents.MovedTo, a.Name);
            };
            _Watcher.EnableRaisingEvents = true;
        }

        void Raise(FileObserverEvents e, string name)
        {
            if ((_Mask & e) != 0)
                OnEvent(e, name);
        }

        public void StopWatching()
        {
            _Watcher?.Dispose();
            _Watcher = null;
        }
    }

    [Flags]
    public enum FileObserverEvents
    {
        Access = 1,
        Modify = 2,
        Attrib = 4,
        CloseWrite = 8,
        CloseNowrite = 16,
        Open = 32,
        MovedFrom = 64,
        MovedTo = 128,
        Create = 256,
        Delete = 512,
        DeleteSelf = 1024,
        MoveSelf = 2048,
        AllEvents = 4095,
    }
}
