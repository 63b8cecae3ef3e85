/*
 * Two static helpers. One splits a CSV line, hiding quoted commas, doubled quotes and percent
 * signs behind placeholder tokens until the split is done. The other finds a square bitmap size
 * that can be allocated and turns it into pixels per degree for a latitude/longitude box.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;
namespace SinsuiCore.Converter
{
    public class Common
    {
        /// <summary>
        /// Example: a,"b,c","" first loses the empty quoted field. Splitting on quotes gives a, /
        /// b,c / , so the comma inside b,c becomes a token. The comma split then returns a, b,c and
        /// an empty last field.
        /// </summary>
        public static string[] csvsplit(string s)
        {
            // %を事前に退避
            s = s.Replace("%", "{%pa}");
            // 2連続のダブルクォーテーションは事前に退避
            // An empty quoted field becomes an empty field
            s = Regex.Replace(s, "(?<=^|,)\\s*\"\"\\s*(?=,|$)", "");
            // Runs before the quote split so an escaped quote inside a field cannot shift which
            // pieces count as quoted.
            s = s.Replace("\"\"", "{%dq}");
            // ダブルクォーテーションで囲まれた場合はカンマを文字扱いとする･･･（４）
            // ダブルクォーテーションで区切る
            // 偶数要素はすべてダブルクォーテーション外となる
            string[] t = s.Split('\"');
            // ダブルクォーテーションで囲まれた箇所が存在する場合
            for (int i = 1; i < t.Length; i += 2)
            {
                // カンマを置換
                t[i] = t[i].Replace(",", "{%cl}");
            }
            // 再結合する
            s = string.Join("", t);
            // カンマで区切る（文字列配列s）
            string[] u = s.Split(',');
            // ダブルクォーテーション、カンマ、%を戻す
            for (int i = 0; i < u.Length; i++)
            {
                // 前後の余分な空白を削除（4.0で追加）
                u[i] = u[i].Trim();
                // The {%pa} token is restored last. Text that already read {%dq} or {%cl} was
                // rewritten by the first Replace, so it is never turned into a quote or a comma.
                u[i] = u[i].Replace("{%dq}", "\"");
                u[i] = u[i].Replace("{%cl}", ",");
                u[i] = u[i].Replace("{%pa}", "%");
            }
            return u;
        }
        /// <summary>
        /// cmd.logのパスを取得
        /// </summary>
        /// <returns></returns>
        private static string GetCmdLogFilePath()
        {
            return Path.Combine(".\\\\log", "cmd.log");
        }
        //描画比率
        public static double getBitmapRatio(double north, double south, double east, double west, int imagesize)
        {
            double bitmapRatio = 1;
            try {
                bool bitmapCreateEnable = false;
                // Each failed Bitmap allocation shrinks the side by 100 pixels, and the loop
                // retries until one succeeds. The test bitmap is disposed at once.
                while (!bitmapCreateEnable) {
                    try {
                        Bitmap b = new Bitmap(imagesize, imagesize);
                        b.Dispose();
                        bitmapCreateEnable = true;
                    }
                    catch(Exception ex) {
                        string m = ex.Message;
                        imagesize -= 100;
                    }
                }
                //経度緯度差
                double lon = east - west;
                double lat = north - south;
                // The larger span decides, so the whole box fits the square. For example, size
                // 1000 with east-west 0.5 and north-south 0.25 gives 1000 / 0.5 = 2000 pixels per
                // degree.
                if (lon > lat) {
                    bitmapRatio = imagesize / lon;
                }
                else {
                    bitmapRatio = imagesize / lat;
                }
            }
            catch(Exception ex) {
                throw ex;
            }
            return bitmapRatio;
        }
    }
}
