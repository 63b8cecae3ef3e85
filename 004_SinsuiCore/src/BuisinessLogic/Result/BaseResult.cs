/*
 * Result defaults to NG, so success must be set explicitly.
 */
namespace SinsuiCore.BuisinessLogic.Result
{
    /// <summary>
    /// 処理結果基底クラス
    /// </summary>
    public class BaseResult
    {
        public ResultCode Result { get; set; } = ResultCode.NG;
    }
}
