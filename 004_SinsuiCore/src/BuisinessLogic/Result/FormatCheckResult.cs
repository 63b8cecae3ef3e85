/*
 * Describes one format check finding, with -1 marking an unset line or column number and an empty
 * string marking unset text.
 */
namespace SinsuiCore.BuisinessLogic.Result
{
    public class FormatCheckResult : BaseResult
    {
        public string Message { get; set; } = string.Empty;
        public string FilePath { get; set; } = string.Empty;
        public int LineNo { get; set; } = -1;
        public string LineValue { get; set; } = string.Empty;
        public int ColNo { get; set; } = -1;

        public FormatCheckResult()
        { }

        public FormatCheckResult(ResultCode result)
        {
            Result = result;
        }

        public FormatCheckResult(ResultCode result, string msg) : this(result)
        {
            Message = msg;
        }
        /// <summary>
        /// Chains through the five-argument form, so LineNo, LineValue and ColNo get -1, empty and
        /// -1 before FilePath is set.
        /// </summary>
        public FormatCheckResult(ResultCode result, string msg, string filePath) : this(result, msg, -1, string.Empty, -1)
        {
            FilePath = filePath;
        }
        public FormatCheckResult(ResultCode result, string msg, int colNo) : this(result, msg)
        {
            ColNo = colNo;
        }
        /// <summary>
        /// Chains through the column form, which in turn chains to the message and result forms, so
        /// every field is set exactly once.
        /// </summary>
        public FormatCheckResult(ResultCode result, string msg, int lineNo, string lineValue, int colNo) : this(result, msg, colNo)
        {
            LineNo = lineNo;
            LineValue = lineValue;
        }
    }
}
