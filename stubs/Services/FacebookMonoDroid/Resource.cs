// Stand-in for the Facebook SDK binding's resource ids: the app's generated
// Resource.UpdateIdValues writes its own id into this field.
namespace FacebookMonoDroid
{
    public partial class Resource
    {
        public partial class String
        {
            public static int library_name;
        }
    }
}
