/*
 * Holds a chosen target folder, empty by default, and a ViewMode.
 */
namespace SinsuiCore.Common
{
    public class SelectedInfo
    {
        public string TargetFolder { get; set; } = string.Empty;

        public ViewMode TargetMode { get; set; }
    }
}
