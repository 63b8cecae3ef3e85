/*
 * Writes contour groups to a text file: one line for each group value, followed by an indented
 * "value,lon,lat" line for each of the group's items.
 */
using System.Collections.Generic;
using System.IO;
using SinsuiCore.BuisinessLogic.Entities.Contour;

namespace SinsuiCore.BuisinessLogic.Files
{
    class CsvContourFile : CsvFile
    {
        private const string GroupIndent = " ";
        private const string ItemIndent = "  ";

        private const string GroupFromat = GroupIndent + "{0:0.000}";
        private const string ItemFormat = ItemIndent + "{0:0.00000000},{1:0.00000000},{2:0.00000000}";

        private const int GroupColCount = 1;
        private const int ItemColCount = 3;

        public CsvContourFile(string filePath) : base(filePath)
        {
        }

        /// <summary>
        /// tssファイルを出力
        /// </summary>
        public static bool Save(string filePath, List<ContourGroupEntity> contourGroups, int decimalLength)
        {
            string path = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            // Passing false overwrites any existing file, using the encoding Enc.
            using (StreamWriter sw = new StreamWriter(filePath, false, Enc))
            {
                foreach (var group in contourGroups)
                {
                    // Group lines are written without an indent, as the bare value formatted by
                    // Value2String.
                    sw.WriteLine(Value2String(group.GroupValue, decimalLength));

                    foreach (var item in group.Items)
                    {
                        var iValue = Value2String(item.Value, decimalLength);
                        // The first placeholder receives an already formatted string, so
                        // decimalLength sets its precision; the longitude and latitude are written
                        // with 8 decimals.
                        sw.WriteLine(string.Format(ItemFormat, iValue, item.Coordinate.Lon, item.Coordinate.Lat));
                    }
                }
            }

            // The method returns true whenever it finishes, while I/O failures surface as
            // exceptions.
            return true;
        }

        private static string Value2String(double value, int decimalLength)
        {
            // For example, 2.5 with length 0 gives "3", and 1.5 with length 3 gives "1.500"
            // through "f3".
            if (decimalLength == 0)
            {
                return value.ToString("0");
            }
            else
            {
                return value.ToString("f" + decimalLength.ToString());
            }
        }
    }
}
