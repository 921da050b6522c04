using System.Globalization;
using System.Threading;

namespace GWA.Engine
{
	public static class GWACultureManager
	{
		public static CultureInfo CreateGWACulture()
		{
			var ret = new CultureInfo("pl-PL", false);
			return ret;
		}

		public static void InitCulture()
		{
			Thread.CurrentThread.CurrentCulture = CreateGWACulture();
		}
	}
}
