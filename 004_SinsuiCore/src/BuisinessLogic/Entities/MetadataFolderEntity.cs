/*
 * Holds a metadata folder's name and description as plain strings.
 */
namespace SinsuiCore.BuisinessLogic.Entities
{
    public class MetadataFolderEntity
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
