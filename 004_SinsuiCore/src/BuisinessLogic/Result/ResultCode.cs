namespace SinsuiCore.BuisinessLogic.Result
{
    #region 列挙型 ResultCode

    /// <summary>
    /// 入力チェック結果
    /// </summary>
    public enum ResultCode
    {
        /// <summary> OK </summary>
        OK = 0,

        /// <summary> NG </summary>
        NG = 1,
    }

    #endregion
}
