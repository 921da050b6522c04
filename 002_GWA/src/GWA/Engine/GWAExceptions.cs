/*
 * Registers an app-domain handler that writes the message of each unhandled exception to the
 * console. InitExceptions also throws and catches one exception locally, printing its message
 * before "InitOK".
 */
using System;
namespace GWA.Engine
{
	/// <summary>
	/// Contains system for collecting unhadled exceptions. 
	/// </summary>
	public class GWAExceptions
	{
		public void InitExceptions()
		{
			AppDomain currentDomain = AppDomain.CurrentDomain;
			currentDomain.UnhandledException += MyHandler;
			try {
				throw new Exception("1");
			} catch (Exception e) {
				Console.WriteLine("Catch clause caught : " + e.Message);
			}
			Console.WriteLine("InitOK");

		}

		private static void MyHandler(object sender, UnhandledExceptionEventArgs args)
		{
			Exception e = (Exception)args.ExceptionObject;
			Console.WriteLine("MyHandler caught : " + e.Message);

		}
	}
}
