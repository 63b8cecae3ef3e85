/*
 * Holds one metadata row as three strings: a classification, an item and a value.
 */
namespace SinsuiCore.BuisinessLogic.Entities
{
    public class MetadataInfoEntity
    {
        public string Classsification { get; set; }
        public string Item { get; set; }
        public string Value { get; set; }
    }
}
