/*
 * Pairs a name with a list of value strings; GroupName holds the CDL section keyword "data".
 */
using System.Collections.Generic;

namespace NetCdfLib.Entity
{
    public class CdlData
    {
        public const string GroupName = "data";

        public string Name { get; set; }
        public List<string> Values { get; set; }
    }
}
