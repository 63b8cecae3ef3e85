using System;

namespace SinsuiCore.BuisinessLogic.Entities
{
    /// <summary>
    /// Xmlファイルの変換種類
    /// </summary>
    public enum LastConvertedType
    {
        /// <summary>簡易タイル</summary>
        SimpleTile = 1,
        /// <summary>等高線画像</summary>
        Contour = 2,
        /// <summary>等高線分割</summary>
        ContourSplit = 3,
        /// <summary>シェイプ</summary>
        Shape = 4,
        /// <summary>シェイプ分割</summary>
        ShapeSplit = 5,
        /// <summary>タイル</summary>
        Tile = 6,
        /// <summary>等高線シェイプ</summary>
        ContourShape = 7,
        /// <summary>等高線シェイプ分割</summary>
        ContourShapeSplit = 8,
        /// <summary>ラスタ</summary>
        Raster = 9,
        /// <summary>ラスタ分割</summary>
        RasterSplit = 10
    }

    /// <summary>
    /// チェックの種類（チェック履歴のバージョン）
    /// </summary>
    public enum CheckType
    {
        /// <summary>フォーマットチェック</summary>
        Format = 0
    }

    /// <summary>
    /// 出力単位（変換履歴のバージョン）
    /// </summary>
    public enum OutputUnit
    {
        /// <summary>メッシュ</summary>
        Mesh = 0
    }

    /// <summary>
    /// 記号の番号
    /// </summary>
    public enum SymbolMark
    {
        /// <summary>なし</summary>
        [SinsuiCore.Attribute.LabeledEnum("")]
        None = 0,
        /// <summary>○</summary>
        [SinsuiCore.Attribute.LabeledEnum("○")]
        Circle = 1,
        /// <summary>□</summary>
        [SinsuiCore.Attribute.LabeledEnum("□")]
        Square = 2,
        /// <summary>△</summary>
        [SinsuiCore.Attribute.LabeledEnum("△")]
        Triangle = 3,
        /// <summary>×</summary>
        [SinsuiCore.Attribute.LabeledEnum("×")]
        Cross = 4
    }
}
