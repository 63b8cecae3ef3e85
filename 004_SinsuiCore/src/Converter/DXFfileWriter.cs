/*
 * Writes LINE, TEXT and SOLID entities to a StreamWriter as DXF group-code/value line pairs. Each
 * entity's colour number is found by matching an RGBA colour against a 256-row RGB table that the
 * constructor fills. Each entity method writes one complete entity and returns 0, and none writes
 * section headers or an end-of-file marker, so any framing the file needs has to be written around
 * these calls. X coordinates carry the longitude arguments and Y coordinates the latitude
 * arguments. Two static helpers, which use no instance state, turn a DateTime into a fractional
 * day count and turn ASCII digits and periods into full-width characters.
 */
using System;
using System.IO;
using System.Globalization;

namespace SinsuiCore.Converter
{
    /// <summary>
    /// Holds the colour table and an optional writer. The parameterless constructor fills the
    /// table, and the StreamWriter constructor chains to it, so instances made either way share the
    /// same table contents.
    /// </summary>
    class DXFfileWriter
    {

        /// <summary>
        /// The row index is the DXF colour number 0–255, and each row is an {R, G, B} triple.
        /// getDXFColor reads all 256 rows, so every slot must hold a three-element array or the
        /// scan throws.
        /// </summary>
        private int[][] dxfcolor = new int[256][];
        public string OutputFileName { get; set; }
        /// <summary>
        /// Only the solidWrite overload without a StreamWriter parameter reads this property. It
        /// stays null unless it is assigned or the StreamWriter constructor is used.
        /// </summary>
        public StreamWriter writer { get; set; }
        public string ErrorMessage { get; private set; } = string.Empty;
        public DXFfileWriter()
        {
            // Slot 0 is allocated with new int[3] instead of a listed triple, so the
            // nearest-colour scan finds an array here as well.
            dxfcolor[0] = new int[3];
            dxfcolor[1] = new int[] { 255, 0, 0 };
            dxfcolor[2] = new int[] { 255, 255, 0 };
            dxfcolor[3] = new int[] { 0, 255, 0 };
            dxfcolor[4] = new int[] { 0, 255, 255 };
            dxfcolor[5] = new int[] { 0, 0, 255 };
            dxfcolor[6] = new int[] { 255, 0, 255 };
            dxfcolor[7] = new int[] { 255, 255, 255 };
            dxfcolor[8] = new int[] { 128, 128, 128 };
            dxfcolor[9] = new int[] { 192, 192, 192 };
            dxfcolor[10] = new int[] { 255, 0, 0 };
            dxfcolor[11] = new int[] { 255, 127, 127 };
            dxfcolor[12] = new int[] { 204, 0, 0 };
            dxfcolor[13] = new int[] { 204, 102, 102 };
            dxfcolor[14] = new int[] { 153, 0, 0 };
            dxfcolor[15] = new int[] { 153, 76, 76 };
            dxfcolor[16] = new int[] { 127, 0, 0 };
            dxfcolor[17] = new int[] { 127, 63, 63 };
            dxfcolor[18] = new int[] { 76, 0, 0 };
            dxfcolor[19] = new int[] { 76, 38, 38 };
            dxfcolor[20] = new int[] { 255, 63, 0 };
            dxfcolor[21] = new int[] { 255, 159, 127 };
            dxfcolor[22] = new int[] { 204, 51, 0 };
            dxfcolor[23] = new int[] { 204, 127, 102 };
            dxfcolor[24] = new int[] { 153, 38, 0 };
            dxfcolor[25] = new int[] { 153, 95, 76 };
            dxfcolor[26] = new int[] { 127, 31, 0 };
            dxfcolor[27] = new int[] { 127, 79, 63 };
            dxfcolor[28] = new int[] { 76, 19, 0 };
            dxfcolor[29] = new int[] { 76, 47, 38 };
            dxfcolor[30] = new int[] { 255, 127, 0 };
            dxfcolor[31] = new int[] { 255, 191, 127 };
            dxfcolor[32] = new int[] { 204, 102, 0 };
            dxfcolor[33] = new int[] { 204, 153, 102 };
            dxfcolor[34] = new int[] { 153, 76, 0 };
            dxfcolor[35] = new int[] { 153, 114, 76 };
            dxfcolor[36] = new int[] { 127, 63, 0 };
            dxfcolor[37] = new int[] { 127, 95, 63 };
            dxfcolor[38] = new int[] { 76, 38, 0 };
            dxfcolor[39] = new int[] { 76, 57, 38 };
            dxfcolor[40] = new int[] { 255, 191, 0 };
            dxfcolor[41] = new int[] { 255, 223, 127 };
            dxfcolor[42] = new int[] { 204, 153, 0 };
            dxfcolor[43] = new int[] { 204, 178, 102 };
            dxfcolor[44] = new int[] { 153, 114, 0 };
            dxfcolor[45] = new int[] { 153, 133, 76 };
            dxfcolor[46] = new int[] { 127, 95, 0 };
            dxfcolor[47] = new int[] { 127, 111, 63 };
            dxfcolor[48] = new int[] { 76, 57, 0 };
            dxfcolor[49] = new int[] { 76, 66, 38 };
            dxfcolor[50] = new int[] { 255, 255, 0 };
            dxfcolor[51] = new int[] { 255, 255, 127 };
            dxfcolor[52] = new int[] { 204, 204, 0 };
            dxfcolor[53] = new int[] { 204, 204, 102 };
            dxfcolor[54] = new int[] { 153, 153, 0 };
            dxfcolor[55] = new int[] { 153, 153, 76 };
            dxfcolor[56] = new int[] { 127, 127, 0 };
            dxfcolor[57] = new int[] { 127, 127, 63 };
            dxfcolor[58] = new int[] { 76, 76, 0 };
            dxfcolor[59] = new int[] { 76, 76, 38 };
            dxfcolor[60] = new int[] { 191, 255, 0 };
            dxfcolor[61] = new int[] { 223, 255, 127 };
            dxfcolor[62] = new int[] { 153, 204, 0 };
            dxfcolor[63] = new int[] { 178, 204, 102 };
            dxfcolor[64] = new int[] { 114, 153, 0 };
            dxfcolor[65] = new int[] { 133, 153, 76 };
            dxfcolor[66] = new int[] { 95, 127, 0 };
            dxfcolor[67] = new int[] { 111, 127, 63 };
            dxfcolor[68] = new int[] { 57, 76, 0 };
            dxfcolor[69] = new int[] { 66, 76, 38 };
            dxfcolor[70] = new int[] { 127, 255, 0 };
            dxfcolor[71] = new int[] { 191, 255, 127 };
            dxfcolor[72] = new int[] { 102, 204, 0 };
            dxfcolor[73] = new int[] { 153, 204, 102 };
            dxfcolor[74] = new int[] { 76, 153, 0 };
            dxfcolor[75] = new int[] { 114, 153, 76 };
            dxfcolor[76] = new int[] { 63, 127, 0 };
            dxfcolor[77] = new int[] { 95, 127, 63 };
            dxfcolor[78] = new int[] { 38, 76, 0 };
            dxfcolor[79] = new int[] { 57, 76, 38 };
            dxfcolor[80] = new int[] { 63, 255, 0 };
            dxfcolor[81] = new int[] { 159, 255, 127 };
            dxfcolor[82] = new int[] { 51, 204, 0 };
            dxfcolor[83] = new int[] { 127, 204, 102 };
            dxfcolor[84] = new int[] { 38, 153, 0 };
            dxfcolor[85] = new int[] { 95, 153, 76 };
            dxfcolor[86] = new int[] { 31, 127, 0 };
            dxfcolor[87] = new int[] { 79, 127, 63 };
            dxfcolor[88] = new int[] { 19, 76, 0 };
            dxfcolor[89] = new int[] { 47, 76, 38 };
            dxfcolor[90] = new int[] { 0, 255, 0 };
            dxfcolor[91] = new int[] { 127, 255, 127 };
            dxfcolor[92] = new int[] { 0, 204, 0 };
            dxfcolor[93] = new int[] { 102, 204, 102 };
            dxfcolor[94] = new int[] { 0, 153, 0 };
            dxfcolor[95] = new int[] { 76, 153, 76 };
            dxfcolor[96] = new int[] { 0, 127, 0 };
            dxfcolor[97] = new int[] { 63, 127, 63 };
            dxfcolor[98] = new int[] { 0, 76, 0 };
            dxfcolor[99] = new int[] { 38, 76, 38 };
            dxfcolor[100] = new int[] { 0, 255, 63 };
            dxfcolor[101] = new int[] { 127, 255, 159 };
            dxfcolor[102] = new int[] { 0, 204, 51 };
            dxfcolor[103] = new int[] { 102, 204, 127 };
            dxfcolor[104] = new int[] { 0, 153, 38 };
            dxfcolor[105] = new int[] { 76, 153, 95 };
            dxfcolor[106] = new int[] { 0, 127, 31 };
            dxfcolor[107] = new int[] { 63, 127, 79 };
            dxfcolor[108] = new int[] { 0, 76, 19 };
            dxfcolor[109] = new int[] { 38, 76, 47 };
            dxfcolor[110] = new int[] { 0, 255, 127 };
            dxfcolor[111] = new int[] { 127, 255, 191 };
            dxfcolor[112] = new int[] { 0, 204, 102 };
            dxfcolor[113] = new int[] { 102, 204, 153 };
            dxfcolor[114] = new int[] { 0, 153, 76 };
            dxfcolor[115] = new int[] { 76, 153, 114 };
            dxfcolor[116] = new int[] { 0, 127, 63 };
            dxfcolor[117] = new int[] { 63, 127, 95 };
            dxfcolor[118] = new int[] { 0, 76, 38 };
            dxfcolor[119] = new int[] { 38, 76, 57 };
            dxfcolor[120] = new int[] { 0, 255, 191 };
            dxfcolor[121] = new int[] { 127, 255, 223 };
            dxfcolor[122] = new int[] { 0, 204, 153 };
            dxfcolor[123] = new int[] { 102, 204, 178 };
            dxfcolor[124] = new int[] { 0, 153, 114 };
            dxfcolor[125] = new int[] { 76, 153, 133 };
            dxfcolor[126] = new int[] { 0, 127, 95 };
            dxfcolor[127] = new int[] { 63, 127, 111 };
            dxfcolor[128] = new int[] { 0, 76, 57 };
            dxfcolor[129] = new int[] { 38, 76, 66 };
            dxfcolor[130] = new int[] { 0, 255, 255 };
            dxfcolor[131] = new int[] { 127, 255, 255 };
            dxfcolor[132] = new int[] { 0, 204, 204 };
            dxfcolor[133] = new int[] { 102, 204, 204 };
            dxfcolor[134] = new int[] { 0, 153, 153 };
            dxfcolor[135] = new int[] { 76, 153, 153 };
            dxfcolor[136] = new int[] { 0, 127, 127 };
            dxfcolor[137] = new int[] { 63, 127, 127 };
            dxfcolor[138] = new int[] { 0, 76, 76 };
            dxfcolor[139] = new int[] { 38, 76, 76 };
            dxfcolor[140] = new int[] { 0, 191, 255 };
            dxfcolor[141] = new int[] { 127, 223, 255 };
            dxfcolor[142] = new int[] { 0, 153, 204 };
            dxfcolor[143] = new int[] { 102, 178, 204 };
            dxfcolor[144] = new int[] { 0, 114, 153 };
            dxfcolor[145] = new int[] { 76, 133, 153 };
            dxfcolor[146] = new int[] { 0, 95, 127 };
            dxfcolor[147] = new int[] { 63, 111, 127 };
            dxfcolor[148] = new int[] { 0, 57, 76 };
            dxfcolor[149] = new int[] { 38, 66, 76 };
            dxfcolor[150] = new int[] { 0, 127, 255 };
            dxfcolor[151] = new int[] { 127, 191, 255 };
            dxfcolor[152] = new int[] { 0, 102, 204 };
            dxfcolor[153] = new int[] { 102, 153, 204 };
            dxfcolor[154] = new int[] { 0, 76, 153 };
            dxfcolor[155] = new int[] { 76, 114, 153 };
            dxfcolor[156] = new int[] { 0, 63, 127 };
            dxfcolor[157] = new int[] { 63, 95, 127 };
            dxfcolor[158] = new int[] { 0, 38, 76 };
            dxfcolor[159] = new int[] { 38, 57, 76 };
            dxfcolor[160] = new int[] { 0, 63, 255 };
            dxfcolor[161] = new int[] { 127, 159, 255 };
            dxfcolor[162] = new int[] { 0, 51, 204 };
            dxfcolor[163] = new int[] { 102, 127, 204 };
            dxfcolor[164] = new int[] { 0, 38, 153 };
            dxfcolor[165] = new int[] { 76, 95, 153 };
            dxfcolor[166] = new int[] { 0, 31, 127 };
            dxfcolor[167] = new int[] { 63, 79, 127 };
            dxfcolor[168] = new int[] { 0, 19, 76 };
            dxfcolor[169] = new int[] { 38, 47, 76 };
            dxfcolor[170] = new int[] { 0, 0, 255 };
            dxfcolor[171] = new int[] { 127, 127, 255 };
            dxfcolor[172] = new int[] { 0, 0, 204 };
            dxfcolor[173] = new int[] { 102, 102, 204 };
            dxfcolor[174] = new int[] { 0, 0, 153 };
            dxfcolor[175] = new int[] { 76, 76, 153 };
            dxfcolor[176] = new int[] { 0, 0, 127 };
            dxfcolor[177] = new int[] { 63, 63, 127 };
            dxfcolor[178] = new int[] { 0, 0, 76 };
            dxfcolor[179] = new int[] { 38, 38, 76 };
            dxfcolor[180] = new int[] { 63, 0, 255 };
            dxfcolor[181] = new int[] { 159, 127, 255 };
            dxfcolor[182] = new int[] { 51, 0, 204 };
            dxfcolor[183] = new int[] { 127, 102, 204 };
            dxfcolor[184] = new int[] { 38, 0, 153 };
            dxfcolor[185] = new int[] { 95, 76, 153 };
            dxfcolor[186] = new int[] { 31, 0, 127 };
            dxfcolor[187] = new int[] { 79, 63, 127 };
            dxfcolor[188] = new int[] { 19, 0, 76 };
            dxfcolor[189] = new int[] { 47, 38, 76 };
            dxfcolor[190] = new int[] { 127, 0, 255 };
            dxfcolor[191] = new int[] { 191, 127, 255 };
            dxfcolor[192] = new int[] { 102, 0, 204 };
            dxfcolor[193] = new int[] { 153, 102, 204 };
            dxfcolor[194] = new int[] { 76, 0, 153 };
            dxfcolor[195] = new int[] { 114, 76, 153 };
            dxfcolor[196] = new int[] { 63, 0, 127 };
            dxfcolor[197] = new int[] { 95, 63, 127 };
            dxfcolor[198] = new int[] { 38, 0, 76 };
            dxfcolor[199] = new int[] { 57, 38, 76 };
            dxfcolor[200] = new int[] { 191, 0, 255 };
            dxfcolor[201] = new int[] { 223, 127, 255 };
            dxfcolor[202] = new int[] { 153, 0, 204 };
            dxfcolor[203] = new int[] { 178, 102, 204 };
            dxfcolor[204] = new int[] { 114, 0, 153 };
            dxfcolor[205] = new int[] { 133, 76, 153 };
            dxfcolor[206] = new int[] { 95, 0, 127 };
            dxfcolor[207] = new int[] { 111, 63, 127 };
            dxfcolor[208] = new int[] { 57, 0, 76 };
            dxfcolor[209] = new int[] { 66, 38, 76 };
            dxfcolor[210] = new int[] { 255, 0, 255 };
            dxfcolor[211] = new int[] { 255, 127, 255 };
            dxfcolor[212] = new int[] { 204, 0, 204 };
            dxfcolor[213] = new int[] { 204, 102, 204 };
            dxfcolor[214] = new int[] { 153, 0, 153 };
            dxfcolor[215] = new int[] { 153, 76, 153 };
            dxfcolor[216] = new int[] { 127, 0, 127 };
            dxfcolor[217] = new int[] { 127, 63, 127 };
            dxfcolor[218] = new int[] { 76, 0, 76 };
            dxfcolor[219] = new int[] { 76, 38, 76 };
            dxfcolor[220] = new int[] { 255, 0, 191 };
            dxfcolor[221] = new int[] { 255, 127, 223 };
            dxfcolor[222] = new int[] { 204, 0, 153 };
            dxfcolor[223] = new int[] { 204, 102, 178 };
            dxfcolor[224] = new int[] { 153, 0, 114 };
            dxfcolor[225] = new int[] { 153, 76, 133 };
            dxfcolor[226] = new int[] { 127, 0, 95 };
            dxfcolor[227] = new int[] { 127, 63, 111 };
            dxfcolor[228] = new int[] { 76, 0, 57 };
            dxfcolor[229] = new int[] { 76, 38, 66 };
            dxfcolor[230] = new int[] { 255, 0, 127 };
            dxfcolor[231] = new int[] { 255, 127, 191 };
            dxfcolor[232] = new int[] { 204, 0, 102 };
            dxfcolor[233] = new int[] { 204, 102, 153 };
            dxfcolor[234] = new int[] { 153, 0, 76 };
            dxfcolor[235] = new int[] { 153, 76, 114 };
            dxfcolor[236] = new int[] { 127, 0, 63 };
            dxfcolor[237] = new int[] { 127, 63, 95 };
            dxfcolor[238] = new int[] { 76, 0, 38 };
            dxfcolor[239] = new int[] { 76, 38, 57 };
            dxfcolor[240] = new int[] { 255, 0, 63 };
            dxfcolor[241] = new int[] { 255, 127, 159 };
            dxfcolor[242] = new int[] { 204, 0, 51 };
            dxfcolor[243] = new int[] { 204, 102, 127 };
            dxfcolor[244] = new int[] { 153, 0, 38 };
            dxfcolor[245] = new int[] { 153, 76, 95 };
            dxfcolor[246] = new int[] { 127, 0, 31 };
            dxfcolor[247] = new int[] { 127, 63, 79 };
            dxfcolor[248] = new int[] { 76, 0, 19 };
            dxfcolor[249] = new int[] { 76, 38, 47 };
            dxfcolor[250] = new int[] { 51, 51, 51 };
            dxfcolor[251] = new int[] { 91, 91, 91 };
            dxfcolor[252] = new int[] { 132, 132, 132 };
            dxfcolor[253] = new int[] { 173, 173, 173 };
            dxfcolor[254] = new int[] { 214, 214, 214 };
            dxfcolor[255] = new int[] { 255, 255, 255 };
        }


