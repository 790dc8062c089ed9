// The Core library's resource ids (what its build generates for its own resources). They start at
// 0; the app's Resource.UpdateIdValues writes the app's ids into them.
namespace Core
{
    public partial class Resource
    {
        public partial class Raw
        {
            public static int cling1;
            public static int cling2;
        }

        public partial class String
        {
            public static int library_name;
        }
    }
}
