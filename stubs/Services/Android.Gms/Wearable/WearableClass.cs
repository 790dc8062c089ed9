// Stand-in for Google Play services' Android.Gms.Wearable: the data layer shared with a
// paired watch. No watch is paired with this machine: asked for its nodes it answers none,
// asked for its data items it answers none, and what is put goes nowhere.
using System;
using System.Collections;
using System.Collections.Generic;
using Android.Gms.Common.Apis;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Wearable
{
    public static class WearableClass
    {
        public static readonly Api Api = new Api("Wearable.API");

        public static readonly IDataApi DataApi = new NoWatch();

        public static readonly INodeApi NodeApi = new NoWatch();

        sealed class NoWatch : Java.Lang.Object, IDataApi, INodeApi
        {
            public IPendingResult PutDataItem(IGoogleApiClient client, PutDataRequest request)
            {
                if (request == null)
                    throw new ArgumentNullException("request");
                // The pending result holds null, so a callback set on it is never called. The real
                // API delivers a DataItemResult.
                return new PendingResult(null);
            }

            public IPendingResult GetDataItems(IGoogleApiClient client)
            {
                return new PendingResult(new DataItemBuffer());
            }

            public IPendingResult GetConnectedNodes(IGoogleApiClient client)
            {
                return new PendingResult(new ConnectedNodes());
            }
        }

        sealed class ConnectedNodes : Java.Lang.Object, INodeApiGetConnectedNodesResult
        {
            public IList<INode> Nodes
            {
                get { return new List<INode>(); }
            }
        }

        // Hands its result to the callback on the main thread, as the services do.
        sealed class PendingResult : Java.Lang.Object, IPendingResult
        {
            readonly Java.Lang.Object _Result;

            public PendingResult(Java.Lang.Object result)
            {
                _Result = result;
            }

            public void SetResultCallback(IResultCallback callback)
            {
                if (_Result == null || callback == null)
                    return;
                new Handler(Looper.MainLooper).Post(() => callback.OnResult(_Result));
            }
        }
    }

    public interface IDataApi : IJavaObject
    {
        IPendingResult PutDataItem(IGoogleApiClient client, PutDataRequest request);

        IPendingResult GetDataItems(IGoogleApiClient client);
    }

    public interface INodeApi : IJavaObject
    {
        IPendingResult GetConnectedNodes(IGoogleApiClient client);
    }

    public interface INode : IJavaObject
    {
    }

    public interface INodeApiGetConnectedNodesResult : IJavaObject
    {
        IList<INode> Nodes { get; }
    }

    public interface IDataItem : IJavaObject
    {
        Android.Net.Uri Uri { get; }

        byte[] GetData();
    }

    public class PutDataRequest : Java.Lang.Object
    {
        readonly string _Path;
        byte[] _Data;

        PutDataRequest(string path)
        {
            _Path = path;
        }

        public static PutDataRequest Create(string path)
        {
            if (string.IsNullOrEmpty(path) || !path.StartsWith("/"))
                throw new ArgumentException("An item path must start with '/'", "path");
            return new PutDataRequest(path);
        }

        public PutDataRequest SetData(byte[] data)
        {
            _Data = data;
            return this;
        }
    }

    // The data items a query found; on this machine always none.
    public class DataItemBuffer : Java.Lang.Object, IEnumerable
    {
        readonly List<IDataItem> _Items = new List<IDataItem>();

        public IEnumerator GetEnumerator()
        {
            return _Items.GetEnumerator();
        }

        public void Close()
        {
            _Items.Clear();
        }
    }
}