        /// <summary>
        /// dxfファイルを出力する
        /// </summary> 
        public DXFfileWriter(StreamWriter sw) : this()
        {
            // Only stores the reference. Nothing in this class flushes or closes the writer; that
            // stays with whoever created it.
            this.writer = sw;
        }

        /// <summary>
        /// Emits one DXF LINE from (long1, lat1) to (long2, lat2). The parameters list latitude
        /// first, but the X group codes take the longitude. The method always returns 0, and write
        /// failures surface as exceptions from the StreamWriter.
        /// </summary>
        public int lineWrite(StreamWriter sw, string layerName, RGBAColor color, double lat1, double long1, double lat2, double long2)
        {
            //DXFファイルの書き込み
            sw.WriteLine("0"); sw.WriteLine("LINE");
            // Group 8 holds the layer name. It is written without escaping, so a line break inside
            // it would shift every later code/value pair out of step.
            sw.WriteLine("8"); sw.WriteLine(layerName);
            // Group 6 fixes the linetype name for this entity. textWrite and solidWrite write no
            // linetype pair.
            sw.WriteLine("6"); sw.WriteLine("CONTINUOUS");
            //色
            sw.WriteLine("62"); sw.WriteLine(getDXFColor(color));
            //始点
            sw.WriteLine("10"); sw.WriteLine(long1.ToString(CultureInfo.InvariantCulture));
            // Groups 10/20 are the start X/Y, and groups 11/21 are the end X/Y. For example, lat1
            // = 35.5 and long1 = 139.7 are written as 10 → 139.7 and 20 → 35.5.
            sw.WriteLine("20"); sw.WriteLine(lat1.ToString(CultureInfo.InvariantCulture));
            //終点
            sw.WriteLine("11"); sw.WriteLine(long2.ToString(CultureInfo.InvariantCulture));
            // Double values are written with invariant culture formatting, so the decimal
            // separator is always a period whatever the current culture is.
            sw.WriteLine("21"); sw.WriteLine(lat2.ToString(CultureInfo.InvariantCulture));

            // The constant 0 is the only value returned, so callers cannot use it to detect a
            // failed write.
            return 0;
        }

