/*
 * Loads a comma-separated, two-column Shift_JIS file into a name-to-value table and answers
 * lookups from it. setNetCDFFunctionNameCSV reads the file line by line and skips lines that start
 * with "//" after trimming. It stores each valid pair and records each malformed row in getError,
 * so its caller must inspect getError afterwards. getFunctionName then reads from the filled
 * table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
 
namespace SinsuiCore.Converter.NetCdf
{
    public class NetCDFFunction
    {
        ///
        /// 関数のデフォルト値を保持するHashtable
        /// 
        private Hashtable functions = new Hashtable();

        /// <summary>
        /// 返却エラー
        /// </summary>
        public List<CsvReadError> getError { get; private set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public NetCDFFunction()
        {
            getError = new List<CsvReadError>();
        }

        /// <summary>
        /// CSVファイルからの関数取得
        /// </summary>
        /// <param name="netcdffunctionscsv">ファイル</param>
        public int setNetCDFFunctionNameCSV(string netcdffunctionscsv)
        {
            using (StreamReader sr = new StreamReader(netcdffunctionscsv, Encoding.GetEncoding("Shift_JIS")))
            {
                string str;
                int rowCount = 0;

                while ((str = sr.ReadLine()) != null)
                {
                    if (!str.Trim().StartsWith("//", StringComparison.Ordinal))
                    {
                        // rowCount counts only non-comment lines, so ErrorLine is not the physical
                        // line number when comment lines come first; for example, one "//" line
                        // followed by a bad line gives ErrorLine 1.
                        rowCount++;
                        // Split(',') does no quoting, so a value that contains a comma gives more
                        // than two fields and is reported as a wrong element count.
                        string[] lineSplit = str.Split(',');

                        int count = lineSplit.Length;

                        if (count == 2)
                        {
                            if (lineSplit[0].Trim() == "" || lineSplit[1].Trim() == "")
                            {
                                // エラーリスト作成
                                getError.Add(new CsvReadError());
                                getError.Last().ErrorLine = rowCount;
                                getError.Last().ErrorMessage = "不正な値です。";
                            }
                            else
                            {
                                // When a key repeats, the last row's value is the one kept.
                                functions[lineSplit[0].Trim()] = lineSplit[1].Trim(); 
                                //キーが重複した場合Add()メソッドだとエラーになるのでこの方法にする
                            }
                        }
                        else
                        {
                            // エラーリスト作成
                            getError.Add(new CsvReadError());
                            getError.Last().ErrorLine = rowCount;
                            getError.Last().ErrorMessage = "要素数が異なります。";
                        }
                    }
                }
            }

            // This always returns 0, so failures show only in getError. The list is never cleared,
            // so errors pile up across repeated calls.
            return 0;
 
        }
 
        /// <summary>
        /// 関数デフォルト値の取得
        /// </summary>
        public string getFunctionName(string name)
        {
            // The Hashtable indexer gives null for an unknown name, so the cast returns null
            // rather than throwing.
            return (string)functions[name];
        }
    }
}
