/*
 * Holds the shared NetCDF format checks. Each expected dimension must appear in the file by name.
 * Each expected variable must exist, be of an integer or real type, and list every expected
 * dimension by name. Every problem becomes its own NG result, and an empty list means the header
 * matched.
 */
using System.Collections.Generic;
using System.Linq;
using SinsuiCore.BuisinessLogic.Result;
using NetCdfLib.Entity;
using SinsuiCore.Utility;

namespace SinsuiCore.BuisinessLogic.Files
{
    internal class NcFile : FileBase
    {
        /// <summary>
        /// 拡張子
        /// </summary>
        public new const string Extension = @".NC";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="filePath">NCファイルの絶対パス</param>
        public NcFile(string filePath) : base(filePath) { }

        /// <summary>
        /// Dimensionをチェックする
        /// </summary>
        /// <param name="cdl"></param>
        /// <param name="corrects"></param>
        /// <returns></returns>
        protected virtual List<FormatCheckResult> CheckDimension(Cdl cdl, CdlDimensions[] corrects)
        {
            var results = new List<FormatCheckResult>();

            foreach (var correct in corrects) {
                // Only names are compared; a dimension's size is not checked.
                if (!cdl.Dimensions.Any(d => correct.Name.Equals(d.Name))) {
                    results.Add(new FormatCheckResult(ResultCode.NG, string.Format("Dimension [{0}] が存在しません。", correct.Name)));
                }
            }

            return results;
        }

        /// <summary>
        /// Variableをチェックする
        /// </summary>
        /// <param name="cdl"></param>
        /// <param name="corrects"></param>
        /// <returns></returns>
        protected virtual List<FormatCheckResult> CheckVariable(Cdl cdl, CdlVariable[] corrects)
        {
            var results = new List<FormatCheckResult>();

            foreach (var correct in corrects) {
                // Variable[?]があるか
                var variable = cdl.Variables.SingleOrDefault(v => correct.Name.Equals(v.Name));
                // SingleOrDefault throws instead of returning null when the file holds two
                // variables with the same name.
                if (variable == null) {
                    results.Add(new FormatCheckResult(ResultCode.NG, string.Format("Variable [{0}] が存在しません。", correct.Name)));
                    // A missing variable gives one NG result and skips the type and dimension
                    // checks for that variable.
                    continue;
                }

                // Variableの型が数値型かどうか
                if (!NetCdfUtil.IsIntegerType(variable.Type) &&
                    !NetCdfUtil.IsRealNumberType(variable.Type)) {
                    results.Add(new FormatCheckResult(ResultCode.NG, string.Format("Variable [{0}] は 数値型 としてください。", correct.Name)));
                    // A non-numeric variable likewise skips its dimension check, so it reports one
                    // error at most.
                    continue;
                }

                // Variable[?]にDimension[?]があるか
                foreach (var correctDim in correct.Dimensions) {
                    // Adds one NG for each expected dimension the variable lacks; a variable
                    // expected over time, x and y but defined over x and y gives one result, for
                    // time.
                    if (!variable.Dimensions.Any(d => d.Name == correctDim.Name)) {
                        results.Add(new FormatCheckResult(ResultCode.NG, string.Format("Variable [{0}] に Dimension [{1}] がありません。", correct.Name, correctDim.Name)));
                    }
                }
            }

            return results;
        }
    }
}
