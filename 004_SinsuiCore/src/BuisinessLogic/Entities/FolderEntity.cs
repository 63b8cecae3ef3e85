/*
 * Holds a folder's name and description; MetadataEntity keeps a list of these in Folders.
 */
namespace SinsuiCore.BuisinessLogic.Entities
{
    public class FolderEntity
    {
        #region プロパティ

        /// <summary>
        /// フォルダ名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// フォルダ説明
        /// </summary>
        public string Description { get; set; }

        #endregion
    }
}
