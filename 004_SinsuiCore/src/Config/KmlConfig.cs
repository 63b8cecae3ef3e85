/*
 * Builds KML output settings from an XML node. With a null node the defaults stay: image size 5000
 * and save type Regular. Otherwise "imagesize" and "savetype" are read, with those defaults handed
 * to the readers as fallbacks.
 */
using System.Xml.Linq;
using KmlLib;

namespace SinsuiCore.Config
{
    class KmlConfig : XmlConfig
    {
        public static KmlConfig Load(XNode xnode)
        {
            var config = new KmlConfig();

            if (xnode != null)
            {
                config.ImageSize = GetSettingInt(xnode, "imagesize", config.ImageSize);
                config.SaveType = GetSettingEnum<KmlType>(xnode, "savetype", KmlType.Regular);
            }
            return config;
        }

        public int ImageSize { get; private set; } = 5000;

        public KmlType SaveType { get; private set; } = KmlType.Regular;
    }
}
