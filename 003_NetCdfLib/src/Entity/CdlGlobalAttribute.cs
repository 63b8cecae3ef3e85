/*
 * Holds one global attribute as a name plus a string, int or double value, and writes it as a CDL
 * line such as "  :title = "x";".
 */
using System.Globalization;
using System.IO;

namespace NetCdfLib.Entity
{
    public class CdlGlobalAttribute
    {
        public string Name { get; set; }
        public string ValueStr { get; set; }
        public int? ValueInt { get; set; }
        public double? ValueDouble { get; set; }

        public CdlGlobalAttribute(string name)
        {
            Name = name;
        }

        public CdlGlobalAttribute(string name, string value) : this(name)
        {
            ValueStr = value;
        }

        public CdlGlobalAttribute(string name, int value) : this(name)
        {
            ValueInt = value;
        }

        public CdlGlobalAttribute(string name, double value) : this(name)
        {
            ValueDouble = value;
        }

        /// <summary>
        /// An int value wins over a double, and the string is used only when neither number is set,
        /// always inside quotes, so a null string prints as "".
        /// </summary>
        public void Write(StreamWriter writer)
        {
            string val = "\"" + ValueStr + "\"";
            if (ValueInt.HasValue)
            {
                val = ValueInt.ToString();
            }
            else if (ValueDouble.HasValue)
            {
                // Formatted with the invariant culture, so the decimal separator is the '.'
                // that CDL expects.
                val = ValueDouble.Value.ToString(CultureInfo.InvariantCulture);
            }
            string str = string.Format("  :{0} = {1};", Name, val);
            writer.WriteLine(str);
        }
    }
}
