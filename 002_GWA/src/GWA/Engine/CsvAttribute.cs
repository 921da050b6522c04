/*
 * Defines an attribute that attaches a free-text Description to the code elements it marks.
 */
using System;

namespace GWA.Engine
{
    public class CsvAttribute : Attribute
    {
        public string Description { get; set; }
    }
}
