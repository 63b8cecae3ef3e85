/*
 * Turns contour polylines into KML in three layouts. ConvertKmlMaxAll and ConvertKmlHighestwl
 * write line placemarks grouped by attribute value and styled by color rank. ConvertKmlDzone
 * writes placemarks grouped by the color table's described entries. ConvertKMLWithImage writes a
 * KML that references a rendered PNG together with its north, south, east and west bounds. Except
 * for ConvertKMLWithImage, the public entry points build the color reader once, loop over every
 * contour file found from the input path and write each output into the KML path's folder under
 * the contour file's name. They return -1 on the first read failure and 0 otherwise, and they
 * record written files in OutputFiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using SinsuiCore.Config;
using Placemark = KmlLib.Node.Placemark;
using LineString = KmlLib.Node.LineString;
using Coodinate = KmlLib.Node.Coodinate;

namespace SinsuiCore.Converter.Contour
{
    public class Contour2KML : KmlConverter
    {
        public Contour2KML(CancellationTokenSource cancel)
            : base(cancel)
        { }

        /// <summary>
        ///     Polyfileを読み込み、読み込んだデータから全属性のKMLを出力する
        /// </summary>
        /// <param name="contourFile">読み込むファイル名</param>
        /// <param name="kmlFile">変換後のKML名</param>
        /// <param name="fileIdentifier">タイトルに使用するファイル名表記</param>
        /// <param name="mode">海岸線：Kaigansen、最大水深：MaxDepth、区画最大水位：DzoneMaxWL、全ケース：AllCase、基準水面上最大水位上昇量：Over、基準水面下上昇量：Under、基準水面上最大水位上昇量基準水面下最大水位上昇量(H):OverMaxwlAndUnderMaxwlH、基準水面下最大水位上昇量(L):UnderMaxwlL、到達時間渦操作:SoSa</param>
        public int ConvertKmlMaxAll(string contourFile, string kmlFile, string colorFile, string fileIdentifier, ConvertMode mode)
        {
            NotifyProgress(contourFile, 0);

            //変換用データを作成
            KmlConverter.DataProperty property = new KmlConverter.DataProperty
            {
                Attr = GetAttr(mode),
                Unit = GetUnit(mode),
                DataName = GetDataName(mode),
                ColReader = ReadColor(colorFile),
            };

            if (property.ColReader == null)
                return -1;

            // The mode's unit is copied onto the shared color reader once, before any contour file
            // is converted with it.
            property.ColReader.Unit = property.Unit;

            foreach (string polyfile in GetContourFiles(contourFile))
            {
                // The output name is the KML path's folder plus the contour file's base name, with
                // no extension added here; kmlFile out\a.kml and contour c1.txt give out\c1.
                string directory = Path.GetDirectoryName(kmlFile);
                string fileName = Path.GetFileNameWithoutExtension(polyfile);
                string outputFileName = Path.Combine(directory, fileName);

                // The first failing contour file stops the loop with -1; files converted before it
                // stay written and listed.
                if (ConvertKmlMaxAll(polyfile, outputFileName, fileIdentifier, property) != 0)
                    return -1;
            }
            
            NotifyProgress(null, 100);
            return 0;
        }

        /// <summary>
        ///     Polyfileを読み込み、読み込んだデータから全属性のKMLを出力する
        /// </summary>
        /// <param name="contourFile">読み込むファイル名</param>
        /// <param name="kmlfile">変換後のKML名</param>
        /// <param name="fileIdentifier">タイトルに使用するファイル名表記</param>
        /// <param name="prop">出力データ属性</param>
        private int ConvertKmlMaxAll(string contourFile, string kmlfile, string fileIdentifier, KmlConverter.DataProperty prop)
        {
            var plList = ReadContour(contourFile);
            if (plList == null)
                return -1;

            NotifyProgress(contourFile, 30);

            int k = 0;

            //ファイルのタイトル
            string title = GetKmlTitle(fileIdentifier, prop.DataName, MaxAllContourName);

            //kml作成
            CreateKml(title, prop);
            // Polylines are grouped by their exact Attr string, so "1" and "1.0" become separate
            // groups and placemarks even if they map to the same color.
            IEnumerable<string> attrList = plList.Select(p => p.Attr).Distinct();

            using (var writer = new KmlLib.Writer.KmlWriter(kmlfile))
            {
                writer.Create(title, GetStyles(prop));

                foreach (var attr in attrList)
                {
                    ConfirmCancel();

                    // Progress spans 30 to 90 across the groups; with 4 groups it reports 30, 45,
                    // 60 and 75, one before each group.
                    NotifyProgress(contourFile, 30 + (int)(k++ / (double)attrList.Count() * 60));

                    // Each group holds at least one polyline, which Contour2Placemark relies on
                    // when it reads the first one's Attr.
                    List<PolyLine> pl = plList.Where(p => p.Attr == attr).ToList();
                    var placemark = Contour2Placemark(pl, prop, Path.GetFileName(contourFile));
                    // A null placemark means the group's value falls outside the color table's
                    // range, and nothing is written for it.
                    if (placemark != null)
                        writer.WritePlacemark(placemark);
                }
            }
            // The file is listed only after the writer is disposed, even if every group was
            // skipped.
            OutputFiles.Add(kmlfile);

            NotifyProgress(null, 100);
            return 0;
        }

        /// <summary>
        /// Groups polylines by color rank instead of by attribute value. It writes one placemark
        /// per color entry that has a description, and one output per contour file found from the
        /// input path.
        /// </summary>
        public int ConvertKmlDzone(string contourFile, string kmlfile, string colorfile, string fileIdentifier)
        {
            NotifyProgress(contourFile, 0);

            ConvertMode mode = ConvertMode.Dzone;
            KmlConverter.DataProperty prop = new KmlConverter.DataProperty
            {
                Attr = GetAttr(mode),
                DataName = GetDataName(mode),
                ColReader = ReadColor(colorfile),
            };

            NotifyProgress(contourFile, 10);
            if (prop.ColReader == null)
                return -1;

            foreach (var polyfile in GetContourFiles(contourFile))
            {
                string directory = Path.GetDirectoryName(kmlfile);
                string fileName = Path.GetFileNameWithoutExtension(polyfile);
                string outputFileName = Path.Combine(directory, fileName);

                var plList = ReadContour(polyfile);
                if (plList == null)
                    return -1;

                NotifyProgress(polyfile, 30);
                ConfirmCancel();

                int k = 0;
                // Only entries with a non-empty Description become placemarks and styles, but each
                // keeps its original list index as Rank so it can be matched against getRank; a
                // described entry at index 3 collects the polylines whose value ranks 3.
                var rects = prop.ColReader.GetColorList()
                    .Select((c, i) => new { Col = c, Rank = i })
                    .Where(c => !string.IsNullOrEmpty(c.Col.Description))
                    .ToList();

                // Every polyline's Attr is parsed and ranked once here, before the per-entry loop;
                // polylines whose rank belongs to an undescribed entry end up in no placemark.
                var plRanks = plList.Select(p => new
                {
                    Rank = prop.ColReader.getRank(double.Parse(p.Attr)),
                    Polygon = p
                }).ToList();

                List<Placemark> pmList = new List<Placemark>();
                foreach (var rect in rects)
                {
                    NotifyProgress(polyfile, 30 + (int)(k++ / (double)rects.Count() * 60));

                    // StyleUrl is the entry's Description, drawn from the same entries that
                    // GetDzoneStyle turns into the file's styles below.
                    var polygon = new Placemark
                    {
                        Name = rect.Col.Description,
                        StyleUrl = rect.Col.Description
                    };

                    var polys = plRanks.Where(p => p.Rank == rect.Rank).Select(p => p.Polygon).ToList();
                    polygon.LineStrings = polys.Select(p =>
                        new LineString
                        {
                            Coodinates = p.Points.Select(point => new Coodinate 
                            { Longitude = point.X, Latitude = point.Y }).ToList()
                        }).ToList();

                    // An entry with no matching polylines still adds a placemark, with an empty
                    // line list.
                    pmList.Add(polygon);
                }

                ConfirmCancel();

                string title = $"{fileIdentifier}({prop.DataName + "コンター"})";
                // All placemarks are built in memory first and written in one call after the
                // header and styles.
                using (var writer = new KmlLib.Writer.KmlWriter(outputFileName))
                {
                    var styles = rects.Select(c => GetDzoneStyle(c.Col)).ToList();
                    writer.Create(title, styles);
                    writer.WritePlacemarks(pmList);
                }
                OutputFiles.Add(outputFileName);
            }

            NotifyProgress(null, 100);
            return 0;
        }

        /// <summary>
        /// Follows the same flow as ConvertKmlMaxAll with the Highestwl mode, except that no
        /// starting progress is reported here.
        /// </summary>
        public int ConvertKmlHighestwl(string contourFile, string kmlfile, string colorfile, string fileIdentifier)
        {
            KmlConverter.DataProperty prop = new KmlConverter.DataProperty
            {
                Attr = GetAttr(ConvertMode.Highestwl),
                Unit = GetUnit(ConvertMode.Highestwl),
                DataName = GetDataName(ConvertMode.Highestwl),
                ColReader = ReadColor(colorfile),
            };
            if (prop.ColReader == null)
                return -1;
            prop.ColReader.Unit = prop.Unit;

            foreach (string polyfile in GetContourFiles(contourFile))
            {
                string directory = Path.GetDirectoryName(kmlfile);
                string fileName = Path.GetFileNameWithoutExtension(polyfile);
                string outputFileName = Path.Combine(directory, fileName);

                // The first failing contour file returns -1; no final 100 percent is reported by
                // this loop, though each file's step reports it.
                if (ConvertKmlHighestwl(polyfile, outputFileName, colorfile, fileIdentifier, prop) != 0)
                    return -1;
            }
            return 0;
        }

        protected int ConvertKmlHighestwl(string contourFile, string kmlfile, string colorfile, string fileIdentifier, DataProperty prop)
        {
            var plList = ReadContour(contourFile);
            if (plList == null)
                return -1;

            NotifyProgress(contourFile, 30);

            int k = 0;

            //ファイルのタイトル
            string title = GetKmlTitle(fileIdentifier, "基準水位", "コンター");

            //kml作成
            CreateKml(title, prop);
            // The title uses fixed data-name and suffix strings rather than prop.DataName; groups
            // are again keyed by exact Attr strings.
            IEnumerable<string> attrList = plList.Select(p => p.Attr).Distinct();

            using (var writer = new KmlLib.Writer.KmlWriter(kmlfile))
            {
                writer.Create(title, GetStyles(prop));

                foreach (var attr in attrList)
                {
                    ConfirmCancel();

                    NotifyProgress(contourFile, 30 + (int)(k++ / (double)attrList.Count() * 60));

                    List<PolyLine> pl = plList.Where(p => p.Attr == attr).ToList();
                    var placemark = Contour2Placemark(pl, prop, Path.GetFileName(contourFile));
                    if (placemark != null)
                        writer.WritePlacemark(placemark);
                }
            }
            OutputFiles.Add(kmlfile);

            NotifyProgress(null, 100);
            return 0;
        }

        /// <summary>
        /// PolyLine型をPlacemark型に変換
        /// </summary>
        /// <param name="polys">PolyLine型</param>
        /// <param name="prop">出力データ属性</param>
        /// <param name="description">説明</param>
        /// <returns></returns>
        private Placemark Contour2Placemark(List<PolyLine> polys, DataProperty prop, string description)
        {
            // Callers pass polylines that share one Attr, so the first one's parsed value ranks
            // the whole group.
            double x = double.Parse(polys.First().Attr);
            int rank = prop.ColReader.getRank(x);
            var rectangle = prop.ColReader.GetColorList()[rank];

            //範囲外の場合は除外
            if (prop.ColReader.IsOutOfRange(rank))
                return null;

            var placemark = new Placemark
            {
                Name = rectangle.Name,
                Description = description,
                StyleUrl = CreateStyleName(prop.Attr, rectangle),
                LineStrings = new List<LineString>(),
            };

            // Each polyline becomes its own LineString, keeping its point order, with X written as
            // longitude and Y as latitude.
            foreach (var p in polys)
            {
                LineString line = new LineString
                {
                    Coodinates = p.Points.Select(point => new Coodinate
                    {
                        Longitude = point.X,
                        Latitude = point.Y
                    }).ToList(),
                };
                placemark.LineStrings.Add(line);
            }

            return placemark;
        }

        /// <summary>
        /// Creates the target folder when it is missing, then saves with the save type from the
        /// shared KML configuration.
        /// </summary>
        protected void SaveKml(string filePath, KmlLib.Kml kml)
        {
            var outputDirectory = Path.GetDirectoryName(filePath);
            if (Directory.Exists(outputDirectory) == false)
                Directory.CreateDirectory(outputDirectory);

            kml.Save(filePath, SinsuiConfig.Instance.Kml.SaveType);
        }
        //*******************************************************************
        //処理概要：KML変換
        //*******************************************************************
        public int ConvertKMLWithImage(string contourfilename, string kmlfilename, string contourcolorfilename, int imagesize)
        {
            try
            {
                // Reads one color table and one contour file and renders the PNG as kmlfilename
                // plus ImageExtension. It then writes kmlfilename plus Extension, pointing at that
                // PNG with the four bounds Contour2PNG computed; a -1 from either step is returned
                // unchanged.
                int ret = 0;
                //ファイル読み込み
                ColorReader colorReader = ReadColor(contourcolorfilename);
                if (colorReader == null)
                    return -1;

                List<PolyLine> plList = ReadContour(contourfilename);
                if (plList == null)
                    return -1;

                string pngfilename = kmlfilename + ImageExtension;

                //色を塗りつぶした図を作成
                double north = 0;
                double south = 0;
                double east = 0;
                double west = 0;
                // The bounds start at 0 but are overwritten inside Contour2PNG before use; the
                // image size comes from the caller, not from the KML configuration.
                ret = Contour2PNG(plList, colorReader, pngfilename, ref north, ref south, ref east, ref west, imagesize);
                if (ret == -1)
                {
                    return ret;
                }
                //塗りつぶしの図を可視化
                ret = KMLWriter.KmlfileWriter(kmlfilename + Extension, pngfilename, north, south, east, west);
                if (ret == -1)
                {
                    return ret;
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return 0;       //正常終了
        }

        //---------------------------------------------------------
        //機能：PNGファイルを作成
        //---------------------------------------------------------
        //引数：   list         Linestring型の配列
        //         colorReader  色の設定用class       
        //         outFile      出力先pngファイル
        //戻り値： 0            成功
        //         -1           失敗
        //作成日：2014/10/23
        //---------------------------------------------------------
        private int Contour2PNG(List<PolyLine> list, ColorReader colorReader, string outFile, ref double north, ref double south, ref double east, ref double west, int imagesize)
        {
            int ret = 0;
            try
            {
                //出力ディレクトリがなかったら作る
                string dir = Path.GetDirectoryName(outFile);
                // An existing output file is removed first, with ReadOnly cleared because deleting
                // a read-only file fails; a missing folder is created instead.
                if (Directory.Exists(dir))
                {
                    FileInfo fi = new FileInfo(outFile);
                    if (fi.Exists)
                    {
                        if ((fi.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            // ReadOnly属性を解除する
                            fi.Attributes = FileAttributes.Normal;
                        }
                        fi.Delete();
                    }
                }
                else
                {
                    Directory.CreateDirectory(dir);
                }

                // 最大最少を決める
                north = double.MinValue;
                south = double.MaxValue;
                east = double.MinValue;
                west = double.MaxValue;
                // The extent covers every point of every polyline, with Y as north-south and X as
                // east-west; the values reach the caller through the ref parameters.
                foreach (PolyLine pl in list)
                {
                    foreach (dPoint point in pl.Points)
                    {
                        north = Math.Max(north, point.Y);
                        south = Math.Min(south, point.Y);
                        east = Math.Max(east, point.X);
                        west = Math.Min(west, point.X);
                    }
                }

                //倍率
                double ratio = Common.getBitmapRatio(north, south, east, west, imagesize);
                // A ratio of 0 from Common.getBitmapRatio stops rendering with -1 before any
                // bitmap is created.
                if (ratio == 0)
                {
                    ret = -1;
                    return ret;
                }

                //サイズ決める
                int width = 0;
                int height = 0;
                // Pixel sizes are the extent times the ratio, truncated; an east-west span of 0.2
                // at ratio 25000 gives an image 5000 pixels wide.
                width = (int)((east - west) * ratio);
                height = (int)((north - south) * ratio);

                //出力先のbitmap用意
                Bitmap outImg = new Bitmap(width, height);

                // 出力準備
                Graphics op = Graphics.FromImage(outImg);

                // foreach
                foreach (PolyLine pl in list)
                {
                    // 色
                    int alpha = 255;
                    int red = 0;
                    int green = 0;
                    int blue = 0;
                    // The stroke color, alpha included, comes from the color table entry for the
                    // polyline's parsed Attr.
                    RGBAColor color = colorReader.getColor(double.Parse(pl.Attr));
                    alpha = color.Alpha;
                    red = color.Red;
                    green = color.Green;
                    blue = color.Blue;

                    foreach (dPoint p in pl.Points)
                    {
                        // ペン
                        Pen pen = new Pen(Color.FromArgb(alpha, red, green, blue));
                        pen.Width = 5;

                        // 座標
                        Point[] points = new Point[pl.Points.Count];
                        // Points map to pixels measured from the west and south edges. Y is
                        // subtracted from height so north sits at the top row; a point on the
                        // south edge lands at y = height.
                        for (int i = 0; i < pl.Points.Count; i++)
                        {
                            //xが差
                            int tmp_x = (int)((pl.Points[i].X - west) * ratio);
                            //yが差
                            int tmp_y = height - (int)((pl.Points[i].Y - south) * ratio); ;

                            points[i] = new Point(tmp_x, tmp_y);

                        }

                        // 描画
                        op.DrawLines(pen, points);
                    }
                }

                // 解放
                try
                {
                    outImg.Save(outFile, ImageFormat.Png);
                }
                catch (Exception e)
                {
                    throw e;
                }
                op.Dispose();
                outImg.Dispose();
            }
            catch (Exception e)
            {
                throw e;
            }
            return ret;
        }
    }
}
