/*
 * String extension methods that turn text into an int, a double or an enum value. The four parse
 * methods wrap TryParse, so text that does not parse, including null, gives null or the caller's
 * default instead of an exception. They parse with the current culture's number format.
 */
using System;

namespace SinsuiCore.Extensions
{
    /// <summary>
    /// 汎用拡張メソッド集
    /// </summary>
    internal static class Extension
    {
        /// <summary>
        /// int.TryParseの拡張
        /// Nullに対応させる
        /// </summary>
        /// <param name="value">対象文字</param>
        /// <returns></returns>
        public static int? IntParseOrDefault(this string value)
        {
            int i;
            if (int.TryParse(value, out i))
            {
                return i;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// int.TryParseの拡張2
        /// Nullの場合は与えられたデフォルト値を返却する
        /// </summary>
        /// <param name="value">対象文字</param>
        /// <param name="defaultValue">与えたデフォルト値</param>
        /// <returns></returns>
        public static int IntParseOrDefault(this string value, int defaultValue)
        {
            // Same parse as the nullable overload, but a failed parse returns defaultValue; for
            // example "abc" with default 0 gives 0, and "42" gives 42.
            int i;
            if (int.TryParse(value, out i))
            {
                return i;
            }
            else
            {
                return defaultValue;
            }
        }
        /// <summary>
        /// double.TryParseの拡張
        /// Nullに対応させる
        /// </summary>
        /// <param name="value">対象文字</param>
        /// <returns></returns>
        public static double? DoubleParseOrDefault(this string value)
        {
            double i;
            if (double.TryParse(value, out i))
            {
                return i;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// double.TryParseの拡張2
        /// Nullの場合は与えられたデフォルト値を返却する
        /// </summary>
        /// <param name="value">対象文字</param>
        /// <param name="defaultValue">与えたデフォルト値</param>
        /// <returns></returns>
        public static double DoubleParseOrDefault(this string value, double defaultValue)
        {
            double i;
            if (double.TryParse(value, out i))
            {
                return i;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Parses with int.Parse and converts the number to T through Enum.ToObject, with no check
        /// that the number names a defined member, so "7" becomes (T)7 even if T has no such value.
        /// Null or non-numeric text throws, and a T that is not an enum makes Enum.ToObject throw.
        /// </summary>
        public static T ToEnum<T>(this string value) where T : struct
        {
            var n = int.Parse(value);
            return (T)Enum.ToObject(typeof(T), n);
        }
    }
}
