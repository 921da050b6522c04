/*
 * Declares EngineMethods53, which adds no members to the EngineMethods43 class it extends.
 */
using System.Xml.Schema;


using System.Web;



namespace GWA.Defs {
    public class EngineMethods53 : EngineMethods43 {
        /// <summary>
        /// Runs only EngineMethods43's parameterless constructor and does no setup of its own.
        /// </summary>
        public EngineMethods53() : base() { }
    }
}
