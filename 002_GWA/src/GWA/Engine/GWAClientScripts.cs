/*
 * Holds client-side script snippets shared by generated form controls.
 */
namespace GWA.Engine {
	public class GWAClientScripts
	{
		public static readonly string GenericOnChangeScript = "RegisterToSend(this);";
	}
}
