// Replacement for the studio's platform library (absent): the store the build is for and the product
// record looked up by bundle id. The studio's product table is not here, so a product has no
// analytics name and callers fall back to the app's display name.
namespace TelvelixPlatform
{
	public enum Platform
	{
		GooglePlay
	}

	public class ProductInfo
	{
		public string AnalyticsName;
	}

	public static class PlatformUtil
	{
		public static Platform ActivePlatform
		{
			get { return Platform.GooglePlay; }
		}

		public static ProductInfo GetActiveProductInfo(string bundleId)
		{
			return new ProductInfo();
		}
	}
}
