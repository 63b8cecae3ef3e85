/*
 * Holds the header read from a netCDF file: its dimensions, variables and global attributes, with
 * each list starting empty.
 */
using System.Collections.Generic;

namespace NetCdfLib.Entity
{
    public class Cdl
    {
        public List<CdlDimensions> Dimensions { get; set; } = new List<CdlDimensions>();
        public List<CdlVariable> Variables { get; set; } = new List<CdlVariable>();
        public List<CdlGlobalAttribute> GlobalAttributes { get; set; } = new List<CdlGlobalAttribute>();
    }
}
