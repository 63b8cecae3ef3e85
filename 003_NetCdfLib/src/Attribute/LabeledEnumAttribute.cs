/*
 * Attaches a text label to enum fields and reads it back by reflection, so an enum value can be
 * turned into the keyword written in CDL output.
 */
using System;

namespace NetCdfLib.Attribute
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class LabeledEnumAttribute : System.Attribute
    {
        private string Label;

        public LabeledEnumAttribute(string label)
        {
            this.Label = label;
        }

        /// <summary>
        /// Finds the field named by the value and returns the label of its first LabeledEnum
        /// attribute, e.g. VariableType.TFloat gives "float"; the value must be a named member that
        /// carries the attribute.
        /// </summary>
        public static string GetLabel(Enum value)
        {
            Type type = value.GetType();
            string name = Enum.GetName(type, value);
            var attrs = (LabeledEnumAttribute[])type.GetField(name).GetCustomAttributes(typeof(LabeledEnumAttribute), false);
            return attrs[0].Label;
        }
    }
}
