/*
 * Converts contour polyline files into DXF drawings. For each contour file found from the input
 * path, it reads the color table and the polylines, writes the header, one colored line per
 * consecutive point pair, a frame around the data's extent and a legend chosen by LegendType, then
 * the footer. Coordinates are written Y first, then X. Progress is reported at 0, 20, 40 and 100
 * percent, and each written file is added to OutputFiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using LegendLib;

namespace SinsuiCore.Converter.Contour
{
    public class Contour2DXF : DxfConverter
    {
        public string ContourLayerName = "horaku_contour";

        public Contour2DXF(CancellationTokenSource cancel)
            : base(cancel)
        { }

        /// <summary>
        /// Returns -1 as soon as the color table or a contour file cannot be read, leaving earlier
        /// outputs in place, and returns 0 otherwise.
        /// </summary>
        public int ConvertDxf(string contourFile, string dxfFile, string colorFile, LegendType type)
        {
            NotifyProgress(contourFile, 0);
            foreach (var polyPath in GetContourFiles(contourFile))
            {
                // The color table is read again for every contour file, and a failed read on any
                // pass ends the whole run.
                var colorReader = ReadColor(colorFile);
                if (colorReader == null)
                    return -1;

                NotifyProgress(polyPath, 20);
                var plList = ReadContour(polyPath);
                if (plList == null)
                    return -1;

                ConfirmCancel();

                NotifyProgress(polyPath, 40);
                // An empty contour file is skipped without output, and the remaining contour files
                // are still converted.
                if (plList.Any() != true)
                    continue; //データがない場合は変換を抜ける

                // Each output keeps the contour file's name but takes dxfFile's folder and
                // extension; for example, dxfFile out\a.dxf and contour in\c1.txt give out\c1.dxf.
                var directory = Path.GetDirectoryName(dxfFile);
                var fileName = Path.GetFileNameWithoutExtension(polyPath);
                var extension = Path.GetExtension(dxfFile);
                var output = Path.Combine(directory, fileName + extension);

                //出力先フォルダが存在しない場合は作成する
                if (Directory.Exists(directory) != true)
                    Directory.CreateDirectory(directory);

                using (var sw = new StreamWriter(output, false, enc))
                {
                    string dxfHeader = GetDxfHeader();
                    sw.Write(dxfHeader);
                    contourDXFWirte(sw, plList, colorReader, type);
                    sw.Write(data.dxfFut);
                }

                OutputFiles.Add(output);
            }

            NotifyProgress(contourFile, 100);
            return 0;
        }

        /// <summary>
        /// Draws each polyline as segments between consecutive points, in the color that its parsed
        /// Attr maps to, while tracking the extent: index 0 holds the Y bounds and index 1 the X
        /// bounds. The frame wraps that extent, and the legend starts at its top-right corner
        /// shifted by the top and right margins.
        /// </summary>
        private int contourDXFWirte(StreamWriter sw, List<PolyLine> plList, ColorReader colorReader, LegendType type)
        {
            double[] plmax = { 0, 0 };
            double[] plmin = { double.MaxValue, double.MaxValue };

            DXFfileWriter dxfWriter = new DXFfileWriter();

            foreach (PolyLine pl in plList)
            {
                RGBAColor color = colorReader.getColor(double.Parse(pl.Attr));
                for (int i = 0; i < pl.Points.Count; i++)
                {
                    // A polyline with n points yields n-1 segments; a single-point polyline draws
                    // nothing but still widens the extent.
                    if (i > 0)
                    {
                        dxfWriter.lineWrite(sw, ContourLayerName, color, pl.Points[i - 1].Y, pl.Points[i - 1].X, pl.Points[i].Y, pl.Points[i].X);
                    }

                    if (plmax[1] < pl.Points[i].X)
                        plmax[1] = pl.Points[i].X;
                    if (plmax[0] < pl.Points[i].Y)
                        plmax[0] = pl.Points[i].Y;

                    if (pl.Points[i].X < plmin[1])
                        plmin[1] = pl.Points[i].X;
                    if (pl.Points[i].Y < plmin[0])
                        plmin[0] = pl.Points[i].Y;
                }
            }

            //地図枠作成
            outlineDXFWrite(sw, plmin[0], plmin[1], plmax[0], plmax[1]);
            //凡例作成(最大水深)
            if (type == LegendType.dzone)
            {
                hanreiDzoneDXFWirte(sw, colorReader, plmax[0] + OutlineMargin[0], plmax[1] + OutlineMargin[1]);
            }
            else if (type == LegendType.highestwl)
            {
                hanreiHighestwlDXFWirte(sw, colorReader, plmax[0] + OutlineMargin[0], plmax[1] + OutlineMargin[1]);
            }
            else if (type == LegendType.time)
            {
                hanreiTimeDXFWirte(sw, colorReader, plmax[0] + OutlineMargin[0], plmax[1] + OutlineMargin[1]);
            }
            else
            {
                hanreiDXFWirte(sw, colorReader, plmax[0] + OutlineMargin[0], plmax[1] + OutlineMargin[1]);
            }

            return 0;
        }


        //地図の枠を描く(立ち上がり点は右下、経緯度９から地図枠を対角線とする四角を書く)
        private int outlineDXFWrite(StreamWriter sw, double lat1, double long1, double lat2, double long2)
        {
            //枠の大きさ調整
            lat1 -= OutlineMargin[2];	//下
            long1 -= OutlineMargin[3];	//左
            lat2 += OutlineMargin[0];	//上
            long2 += OutlineMargin[1];	//右

            DXFfileWriter dxfWriter = new DXFfileWriter();
            RGBAColor color = new RGBAColor();
            color.Red = OutlineColor[0];
            color.Green = OutlineColor[1];
            color.Blue = OutlineColor[2];

            // The four lines trace the enlarged rectangle clockwise from its top-left corner: top
            // edge, right edge down, bottom edge, then left edge up. OutlineMargin is read as top,
            // right, bottom and left.
            dxfWriter.lineWrite(sw, OutlineLayerName, color, lat2, long1, lat2, long2);
            dxfWriter.lineWrite(sw, OutlineLayerName, color, lat2, long2, lat1, long2);
            dxfWriter.lineWrite(sw, OutlineLayerName, color, lat1, long2, lat1, long1);
            dxfWriter.lineWrite(sw, OutlineLayerName, color, lat1, long1, lat2, long1);

            return 0;
        }

        //凡例を描く
        private int hanreiDXFWirte(StreamWriter sw, ColorReader colorReader, double lat1, double long1)
        {
            // Draws the default legend: a caption one square right of the given corner, then one
            // filled square and range label per color entry starting at index 1. Each row sits
            // 0.00063 + 0.0001 below the previous one, so the first square's lower edge is 0.00073
            // below the caption's latitude.
            List<ColorReader.ColorBox> List = colorReader.GetColorList();
            DXFfileWriter dxfWriter = new DXFfileWriter();
            RGBAColor fontColor = new RGBAColor();

            fontColor.Red = LegendTextColor[0];
            fontColor.Green = LegendTextColor[1];
            fontColor.Blue = LegendTextColor[2];

            //各樹は区画サイズ
            double squareSize = 0.00063;
            // The caption moves one square right; the squares move a second square right, and each
            // label sits one more square plus LegendTextMargin beyond.
            long1 += squareSize;
            dxfWriter.textWrite(sw, DepthLegendLayerName, fontColor, DepthLegendCaption, squareSize, lat1, long1);

            long1 += squareSize;
            for (int i = 1; i < List.Count; i++){	// (1)が先頭
                lat1 -= squareSize + 0.0001;
                RGBAColor color = List[i];
                dxfWriter.solidWrite(sw, DepthLegendLayerName, color, lat1, long1, lat1 + squareSize, long1 + squareSize);

                string rengestr;
                // An entry whose upper bound is double.MaxValue is open-ended, so only its lower
                // bound is shown, with one decimal place; before han2zen, 5 gives "5.0ｍ～" while
                // 0.5 to 1 gives "0.5～1.0ｍ".
                if (List[i].ToRange == double.MaxValue){
                    rengestr = List[i].FromRange.ToString("f1") + "ｍ～";
                }else{
                    rengestr = List[i].FromRange.ToString("f1") + "～" + List[i].ToRange.ToString("f1") + "ｍ";
                }

                rengestr = DXFfileWriter.han2zen(rengestr);

                // The label is drawn in the same color as its square, not in the caption's
                // LegendTextColor.
                dxfWriter.textWrite(sw, DepthLegendLayerName, color, rengestr, squareSize, lat1, long1 + squareSize + LegendTextMargin);
            }

            return 0;
        }
    }
}
