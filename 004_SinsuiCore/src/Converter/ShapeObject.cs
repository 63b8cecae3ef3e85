/*
 * Plain data holders that the shapefile writer consumes: point, polyline and polygon records
 * sharing a string attribute list, and a dbf field layout. dbfSetting keeps four parallel lists
 * that AddField grows together, so index i in each list describes field i.
 */
using System;
using System.Collections.Generic;

namespace SinsuiCore.Converter
{
    /// <summary>
    /// シェープファイル構造体
    /// </summary>
    public class ShapeObject
    {
        /// <summary>保存レコード属性値</summary>
        public List<string> Attr;

    }

    /// <summary>
    /// シェープファイル点構造体
    /// </summary>
    public class ShapePoint : ShapeObject
    {
        /// <summary>保存座標データ</summary>
        public dPoint Point;
    }

    /// <summary>
    /// シェープファイル折線構造体
    /// </summary>
    public class ShapePolyLine : ShapeObject
    {
        /// <summary>保存座標データ配列</summary>
        public List<dPoint> Points;

    }

    /// <summary>
    /// シェープファイルポリゴン構造体
    /// </summary>
    public class ShapePolyGon : ShapeObject
    {
        /// <summary>座標データ配列</summary>
        public List<dPoint> Points;
    }

    public class dbfSetting
    {
        /// <summary>
        /// Set to the local time when the setting is constructed, not when fields are added.
        /// </summary>
        public DateTime LastUpdate;
        public List<string> FieldName;
        public List<byte> FieldType;
        public List<byte> FieldLength;
        public List<byte> DecimalLength;


        public dbfSetting()
        {
            FieldName = new List<string>();
            FieldType = new List<byte>();
            FieldLength = new List<byte>();
            DecimalLength = new List<byte>();
            LastUpdate = DateTime.Now;
        }

        /// <summary>
        /// Converts the type char to its byte code, for example 'N' becomes 78 and 'C' becomes 67;
        /// Convert.ToByte throws OverflowException for a char above 255.
        /// </summary>
        public void AddField(string name, byte len, byte decimalLen, char type)
        {
            FieldName.Add(name);
            FieldLength.Add(len);
            DecimalLength.Add(decimalLen);
            FieldType.Add(Convert.ToByte(type));
        }
    }
}
