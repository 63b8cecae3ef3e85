/*
 * Carries the data manager, folder select type and chosen folder path as one argument object.
 */
using System;
using SinsuiCore.BuisinessLogic;

namespace SinsuiCore.Event
{
    public class FolderSelectArgs
    {
        public DataManager Manager { get; set; }
        public FolderSelectType Type { get; set; }
        public string SelectedFolder { get; set; }
    }
}
