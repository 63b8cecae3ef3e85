/*
 * Builds NetCDF settings from an XML node, reading only the "function" path; a null node keeps the
 * default relative path under the config folder.
 */
using System.Xml.Linq;

namespace SinsuiCore.Config
{
    class NetCdfConfig : XmlConfig
    {
        public static NetCdfConfig Load(XNode xnode)
        {
            var config = new NetCdfConfig();

            if (xnode != null)
            {
                config.FunctionPath = GetSettingString(xnode, "function", config.FunctionPath);
            }
            return config;
        }

        public string FunctionPath { get; private set; } = $".\\config\\netcdf_functions.csv";
    }
}
