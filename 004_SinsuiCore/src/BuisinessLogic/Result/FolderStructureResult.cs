/*
 * Carries the outcome of a folder structure check. Result stays Corrupt until it is set to
 * Correct, and the object also holds the file list and an error message.
 */
using System.Collections.Generic;

namespace SinsuiCore.BuisinessLogic.Result
{
    public class FolderStructureResult
    {
        public enum ResultCode { Correct, Corrupt };
        public ResultCode Result { get; set; } = ResultCode.Corrupt;
        public List<string> Files { get; set; }
        public string ErrorMessage { get; set; }

        public FolderStructureResult()
        {

        }
    }
}