        /// <summary>
        /// Emits one DXF TEXT entity anchored at (long1, lat1). It writes textsize as the height
        /// (40), a fixed X scale factor of 1 (41), a rotation of 0 (50), and then the string (1).
        /// It always returns 0.
        /// </summary>
        public int textWrite(StreamWriter sw, string layerName, RGBAColor color, string text, double textsize, double lat1, double long1)
        {
            //DXFファイルの書き込み
            sw.WriteLine("0"); sw.WriteLine("TEXT");
            // The layer is written as given, and the colour pair 62 follows with a number from
            // getDXFColor, which lies in the range 0–255.
            sw.WriteLine("8"); sw.WriteLine(layerName);
            //色
            sw.WriteLine("62"); sw.WriteLine(getDXFColor(color));
            //始点
            sw.WriteLine("10"); sw.WriteLine(long1.ToString(CultureInfo.InvariantCulture));
            // The insertion point has only X and Y groups here; unlike solidWrite, no Z group is
            // written.
            sw.WriteLine("20"); sw.WriteLine(lat1.ToString(CultureInfo.InvariantCulture));
            //文字サイズ
            sw.WriteLine("40"); sw.WriteLine(textsize.ToString(CultureInfo.InvariantCulture));
            //テキスト横倍率
            sw.WriteLine("41"); sw.WriteLine(1);
            //回転角度
            sw.WriteLine("50"); sw.WriteLine(0.0);
            //文字列
            sw.WriteLine("1"); sw.WriteLine(text);

            // The group 1 string above is written without escaping. A newline inside text would be
            // read as the next group code and would break every pair after it.
            return 0;
        }
        /// <summary>
        /// Convenience overload that sends the SOLID to the writer property. writer must be set
        /// first; if it is null, the first sw.WriteLine in the delegated overload throws
        /// NullReferenceException.
        /// </summary>
        public int solidWrite(string layerName, RGBAColor color, double lat1, double long1, double lat2, double long2)
        {
            return solidWrite(writer, layerName, color, lat1, long1, lat2, long2);
        }
        /// <summary>
        /// Emits a DXF SOLID filling the axis-aligned rectangle between (long1, lat1) and (long2,
        /// lat2), with every corner at Z 0.0. The corners are listed as (long1,lat1), (long1,lat2),
        /// (long2,lat1), (long2,lat2). DXF draws a SOLID's corners in the order 1, 2, 4, 3, so this
        /// Z-shaped listing traces the rectangle's outline rather than a bow-tie.
        /// </summary>
        public int solidWrite(StreamWriter sw, string layerName, RGBAColor color, double lat1, double long1, double lat2, double long2)
        {
            // Example: lat1 35, long1 139, lat2 36, long2 140 writes the corners (139,35),
            // (139,36), (140,35), (140,36). Drawn in the order 1-2-4-3, they go around the square.
            sw.WriteLine("0");
            sw.WriteLine("SOLID");
            sw.WriteLine("8");
            sw.WriteLine(layerName);
            sw.WriteLine("62");
            sw.WriteLine(getDXFColor(color));
            sw.WriteLine("10");
            sw.WriteLine(long1.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("20");
            sw.WriteLine(lat1.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("30");
            sw.WriteLine("0.0");
            // The second corner keeps the first longitude and switches to lat2, so the first two
            // corners span the long1 edge.
            sw.WriteLine("11");
            sw.WriteLine(long1.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("21");
            sw.WriteLine(lat2.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("31");
            sw.WriteLine("0.0");
            // The third and fourth corners lie on the long2 edge with lat1 before lat2. Swapping
            // them would make DXF fill two crossed triangles.
            sw.WriteLine("12");
            sw.WriteLine(long2.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("22");
            sw.WriteLine(lat1.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("32");
            sw.WriteLine("0.0");
            sw.WriteLine("13");
            sw.WriteLine(long2.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("23");
            sw.WriteLine(lat2.ToString(CultureInfo.InvariantCulture));
            sw.WriteLine("33");
            sw.WriteLine("0.0");
            return 0;
        }



        //RGBカラーからそれに最も近いdxf色コードを返す
        int getDXFColor(RGBAColor rgba)
        {
            // The start value 1000 is above the largest possible distance for channels within
            // 0–255 (3 × 255 = 765). The first row therefore always becomes the initial best
            // match.
            int mincol = 1000;
            int ret = 0;
            for (int i = 0; i < dxfcolor.Length; i++)
            {
                // The score is the sum of absolute per-channel differences, and alpha is ignored.
                // For example, a colour that differs from a row by 10, 0 and 5 scores 15 against
                // it.
                int col = System.Math.Abs(dxfcolor[i][0] - rgba.Red) + System.Math.Abs(dxfcolor[i][1] - rgba.Green) + System.Math.Abs(dxfcolor[i][2] - rgba.Blue);
                // The strict less-than keeps the first row with the lowest score. When several
                // rows hold the same triple, which the table does in places, the lowest index
                // wins.
                if (col < mincol)
                {
                    ret = i;
                    mincol = col;
                }
            }

            // The result is always a table index from 0 to 255, and the write methods emit it
            // directly after group code 62.
            return ret;
        }

        /// <summary>
        /// Converts a DateTime to a fractional day count. A tick is 100 nanoseconds, so
        /// 864000000000 is the number of ticks in a day, and the result is Ticks / 864000000000 +
        /// 1721425.5. DateTime.MinValue (Ticks 0) gives 1721425.5, and each later day adds 1.0. The
        /// DateTime's Kind plays no part.
        /// </summary>
        public static double DateTime2Julian(System.DateTime dateTime)
        {
            long Tick = 864000000000;
            double C = 1721425.5;
            // C * Tick is computed as a double, so adding the long Ticks promotes the whole sum to
            // double and it cannot overflow a long.
            return (dateTime.Ticks + C * Tick) / Tick;
        }

        /// <summary>
        /// 半角を全角に変換する
        /// </summary>
        /// <param name="s">変換する文字列</param>
        /// <returns>全角に変換された文字列</returns>
        public static string han2zen(string s)
        {
            // Each row pairs a half-width character with its full-width form, covering the ten
            // ASCII digits and the period. Every other character, including signs and letters,
            // passes through unchanged.
            char[,] replaceList =
                {
                    { '0','０'},{ '1','１'},{ '2','２'},{ '3','３'},{ '4','４'},
                    { '5','５'},{ '6','６'},{ '7','７'},{ '8','８'},{ '9','９'},{'.','．'}    };

            string str = s;
            // replaceList.Length counts all 22 cells, and dividing by the row width of 2 gives the
            // 11 pairs. Each Replace returns a new string, so str is reassigned on every pass. A
            // null s makes the first Replace throw NullReferenceException. Example: "12.5" becomes
            // "１２．５".
            for (int i = 0; i < replaceList.Length / replaceList.GetLength(1); i++)
            {
                str = str.Replace(replaceList[i, 0], replaceList[i, 1]);
            }
            return str;
        }

    }
}
