namespace SinsuiCore.Converter
{
    /// <summary>
    /// ESRI Shape Typesの内容（必要最低限の分のみ定義）
    /// ※ Shape Typesは一意の値ではなく、整理すると何通りかの型に整理できる
    /// </summary>
    enum ShapeTypes
    {
        /// <summary>点</summary>
        Point = 0x00000001,
        /// <summary>ポリライン</summary>
        Polyline = 0x00000003,
        /// <summary>ポリゴン</summary>
        Polygon = 0x00000005,
    }
}
