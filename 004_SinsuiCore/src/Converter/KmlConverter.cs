/*
 * Provides shared helpers for KML converters: per-mode attribute names, labels and units, folder
 * and title names, and a Kml document skeleton. The skeleton's style list has one entry for each
 * in-range colour of a ColorReader. Each style comes from the virtual GetStyle, which returns null
 * here, so a derived class must override it for Styles to hold real entries. DataProperty bundles
 * the settings these helpers read: the attribute prefix, unit, label, value selectors and colour
 * reader.
 */
using ColorReader;
using KmlLib;
using KmlLib.Node;
using LoggerLib;
using MeshReader;
using System;
using System.Collections.Generic;
using System.Linq;
using SinsuiCore.BuisinessLogic;
using System.Threading;

namespace SinsuiCore.Converter
{
    public class KmlConverter : Converter
    {
        protected const string Extension = ".kml";
        protected const string ImageExtension = ".png";

        protected const string MaxAllName = "最大包絡";
        protected const string MaxAllContourName = "最大包絡コンター";

        public KmlConverter(CancellationTokenSource cancel) : base(cancel) { }

        protected string GetKmlFolderName(string name)
        {
            // Example: "flood" becomes "flood_KML".
            return name + "_KML";
        }

        protected string GetKmlTitle(string id, string dataName, string dataType)
        {
            // Example: id "A", dataName "浸水深" and dataType "max" give "A(浸水深_max)". A null or
            // empty dataType drops the suffix, giving "A(浸水深)".
            if (string.IsNullOrEmpty(dataType))
            {
                return $"{id}({dataName})";
            }
            else
            {
                return $"{id}({dataName}_{dataType})";
            }
        }

        protected string GetAttr(ConvertMode mode)
        {
            // Returns the enum member name; for example, ConvertMode.Depth gives "Depth".
            return mode.ToString();
        }

        protected string GetUnit(ConvertMode mode)
        {
            // Only Depth, Time and Highestwl have a unit. Speed, Dzone and any other mode get an
            // empty string.
            switch (mode)
            {
                case ConvertMode.Depth: return "m";
                case ConvertMode.Time: return "分";
                case ConvertMode.Highestwl: return "m";
                default: return string.Empty;
            }
        }

        protected string GetDataName(ConvertMode mode)
        {
            // Any mode not listed here gets an empty label.
            switch (mode)
            {
                case ConvertMode.Depth: return "浸水深";
                case ConvertMode.Speed: return "流速";
                case ConvertMode.Time: return "浸水時間";
                case ConvertMode.Dzone: return "危険区域";
                case ConvertMode.Highestwl: return "基準水位";
                default: return string.Empty;
            }
        }

        protected Kml CreateKml(string name, DataProperty prop)
        {
            // Colours flagged IsOutOfRange are skipped, and each remaining colour becomes one
            // style through GetStyle with prop.Attr. Placemarks starts empty for the caller to
            // fill.
            return new Kml
            {
                kml = new KmlNode
                {
                    Doc = new Document
                    {
                        Name = name,
                        Styles = prop.ColReader.GetColorList().Where(c => !c.IsOutOfRange).Select(c => GetStyle(c, prop.Attr)).ToList(),
                        Placemarks = new List<Placemark>(),
                    }
                }
            };
        }

        protected List<Style> GetStyles(DataProperty prop)
        {
            // Runs the same query as the Styles list in CreateKml, for callers that need the
            // styles without building a new document.
            return prop.ColReader.GetColorList().Where(c => !c.IsOutOfRange).Select(c => GetStyle(c, prop.Attr)).ToList();
        }

        protected virtual Style GetStyle(ColorBox color, string attr)
        {
            // The base version returns null. Without an override, every entry in both style lists
            // is null.
            return null;
        }

        protected string CreateStyleName(string attr, ColorBox color)
        {
            // Example: attr "Depth" and a colour with Id 3 give "Depth_3".
            return $"{attr}_{color.Id}";
        }

        protected class DataProperty
        {
            public string Attr { get; set; }
            public string Unit { get; set; }
            public string DataName { get; set; }
            public Func<MeshData, double> ValueSelector { get; set; }
            /// <summary>
            /// A second selector that reads the value from a DepthMeshEntity, where ValueSelector
            /// reads it from a MeshData.
            /// </summary>
            public Func<SinsuiCore.BuisinessLogic.Entities.DepthMeshEntity, double> ValueSelector2 { get; set; }
            public ColorReader.ColorReader ColReader { get; set; }
        }
    }
}
