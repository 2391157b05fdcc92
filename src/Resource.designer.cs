#pragma warning disable 1591

namespace ValviRel.Mobile
{
	// Aliases to base types
	public partial class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant
	{
	}
}
#pragma warning restore 1591
