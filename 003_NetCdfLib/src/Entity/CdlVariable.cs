/*
 * Models one CDL variable, with its type keyword and CF-style attributes, and writes it as a
 * variables-section block: a declaration line followed by one name:attribute line for each value
 * that is set. The VariableType and CalendarType labels supply the keywords printed in CDL. The
 * parser methods turn a raw stored value into a scaled number using Factor.
 */
using NetCdfLib.Attribute;
using System.Globalization;
using System.IO;
using System.Linq;

namespace NetCdfLib.Entity
{
    /// <summary>
    /// Each member's label is the CDL and NcML type keyword; GetVariableType matches NcML type text
    /// against these labels.
    /// </summary>
    public enum VariableType
    {
        [LabeledEnum("byte")]
        TByte,
        [LabeledEnum("ubyte")]
        TUByte,
        [LabeledEnum("char")]
        TChar,
        [LabeledEnum("short")]
        TShort,
        [LabeledEnum("ushort")]
        TUShort,
        [LabeledEnum("int")]
        TInt,
        [LabeledEnum("uint")]
        TUInt,
        [LabeledEnum("int64")]
        TInt64,
        [LabeledEnum("uint64")]
        TUInt64,
        [LabeledEnum("double")]
        TDouble,
        [LabeledEnum("float")]
        TFloat,
        [LabeledEnum("string")]
        TString,
    }

    public enum CalendarType
    {
        [LabeledEnum("none")]
        None,
    }

    public class CdlVariable
    {
        public const string GroupName = "variables";

        public VariableType Type { get; set; }
        public string Name { get; set; }
        public string StandardName { get; set; }
        public string LongName { get; set; }
        public string Units { get; set; }
        public string Bounds { get; set; }
        public double? Offset { get; set; }
        private double? fac;
        /// <summary>
        /// Setting Factor also stores its reciprocal in ReverseFactor, e.g. 0.01 gives 100.
        /// </summary>
        public double? Factor { get { return fac; } set { fac = value; this.ReverseFactor = 1 / value.Value; } }
        public double? ValidMin { get; set; }
        public double? ValidMax { get; set; }
        public string CellMethods { get; set; }
        public CalendarType? Calendar { get; set; }
        public CdlDimensions[] Dimensions { get; set; }
        public double ReverseFactor { get; protected set; }

        public CdlVariable(VariableType type, string name)
        {
            Type = type;
            Name = name;
        }

        /// <summary>
        /// Defaults the type to TByte when only a name and dimensions are given.
        /// </summary>
        public CdlVariable(string name, CdlDimensions[] dimensions) : this(VariableType.TByte, name)
        {
            Dimensions = dimensions;
        }

        public CdlVariable(VariableType type, string name, string standardName, string longName) : this(type, name)
        {
            StandardName = standardName;
            LongName = longName;
        }

        /// <summary>
        /// Truncates the scaled value toward zero, e.g. "25" with Factor 0.1 gives 2.5 and then 2.
        /// </summary>
        public int IntParser(string value)
        {
            return (int)DoubleParser(value);
        }

        /// <summary>
        /// Applies only scale_factor; Offset is not added. double.Parse throws on malformed input
        /// and uses the invariant culture.
        /// </summary>
        public double DoubleParser(string value)
        {
            double v = double.Parse(value, CultureInfo.InvariantCulture);
            if (Factor.HasValue) { v = v * Factor.Value; }
            return v;
        }

        /// <summary>
        /// Writes the declaration, then the attributes in a fixed order, leaving out null or empty
        /// strings and null numbers. E.g. a TFloat named t over time and lat with Units "K" yields
        /// "    float t(time, lat);" and then "      t:units = "K";".
        /// </summary>
        public void Write(StreamWriter writer)
        {
            WriteHeader(writer);
            WriteString(writer, "standard_name", StandardName);
            WriteString(writer, "long_name", LongName);
            WriteString(writer, "units", Units);
            WriteString(writer, "bounds", Bounds);
            WriteDouble(writer, "add_offset", Offset);
            WriteDouble(writer, "scale_factor", Factor);
            WriteDouble(writer, "valid_min", ValidMin);
            WriteDouble(writer, "valid_max", ValidMax);
            WriteString(writer, "cell_methods", CellMethods);
            // The Calendar label becomes the calendar attribute, so None writes calendar = "none".
            WriteString(writer, "calendar", Calendar.HasValue ? LabeledEnumAttribute.GetLabel(Calendar) : null);
        }

        protected void WriteHeader(StreamWriter writer)
        {
            // A null Dimensions is treated as having no dimensions.
            string[] dims = (this.Dimensions ?? new CdlDimensions[0]).Select(d => d.Name).ToArray();
            string header = string.Format("    {0} {1}({2});", LabeledEnumAttribute.GetLabel(Type), Name, string.Join(", ", dims));
            writer.WriteLine(header);
        }

        /// <summary>
        /// String values are written inside double quotes.
        /// </summary>
        protected void WriteString(StreamWriter writer, string attributeName, string value)
        {
            if (string.IsNullOrEmpty(value)) { return; }
            WriteAttribute(writer, attributeName, string.Format("\"{0}\"", value));
        }

        protected void WriteDouble(StreamWriter writer, string attributeName, double? value)
        {
            if (!value.HasValue) { return; }
            // Numbers use invariant-culture formatting.
            WriteAttribute(writer, attributeName, value.Value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Attribute lines are indented six spaces and prefixed with the variable name and a colon.
        /// </summary>
        protected void WriteAttribute(StreamWriter writer, string attributeName, string value)
        {
            string unitString = string.Format("      {0}:{1} = {2};", Name, attributeName, value);
            writer.WriteLine(unitString);
        }
    }
}
