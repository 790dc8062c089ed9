// Replaces the resource ids of the ModernHttpClient library (not served by any registry):
// the app's generated Resource.UpdateIdValues writes its own ids into these fields. The
// library's message handler is not called by the project, so it is not here.
namespace ModernHttpClient
{
    public partial class Resource
    {
        public partial class String
        {
            public static int library_name;
        }
    }
}
