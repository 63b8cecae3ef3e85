/*
 * Represents a named dimension with an integer length and writes it as a CDL dimensions line, e.g.
 * name time with value 10 gives "    time = 10;"; the name-only constructor leaves the length at
 * 0.
 */
using System.IO;

namespace NetCdfLib.Entity
{
    public class CdlDimensions
    {
        public const string GroupName = "dimensions";

        public string Name { get; set; }
        public int Value { get; set; }

        public CdlDimensions(string name)
        {
            Name = name;
        }

        public CdlDimensions(string name, int value) : this(name)
        {
            Value = value;
        }

        public void Write(StreamWriter writer)
        {
            string str = string.Format("    {0} = {1};", Name, Value);
            writer.WriteLine(str);
        }
    }
}
