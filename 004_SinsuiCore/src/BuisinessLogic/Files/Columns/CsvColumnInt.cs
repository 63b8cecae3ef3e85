/*
 * Checks an integer column in one of two exclusive modes. When Mask is set, the value must be an
 * unsigned number whose set bits all lie within Mask, and the error lists each allowed bit value.
 * Otherwise the value goes through the length, digit-pattern and numeric range checks in that
 * order, stopping at the first failure. Either way the result list is empty on success and holds
 * at most one NG.
 */
using SinsuiCore.BuisinessLogic.Result;
using System.Collections.Generic;
using System.Linq;

namespace SinsuiCore.BuisinessLogic.Files.Columns
{
    /// <summary>
    /// 整数列
    /// </summary>
    class CsvColumnInt : CsvColumn
    {
        #region プロパティ
        /// <summary>
        /// 最小文字数(無い場合はnull)
        /// </summary>
        public int? MinLength { get; set; }
        /// <summary>
        /// 最大文字数(無い場合はnull)
        /// </summary>
        public int? MaxLength { get; set; }
        /// <summary>
        /// 最少値(無い場合はnull)
        /// </summary>
        public int? MinValue { get; set; }
        /// <summary>
        /// 最大値(無い場合はnull)
        /// </summary>
        public int? MaxValue { get; set; }

        /// <summary>
        /// 桁
        /// </summary>
        public uint? Mask { get; set; }
        #endregion

        #region 初期化処理

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="no">列番号</param>
        /// <param name="minLen">最小文字数</param>
        /// <param name="maxLen">最大文字数</param>
        /// <param name="minValue">最小値</param>
        /// <param name="maxVal">最大値</param>
        public CsvColumnInt(int no, int? minLen = null, int? maxLen = null, int? minValue = null, int? maxVal = null) : base(no)
        {
            // The constructor never sets Mask, so a new instance starts in the length-and-range
            // mode until Mask is assigned.
            MinLength = minLen;
            MaxLength = maxLen;
            MinValue = minValue;
            MaxValue = maxVal;
        }

        #endregion

        #region パブリック処理

        /// <summary>
        /// 該当情報のフォーマットチェックを行う
        /// </summary>
        /// <returns>該当情報のフォーマットチェック結果コード</returns>
        public override List<FormatCheckResult> CheckFormat(string col)
        {
            var results = new List<FormatCheckResult>();

            //フォーマットチェック
            if (Mask != null)
            {
                // In mask mode the length and range limits are not consulted at all.
                if (IsAllowValue(col) == false)
                {
                    //和が一致しない
                    var vals = GetAllowValues();
                    // 0 is put first because a value with no bits set is also accepted. Example:
                    // Mask 5 (binary 101) lists [0,1,4]; 0, 1, 4 and 5 pass while 2 fails.
                    vals.Insert(0, 0);
                    var msg = $"{string.Format("[{0}]のいずれか、または和を入力してください。",
                        string.Join(",", vals))}";

                    results.Add(CreateCheckedInfoNg(msg));
                }
            }
            else
            {
                //文字数チェック
                var ret1 = CheckFormatColLength(col, MinLength, MaxLength);
                // Length is checked first, so with MaxLength 5 the text "123456" is rejected
                // before any parsing.
                if (ret1.Result != ResultCode.OK)
                {
                    results.Add(ret1);
                    return results;
                }
                //半角数字チェック
                var ret2 = CheckFormatColFormat(col, "^-?[0-9]*$");
                // The pattern allows an optional leading minus followed by half-width digits only.
                // Its NG is rebuilt with a plain message in place of the pattern text, keeping the
                // code, line and column data.
                if (ret2.Result != ResultCode.OK)
                {
                    results.Add(
                        new FormatCheckResult(ret2.Result, $"数字を入力してください。", ret2.LineNo, ret2.LineValue, ret2.ColNo)
                        );
                    return results;
                }
                //整数値範囲チェック
                var ret3 = CheckFormatIntRange(col, MinValue, MaxValue);
                // The range check runs only after the digit check, so that long.Parse receives
                // numeric text.
                if (ret3.Result != ResultCode.OK)
                {
                    results.Add(ret3);
                    return results;
                }
            }

            return results;
        }
        #endregion

        #region 内部処理

        /// <summary>
        /// 許容値か判定
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        private bool IsAllowValue(string col)
        {
            if (string.IsNullOrEmpty(col))
            {
                return false;
            }

            // Negative or non-numeric text fails TryParse into uint and is rejected.
            if (uint.TryParse(col, out uint value) == false)
            {
                return false;
            }

            //値と、フラグの否定の積が0より大きければ、許可されていないビットONの桁が有
            if ((value & (~Mask ?? 0)) > 0)
            {
                // Reached when the value has a bit outside Mask. With Mask 5, the value 2 gives 2
                // & ~5 = 2.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 許容値を取得
        /// </summary>
        /// <returns></returns>
        private List<uint> GetAllowValues()
        {
            var ret = new List<uint>();

            uint t = 1;
            // Each of the 32 bits is tested from the least significant upward, so the list comes
            // out in ascending order; Mask 5 yields 1, then 4.
            for (int i = 0; i < 32; i++)
            {
                uint value = t << i;
                if ((Mask & value) > 0)
                {
                    ret.Add(value);
                }
            }
            return ret;
        }
        #endregion
    }
}
