/*
 * Writes KML files that lay PNG images over latitude/longitude boxes as ground overlays, either a
 * single image or a time-ordered series. Both entry points first check that every image file
 * exists and return -1 without opening the KML if one is missing. Otherwise they create or
 * overwrite the KML as UTF-8, write the document wrapper, and return 0. The series form passes the
 * overlays to kmldatawrite, which gives each image a time span running up to the next image's
 * time.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;


namespace SinsuiCore.Converter
{
    class KMLWriter
    {
        static public int KmlfileWriter(string kmlfilename, string pngfilename,
            double north, double south, double east, double west)
        {
            try
            {
                //画像ファイルの存在チェック
                if (!File.Exists(pngfilename))
                {
                    // Returning before the StreamWriter is created leaves any existing KML of that
                    // name as it was.
                    return (-1);
                }


                //"\\"の右側の部分を取る
                string pngfileName = pngfilename.Substring(pngfilename.LastIndexOf('\\') + 1);



                //KMLファイルの書き込み
                StreamWriter sw = new StreamWriter(kmlfilename, false, Encoding.UTF8);
                // The href uses only the text after the last backslash, prefixed with ./, so the
                // image is resolved relative to the KML's folder and must sit beside it. A path
                // that uses only forward slashes is kept whole.
                sw.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                sw.WriteLine("<kml xmlns=\"http://earth.google.com/kml/2.0\"><Document>");
                sw.WriteLine("<GroundOverlay>");
                sw.WriteLine("<Icon>");
                sw.WriteLine("<href>./" + pngfileName + "</href>");
                sw.WriteLine("</Icon>");
                sw.WriteLine("<LatLonBox>");
                // The four bounds are written as given. KML reads them as degrees, with north
                // above south and east beyond west.
                sw.WriteLine("<north>" + north + "</north>");
                sw.WriteLine("<south>" + south + "</south>");
                sw.WriteLine("<east>" + east + "</east>");
                sw.WriteLine("<west>" + west + "</west>");
                sw.WriteLine("</LatLonBox>");
                sw.WriteLine("</GroundOverlay>");
                sw.WriteLine("</Document></kml>");
                // Close flushes the buffered text, so the file is complete only after this call.
                sw.Close();
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return (0);
        }

        /// <summary>
        /// Series form: every image in klist must exist before anything is written. An empty list
        /// produces a KML that contains only the document wrapper.
        /// </summary>
        static public int KmlfileWriter(string kmlfilename, List<kmldata> klist)
        {
            try
            {
                //画像ファイルの存在チェック
                foreach (kmldata k in klist)
                {
                    if (!File.Exists(k.pngfilename))
                    {
                        return (-1);
                    }

                }

                //KMLファイルの書き込み
                StreamWriter sw = new StreamWriter(kmlfilename, false, Encoding.UTF8);
                sw.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
                sw.WriteLine("<kml xmlns=\"http://earth.google.com/kml/2.0\"><Document>");

                // Overlays are written in list order, and that order also drives the time spans
                // that kmldatawrite computes.
                kmldatawrite(sw, klist);
                sw.WriteLine("</Document></kml>");
                sw.Close();
            }
            catch (Exception ex)
            {

                throw ex;
            }

            return (0);

        }
        static private void kmldatawrite(StreamWriter sw, List<kmldata> kl)
        {
            for (int i = 0; i < kl.Count; i++)
            {
                kmldata kmd = kl[i];
                int tim;
                // Each overlay lasts until the next entry's time, and the last one gets a fixed
                // length of 10. Example: times 0, 30 and 60 give the spans 0–30, 30–60 and 60–70.
                // The list must be in ascending time order; otherwise tim turns negative and end
                // comes before begin.
                if (i + 1 < kl.Count)
                {
                    tim = kl[i + 1].time - kmd.time;
                }
                else
                {
                    tim = 10;
                }

                sw.WriteLine("<GroundOverlay>");
                sw.WriteLine("<TimeSpan>");
                // begin and end hold the raw integer times, not formatted dates.
                sw.WriteLine("<begin>" + kmd.time + "</begin>");
                sw.WriteLine("<end>" + (kmd.time + tim) + "</end>");
                sw.WriteLine("</TimeSpan>");
                sw.WriteLine("<Icon>");
                // Path.GetFileName drops the folder, so images must sit next to the KML to match
                // the ./ relative reference.
                sw.WriteLine("<href>./" + Path.GetFileName(kmd.pngfilename) + "</href>");
                sw.WriteLine("</Icon>");
                sw.WriteLine("<LatLonBox>");
                sw.WriteLine("<north>" + kmd.north + "</north>");
                sw.WriteLine("<south>" + kmd.south + "</south>");
                sw.WriteLine("<east>" + kmd.east + "</east>");
                sw.WriteLine("<west>" + kmd.west + "</west>");
                sw.WriteLine("</LatLonBox>");
                sw.WriteLine("</GroundOverlay>");
            }
        }

        /// <summary>
        /// Plain holder for one overlay: the image path, an integer time, and the four box edges,
        /// all as public fields.
        /// </summary>
        public class kmldata
        {
            public string pngfilename;
            public int time;
            public double north;
            public double south;
            public double east;
            public double west;
        }
    }


}
