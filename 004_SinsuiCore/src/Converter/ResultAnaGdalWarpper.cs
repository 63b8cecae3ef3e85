/*
 * Declares an error record for CSV reads, a polygon made of an attribute and a point list, and a
 * DXF converter base that writes legend blocks into an already open DXF stream. Each legend writer
 * places a caption at the given position, then writes one filled square and one label per color
 * class, moving down one row at a time. The writers share the class's layer names, captions and
 * size constants, and each creates its own DXFfileWriter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ExtendTreeView;

namespace SinsuiCore.Converter
{
    //csvファイル読込エラー情報
    public class CdlReadError
    {
        public string ErrorFile;
        public int ErrorLine;
        public int ErrorColumn;
        public string ErrorMessage;
        public string ErrorData;
    }

    public class PolyGon
    {
        public string Attr;
        public List<dPoint> Points;
    }

    public class DxfConverter : Converter
    {
        protected const string Extension = ".DXF";
        /// <summary>
        /// Code page 932 is Shift_JIS.
        /// </summary>
        protected static readonly Encoding enc = Encoding.GetEncoding(932);
        public int[] OutlineColor = new int[] { 255, 255, 255 };

        public double[] OutlineMargin = new double[] {
            0.005,
            0.005,
            0.005,
            0.005
        };

        public string OutlineLayerName = "outline";

        /// <summary>
        /// LegendMargin is both the side of each color square and the step between caption, swatch
        /// and label. LegendTextSize reuses it, so label height matches the square.
        /// </summary>
        protected const double LegendMargin = 0.00063;
        protected const double LegendTextSize = LegendMargin;

        protected const double LegendTextMargin = 0.0001;

        protected const string SpeedLegendLayerName = "hanrei_ryusoku";
        protected const string DepthLegendLayerName = "hanrei_sinsui";
        protected const string TimeLegendLayerName = "hanrei_time";
        protected const string HighestwlLegendLayerName = "hanrei_highestwl";
        protected const string DzoneLegendLayerName = "hanrei_dzone";

        protected const string SpeedLegendCaption = "流速＿凡例";
        protected const string DepthLegendCaption = "浸水深＿凡例";
        protected const string TimeLegendCaption = "浸水時間＿凡例";
        protected const string HighestwlLegendCaption = "基準水位＿凡例";
        protected const string DzoneLegendCaption = "危険区域＿凡例";

        protected static readonly int[] LegendTextColor = new int[] { 0xff, 0xff, 0xff };

        public DxfConverter(CancellationTokenSource cancel) : base(cancel) { }

        protected string GetDxfFolderName(string name)
        {
            return name + "_DXF";
        }

        /// <summary>
        /// Fills the creation and update placeholders of the header template with the same Julian
        /// date for the current local time, so both stamps are identical.
        /// </summary>
        public string GetDxfHeader()
        {
            string s = data.dxfHed;
            double t = DXFfileWriter.DateTime2Julian(DateTime.Now);
            return s.Replace("{TDCREATE}", t.ToString()).Replace("{TDUPDATE}", t.ToString());
        }

        /// <summary>
        /// Layout: long1 moves right by LegendMargin before the caption and again before the rows.
        /// Each row then moves lat1 down by 0.00073, draws a square from (lat1, long1) to
        /// (lat1+0.00063, long1+0.00063), and places its label 0.00073 to the right of long1. The
        /// method returns 0.
        /// </summary>
        protected int hanreiDzoneDXFWirte(StreamWriter sw, ColorReader colorReader, double lat1, double long1)
        {
            var wdxf = new DXFfileWriter();

            RGBAColor color = new RGBAColor();
            color.Red = LegendTextColor[0];
            color.Green = LegendTextColor[1];
            color.Blue = LegendTextColor[2];

            long1 += LegendMargin;

            //凡例分類取得
            var cblist = colorReader.GetColorList().Where(c => !string.IsNullOrEmpty(c.Description)).ToList();

            wdxf.textWrite(sw, DzoneLegendLayerName, color, DzoneLegendCaption, LegendTextSize, lat1, long1);

            long1 += LegendMargin;

            // Only color entries with a non-empty Description reach this loop, and the Description
            // itself becomes the label text.
            for (int n = 0; n < cblist.Count; n++)
            {
                lat1 -= LegendMargin + LegendTextMargin;

                var cb = cblist[n];
                wdxf.solidWrite(sw, DzoneLegendLayerName, cb, lat1, long1, lat1 + LegendMargin, long1 + LegendMargin);

                //凡例のテキスト値
                string item = cblist[n].Description;
                item = DXFfileWriter.han2zen(item);

                wdxf.textWrite(sw, DzoneLegendLayerName, cb, item, LegendTextSize, lat1, long1 + LegendMargin + LegendTextMargin);
            }
            return 0;
        }

        /// <summary>
        /// Same layout as the danger-zone legend, but the labels are built from FromRange and
        /// ToRange instead of Description.
        /// </summary>
        protected int hanreiHighestwlDXFWirte(StreamWriter sw, ColorReader highestwlColorReader, double lat1, double long1)
        {
            var wdxf = new DXFfileWriter();

            RGBAColor color = new RGBAColor();
            color.Red = LegendTextColor[0];
            color.Green = LegendTextColor[1];
            color.Blue = LegendTextColor[2];

            long1 += LegendMargin;

            //凡例分類取得
            var cblist = highestwlColorReader.GetColorList();

            wdxf.textWrite(sw, HighestwlLegendLayerName, color, HighestwlLegendCaption, LegendTextSize, lat1, long1);

            long1 += LegendMargin;

            // The loop starts at index 1, so the first color entry gets no row here, unlike the
            // danger-zone legend.
            for (int n = 1; n < cblist.Count; n++)
            {
                lat1 -= LegendMargin + LegendTextMargin;

                var cb = cblist[n];
                wdxf.solidWrite(sw, HighestwlLegendLayerName, cb, lat1, long1, lat1 + LegendMargin, long1 + LegendMargin);

                string ltxt;
                // A ToRange of double.MaxValue marks the open top class and gets a "from ～" label.
                // Otherwise, 0.5 and 1.0 give "0.5～1.0ｍ" with one decimal place, before han2zen is
                // applied.
                if (cblist[n].ToRange == double.MaxValue) {
                    ltxt = cblist[n].FromRange.ToString("f1") + "ｍ～";
                }
                else {
                    ltxt = cblist[n].FromRange.ToString("f1") + "～" + cblist[n].ToRange.ToString("f1") + "ｍ";
                }

                ltxt = DXFfileWriter.han2zen(ltxt);

                wdxf.textWrite(sw, HighestwlLegendLayerName, cb, ltxt, LegendTextSize, lat1, long1 + LegendMargin + LegendTextMargin);
            }
            return 0;
        }

        protected int hanreiTimeDXFWirte(StreamWriter sw, ColorReader timeColorReader, double lat1, double long1)
        {
            var wdxf = new DXFfileWriter();

            RGBAColor color = new RGBAColor();
            color.Red = LegendTextColor[0];
            color.Green = LegendTextColor[1];
            color.Blue = LegendTextColor[2];

            long1 += LegendMargin;

            //凡例分類取得
            var cblist = timeColorReader.GetColorList();

            wdxf.textWrite(sw, TimeLegendLayerName, color, TimeLegendCaption, LegendTextSize, lat1, long1);

            long1 += LegendMargin;

            for (int n = 1; n < cblist.Count; n++)
            {
                lat1 -= LegendMargin + LegendTextMargin;

                var cb = cblist[n];
                wdxf.solidWrite(sw, TimeLegendLayerName, cb, lat1, long1, lat1 + LegendMargin, long1 + LegendMargin);

                string ltxt;
                // Minutes use default number formatting rather than one decimal place, so 30 and
                // 60 give "30～60分" and an open top class gives "30分～".
                if (cblist[n].ToRange == double.MaxValue) {
                    ltxt = cblist[n].FromRange.ToString() + "分～";
                }
                else {
                    ltxt = cblist[n].FromRange.ToString() + "～" + cblist[n].ToRange.ToString() + "分";
                }

                ltxt = DXFfileWriter.han2zen(ltxt);

                wdxf.textWrite(sw, TimeLegendLayerName, cb, ltxt, LegendTextSize, lat1, long1 + LegendMargin + LegendTextMargin);
            }
            return 0;
        }
    }
}
