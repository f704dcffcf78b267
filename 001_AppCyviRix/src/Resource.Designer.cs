using Android.Runtime;

namespace App_CyviRix
{
	public class Resource : global::_Microsoft.Android.Resource.Designer.ResourceConstant
	{
		public Resource()
		{
		}
	}
}
