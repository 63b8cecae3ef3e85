/*
 * Defines colour-banded legend entries and a manager that stores them as comma-separated lines in
 * code page 932 (Shift_JIS). Each line is R,G,B,A,value and an optional description. LoadLegend
 * parses such a file into Legend objects sorted by Value, and writes the defaults first when the
 * file is absent. Legend.ToString produces the line format that SaveLegend writes and LoadLegend
 * parses. LegendManager keeps the entries whose value is not double.MinValue, and GetRank looks
 * through that list for the band that contains a given value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Drawing;

namespace LegendLib
{
    /// <summary>
    /// 凡例
    /// </summary>
    public class Legend
    {
        /// <summary>最小値</summary>
        public const string MinValueKey = "min";
        /// <summary>最大値</summary>
        public const string MaxValueKey = "max";
        /// <summary>最小値</summary>
        public const double MinValue = double.MinValue;
        /// <summary>最大値</summary>
        public const double MaxValue = double.MaxValue;

        public System.Drawing.Color LegendColor { get; set; }
        /// <summary>
        /// Lower boundary of this band; double.MinValue and double.MaxValue serve as the open ends.
        /// </summary>
        public double Value { get; set; }
        /// <summary>説明</summary>
        public string Description { get; set; }

        /// <summary>
        /// コンストラクタ(color, val)
        /// </summary>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        /// <param name="a"></param>
        /// <param name="val"></param>
        public Legend(byte r, byte g, byte b, byte a, double val)
        {
            // Color.FromArgb takes alpha first, so the arguments are reordered from the r,g,b,a
            // parameter order.
            this.LegendColor = Color.FromArgb(a, r, g, b);
            this.Value = val;
        }

        public override string ToString()
        {
            double d = this.Value;
            string val = string.Empty;
            // The sentinel bounds are written as the "min"/"max" keywords, which LoadLegend maps
            // back to the same constants.
            if (d == Legend.MaxValue)
            {
                val = Legend.MaxValueKey;
            }
            else if (d == Legend.MinValue)
            {
                val = Legend.MinValueKey;
            }
            else
            {
                val = d.ToString();
            }
            string data = string.Format("{0},{1},{2},{3},{4}",
                this.LegendColor.R, this.LegendColor.G, this.LegendColor.B, this.LegendColor.A, val);
            // The description becomes a sixth field only when it is non-null.
            if (this.Description != null)
            {
                data += "," + this.Description;
            }
            return data;
        }
    }

    public enum LegendType
    {
        FloodDepth1,
        FloodDepth2,
        FlowSpeed,
        FloodTime
    };

    public class LegendManager
    {
        private static readonly System.Text.Encoding SjisEnc =
            System.Text.Encoding.GetEncoding(932);
        public List<Legend> Legends;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="legends"></param>
        public LegendManager(List<Legend> legends)
        {
            // The MinValue sentinel is dropped and the input order is kept, so GetRank relies on
            // the caller passing an ascending list such as LoadLegend returns.
            this.Legends = (from l in legends
                            where l.Value != double.MinValue
                            select l).ToList();
        }

        public static List<Legend> LoadLegend(string filePath, List<Legend> defaultLegend)
        {
            // When the file is missing, the defaults are written to it and the same list instance
            // is returned.
            if (!File.Exists(filePath))
            {
                SaveLegend(filePath, defaultLegend);
                return defaultLegend;
            }

            var ls = new List<Legend>();
            foreach (var line in File.ReadAllLines(filePath, SjisEnc))
            {
                string[] array = (from c in line.Split(',')
                                  select c.Trim()).ToArray();

                // Any malformed line discards everything parsed so far and returns defaultLegend;
                // a blank line splits into one field and triggers this.
                if (array.Length < 5)
                {
                    return defaultLegend;
                }

                // The first four fields must each parse as a byte from 0 to 255; "256" or "" gives
                // null and the fallback.
                var rgbas = (from c in array.Where((c, index) => index <= 3)
                             select GetRgba(c)).ToArray();
                if (rgbas.Any(c => c == null))
                {
                    return defaultLegend;
                }

                double min;
                string d = array[4];
                if (string.IsNullOrEmpty(d))
                {
                    return defaultLegend;
                }
                // The keywords match regardless of case, so "MAX" yields double.MaxValue.
                if (Legend.MinValueKey.ToLower().Equals(d.ToLower()))
                {
                    min = double.MinValue;
                }
                else if (Legend.MaxValueKey.ToLower().Equals(d.ToLower()))
                {
                    min = double.MaxValue;
                }
                else if (!double.TryParse(d, out min))
                {
                    return defaultLegend;
                }
                ls.Add(new Legend(rgbas[0].Value, rgbas[1].Value, rgbas[2].Value, rgbas[3].Value, min));
                // A sixth field becomes the Description, and any later fields are ignored.
                if (array.Length > 5)
                {
                    ls.Last().Description = array[5]; // 予備
                }
            }
            // The list is sorted ascending so the rank search works; an existing empty file yields
            // an empty list, not the defaults.
            return ls.OrderBy(l => l.Value).ToList();
        }

        public static void SaveLegend(string filePath, List<Legend> legends)
        {
            var directoryName = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
            {
                Directory.CreateDirectory(directoryName);
            }
            // false overwrites any existing file instead of appending.
            using (var sw = new StreamWriter(filePath, false, SjisEnc))
            {
                foreach (var legend in legends)
                {
                    sw.WriteLine(legend.ToString());
                }
            }
        }

        private static byte? GetRgba(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            byte result;
            if (!byte.TryParse(value, out result))
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// 値を凡例のランクにする
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int GetRank(double value)
        {
            // Finds the band whose boundary is at most the value while the next boundary is above
            // it. With boundaries 0, 0.5 and 1.0, the value 0.7 skips index 0 (0.5 is not above
            // 0.7) and returns 1.
            for (int i = 0; i < Legends.Count; i++)
            {
                if (value >= Legends[i].Value) // 大きい
                {
                    if (i == Legends.Count - 1) // 最後なので無条件通過
                    {
                        return i;
                    }
                    if (Legends[i + 1].Value > value) // 次の境界値より小さいのでこのランク
                    {
                        return i;
                    }
                    continue;
                }
            }
            // Reached for a value below the first boundary, for NaN, or for an empty list.
            return -1; // 見つからなかったとき
        }
        /// <summary>
        /// 値を凡例のランクに変更する（負値が最少０になるように設定する場合）
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public int GetRank(double value, bool zero)
        {
            for (int i = 0; i < Legends.Count; i++)
            {
                if (value < Legends[i].Value)
                {
                    // With zero set, a value from 0 up to the first boundary gets rank 0 instead
                    // of -1; for example, a first boundary of 0.01 and a value of 0.005 give 0.
                    // Negative values still fall through to -1.
                    if (zero && i == 0 && 0.0 <= value)
                    {
                        return i;
                    }
                    continue;
                }
                if (i == Legends.Count - 1)
                {
                    return i;
                }
                if (Legends[i + 1].Value > value)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// 凡例ランクに対する境界値を求める（編集に使用）
        /// </summary>
        /// <param name="rank"></param>
        /// <returns></returns>
        public double GetLevel(int rank)
        {
            // A rank outside 0 to Count-1, including the -1 from GetRank, makes the list indexer
            // throw.
            return Legends[rank].Value;
        }
    }
}
