using Core.Messaging;

namespace Core
{
    public partial class AppSupport
    {
        /// <summary>
        /// The client this app's blobs and messages go through.
        /// </summary>
        public GarteviaClient GarteviaClient
        {
            get { return _Client; }
        }
    }
}
