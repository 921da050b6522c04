/*
 * Builds a Polish culture that ignores user overrides and applies it to the current thread's
 * formatting.
 */
using System.Globalization;
using System.Threading;

namespace GWA.Engine
{
	public static class GWACultureManager
	{
		public static CultureInfo CreateGWACulture()
		{
			return new CultureInfo("pl-PL", false);
		}

		public static void InitCulture()
		{
			Thread.CurrentThread.CurrentCulture = CreateGWACulture();
		}
	}
}
