/*
 * Adds a list of shape file paths to the base converter. It also names shape output folders: "RUN"
 * gives "RUN_SHAPE".
 */
using System.Collections.Generic;
using System.Threading;

namespace SinsuiCore.Converter
{
    public class ShapeConverter : Converter
    {
        public List<string> ShapeFiles { get; set; } = new List<string>();

        public ShapeConverter(CancellationTokenSource cancel) : base(cancel)
        {
        }

        protected string GetShapeFolderName(string name)
        {
            return name + "_SHAPE";
        }
    }
}
