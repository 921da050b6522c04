namespace GWA.Utils
{
    public static class XmlNames
    {
        /// <summary>
        /// Atrybut przechowujący wartość pola wniosku.
        /// </summary>
        public const string ValAttr = "val";
    }
}
