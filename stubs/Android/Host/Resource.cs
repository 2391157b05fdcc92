// Stand-in for the Android host (not on this machine): only the members this app calls.
// The app's Android resources: the ids its code names.
namespace _Microsoft.Android.Resource.Designer;

public class ResourceConstant
{
    public class Id
    {
        public const int MarkerTextView = 0x7f080001;
    }

    public class Layout
    {
        public const int SummaryBarChartMarkerView = 0x7f0b0001;
    }

    public class Mipmap
    {
        public const int appicon = 0x7f0d0001;
    }
}

public class Resource : ResourceConstant
{
}
