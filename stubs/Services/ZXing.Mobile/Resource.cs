// Stand-in for ZXing.Net.Mobile's resource ids: the app's generated Resource.UpdateIdValues
// writes its own ids for the scanner's layouts and views into these fields.
namespace ZXing.Mobile
{
    public partial class Resource
    {
        public partial class Id
        {
            public static int contentFrame;
        }

        public partial class Layout
        {
            public static int zxingscanneractivitylayout;
            public static int zxingscannerfragmentlayout;
        }

        public partial class String
        {
            public static int force_build;
        }
    }
}
