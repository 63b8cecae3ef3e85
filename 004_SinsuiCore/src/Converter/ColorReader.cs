/*
 * Reads a comma-separated color table and maps contour values to row positions. Each row holds
 * red, green, blue, alpha, a lower bound and an optional description. readColor keeps valid rows,
 * records bad ones in Errors, then sorts the rows by lower bound and takes each upper bound from
 * the next row. getRank only works after readColor has set those upper bounds. Calling readColor
 * again appends to the same list and recomputes all bounds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SinsuiCore.Converter
{
    /// <summary>
    /// コンターの色情報ファイル読み込みクラス
    /// </summary>
    public class ColorReader
    {
        /// <summary>
        /// One table row; it covers values from FromRange inclusive up to ToRange exclusive.
        /// </summary>
        public class ColorBox : RGBAColor
        {
            public double FromRange;
            public double ToRange;
            public string Description;
        }

        /// <summary>
        /// コンターの色情報読み込みエラー
        /// </summary>
        public List<CsvReadError> Errors { get; private set; } = new List<CsvReadError>();

        /// <summary>
        /// コンターの色情報
        /// </summary>
        private List<ColorBox> cbList = new List<ColorBox>();

        /// <summary>
        /// コンター色情報csvファイルを読み込む
        /// </summary>
        /// <param name="colorfilename">コンター色情報csvファイル </param>
        public void readColor(string colorfilename)
        {
            // Uses code page 932 when the caller gives no encoding.
            readColor(colorfilename, Encoding.GetEncoding(932));
        }

        /// <summary>
        /// コンター色情報csvファイルを読み込む
        /// </summary>
        /// <param name="colorfilename">コンター色情報csvファイル </param>
        public void readColor(string colorfilename, Encoding encoding)
        {
            using (StreamReader sr = new StreamReader(colorfilename, encoding))
            {
                string line;
                int lineNumber = 0;
                while ((line = sr.ReadLine()) != null)
                {
                    lineNumber++;
                    string[] items = line.Split(',');

                    // Only rows with five or six columns are read. Any other count is recorded as
                    // an error and the row is skipped; a blank line splits into one item, so it is
                    // one of these.
                    if (items.Length >= 5 && items.Length <= 6)
                    {
                        cbList.Add(new ColorBox());
                        // The box is added first so each TryParse can write straight into its
                        // fields. The first failed parse stops the chain, and the half-filled box
                        // is removed again. The lower bound may be a number or the word MIN in any
                        // letter case.
                        if (!int.TryParse(items[0], out cbList.Last().Red) ||
                            !int.TryParse(items[1], out cbList.Last().Green) ||
                            !int.TryParse(items[2], out cbList.Last().Blue) ||
                            !int.TryParse(items[3], out cbList.Last().Alpha) ||
                            (!double.TryParse(items[4], out cbList.Last().FromRange) && (items[4].ToUpper() != "MIN")))
                        {
                            cbList.Remove(cbList.Last());
                            Errors.Add(new CsvReadError() { ErrorFile = colorfilename, ErrorLine = lineNumber, ErrorMessage = "不正な値です。" });
                        }
                        else
                        {
                            // "MIN" fails the number parse and leaves FromRange at 0, so it is
                            // replaced here by int.MinValue.
                            if (items[4].ToUpper() == "MIN")
                            {
                                cbList.Last().FromRange = int.MinValue;
                            }
                            if (items.Length > 5)
                            {
                                cbList.Last().Description = items[5];
                            }
                        }
                    }
                    else
                    {
                        Errors.Add(new CsvReadError() { ErrorFile = colorfilename, ErrorLine = lineNumber, ErrorMessage = "要素数が異なります。" });
                    }
                }
                cbList.Sort(CompareRange);

                // Example: sorted bounds MIN, 0.5 and 1.0 give the ranges [int.MinValue, 0.5),
                // [0.5, 1.0) and [1.0, double.MaxValue). When two rows share a bound, the earlier
                // one gets an empty range and never matches.
                for (int i = 0; i < (cbList.Count - 1); i++)
                {
                    cbList[i].ToRange = cbList[i + 1].FromRange;
                }
                if (cbList.Count > 0)
                {
                    cbList.Last().ToRange = double.MaxValue; //終端設定
                }

            }
        }

        private static int CompareRange(ColorBox a, ColorBox b)
        {
            if (a.FromRange == b.FromRange)
            {
                return 0;
            }
            else
            {
                if (a.FromRange - b.FromRange > 0.0)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// コンターのランク（並び順）を取得
        /// </summary>
        /// <param name="d">コンター値</param>
        /// <returns>ランク（並び順）</returns>
        public int getRank(double d)
        {
            int res = 0;
            // The first row whose range holds d wins, so getRank(0.7) returns 1 for the table
            // above. If nothing matches, the result stays 0, the same as the first row. This
            // happens for an empty table, a NaN value, or a value below the lowest bound.
            for (int i = 0; i < cbList.Count; ++i)
            {
                if (d >= cbList[i].FromRange && d < cbList[i].ToRange)
                {
                    res = i;
                    break;
                }
            }
            return res;
        }
    }
}
