using System.Collections.Generic;
using System.IO;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;

namespace SinsuiCore.BuisinessLogic.Files
{
    public class CsvDzoneFile : CsvFile
    {
        /// <summary>
        /// Static and not readonly, so an assignment changes the name for every instance.
        /// </summary>
        public static string FileName = "DZONE.CSV";
        protected class LineMeshCountHeaderDefine : BaseLineDefine
        {
            public LineMeshCountHeaderDefine()
            {
                LineInfo = new CsvLine(0, 1);
            }
        }

        protected class LineMeshCountDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineMeshCountDefine()
            {
                LineInfo = new CsvLine(1, Col);
            }

            public class ColDefine : BaseColDefine
            {
                public CsvColumn DzoneMeshCount = new CsvColumnInt(0, 1, null, 0);
            }
        }

        protected class LineMeshDataHeaderDefine : BaseLineDefine
        {
            public LineMeshDataHeaderDefine()
            {
                LineInfo = new CsvLine(2, 10);
            }
        }

        protected class LineMeshDataDefine : BaseLineDefine
        {
            public ColDefine Col = new ColDefine();

            public LineMeshDataDefine()
            {
                LineInfo = new CsvLine(3, Col);
            }

            public class ColDefine : BaseColDefine
            {
                /// <summary>
                /// Column 0 is the mesh code and column 1 the zone type; columns 2 to 9 are
                /// longitude/latitude pairs for corner points P1 to P4.
                /// </summary>
                public CsvColumn MeshCode = new CsvColumnMeshCode(0);
                public CsvColumn ZoneType = new CsvColumnInt(1);
                public CsvColumn P1Lon = new CsvColumnLongitude(2);
                public CsvColumn P1Lat = new CsvColumnLatitude(3);
                public CsvColumn P2Lon = new CsvColumnLongitude(4);
                public CsvColumn P2Lat = new CsvColumnLatitude(5);
                public CsvColumn P3Lon = new CsvColumnLongitude(6);
                public CsvColumn P3Lat = new CsvColumnLatitude(7);
                public CsvColumn P4Lon = new CsvColumnLongitude(8);
                public CsvColumn P4Lat = new CsvColumnLatitude(9);
            }
        }

        protected LineMeshCountHeaderDefine LineMeshCountHeader = new LineMeshCountHeaderDefine();
        protected LineMeshCountDefine LineMeshCount = new LineMeshCountDefine();
        protected LineMeshDataHeaderDefine LineMeshDataHeader = new LineMeshDataHeaderDefine();
        protected LineMeshDataDefine LineMeshData = new LineMeshDataDefine();

        /// <summary>
        /// Every subclass reports Dzone, so AppendRepresentMeshcode registers all of their
        /// representative mesh codes under the same type.
        /// </summary>
        protected override GlobalValue.CsvTypes CsvType
        {
            get
            {
                return GlobalValue.CsvTypes.Dzone;
            }
        }

        /// <summary>
        /// Subclasses override this with the flag bits allowed in ZoneType; Mask enumerates the
        /// array, so an override must return a non-null array.
        /// </summary>
        public virtual ushort[] FlagMasks
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// ORs all flag bits together: {1, 2, 4, 8} gives 15, {128, 256, 512} gives 896 (0x380),
        /// and an empty array gives 0.
        /// </summary>
        public ushort Mask
        {
            get
            {
                ushort ret = 0;
                foreach (ushort mask in FlagMasks)
                {
                    ret |= mask;
                }
                return ret;
            }
        }

        /// <summary>
        /// Space-separated flag names that subclasses give alongside FlagMasks.
        /// </summary>
        public virtual string FlagMeanings
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Passed to CorrectCsvLine with each row that passes both the column check and the
        /// four-corner check; this class does not add to it directly.
        /// </summary>
        public List<DzoneMeshEntity> MeshEntities { get; set; } = new List<DzoneMeshEntity>();

        private int dataCount = 0;
        /// <summary>
        /// Number of lines handled as mesh rows, counted whether or not they pass.
        /// </summary>
        private int dataLineCount = 0;

        protected override int DataLineNo
        {
            get
            {
                return LineMeshData.LineInfo.LineNo;
            }
        }

        /// <summary>
        /// Field initializers and the base constructor run before this body. The virtual Mask call
        /// reaches the subclass's FlagMasks override, so the ZoneType column gets that subclass's
        /// combined bits. The cast holds because ZoneType is created as a CsvColumnInt.
        /// </summary>
        public CsvDzoneFile(string filePath) : base(filePath)
        {
            ((CsvColumnInt)LineMeshData.Col.ZoneType).Mask = Mask;
        }

        /// <summary>
        /// The counters are compared only after base.CheckFormatLines has gone through the reader.
        /// For example, a declared count of 5 with 4 mesh rows adds one NG result to the returned
        /// list.
        /// </summary>
        protected override List<FormatCheckResult> CheckFormatLines(StreamReader reader)
        {
            var ret = base.CheckFormatLines(reader);

            if (dataCount != dataLineCount)
            {
                ret.Add(new FormatCheckResult(ResultCode.NG, "危険区域等メッシュ数とメッシュデータ行数が一致しません。危険区域等メッシュ数、メッシュデータ行のいずれかを修正してください。"));
            }

            return ret;
        }

        protected override List<FormatCheckResult> CheckFormatLine(string[] cols)
        {
            if (currentLineNo == LineMeshCountHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineMeshCountHeader.LineInfo.ColCount);
            }
            else if (currentLineNo == LineMeshCount.LineInfo.LineNo)
            {
                // The count is parsed only when the check passes, so int.Parse sees a value the
                // DzoneMeshCount column accepted.
                var ret = CheckFormatLine(cols, LineMeshCount.LineInfo.ColCount, LineMeshCount.LineInfo.ColInfos);
                if (IsOk(ret))
                {
                    dataCount = int.Parse(cols[LineMeshCount.Col.DzoneMeshCount.ColumnNo]);
                }
                return ret;
            }
            else if (currentLineNo == LineMeshDataHeader.LineInfo.LineNo)
            {
                return CheckFormatLine(cols, LineMeshDataHeader.LineInfo.ColCount);
            }
            else
            {
                // Counted before the check, so malformed rows still count toward the comparison
                // with dataCount.
                dataLineCount++;
                var ret = CheckFormatLine(cols, LineMeshData.LineInfo.ColCount, LineMeshData.LineInfo.ColInfos);
                if (IsOk(ret))
                {
                    // Parsing with int.Parse and double.Parse relies on the column check above
                    // having passed.
                    var entity = DataLine2Entity<DzoneMeshEntity>(cols);
                    // A null result means the four corners passed; otherwise that result joins
                    // this line's results and the row is not passed to CorrectCsvLine.
                    var pointcheckres = CheckFourCorners(entity);
                    if (pointcheckres == null)
                    {
                        CorrectCsvLine(entity, MeshEntities);
                    }
                    else
                    {
                        ret.Add(pointcheckres);
                    }
                }
                return ret;
            }
        }

        protected override void AppendRepresentMeshcode(string meshcode)
        {
            GlobalValue.AddRepresentMeshcode(CsvType, meshcode);
        }

        /// <summary>
        /// Reads each value at its defined column position. For a T that DzoneMeshEntity cannot be
        /// cast to, the as cast returns null.
        /// </summary>
        protected override T DataLine2Entity<T>(string[] cols)
        {
            var ret = new DzoneMeshEntity
            {
                MeshCode = cols[LineMeshData.Col.MeshCode.ColumnNo],
                ZoneType = int.Parse(cols[LineMeshData.Col.ZoneType.ColumnNo]),
                P1Coordinate = new MeshLib.Entity.CoordinateEntity
                {
                    Lon = double.Parse(cols[LineMeshData.Col.P1Lon.ColumnNo]),
                    Lat = double.Parse(cols[LineMeshData.Col.P1Lat.ColumnNo])
                },
                P2Coordinate = new MeshLib.Entity.CoordinateEntity
                {
                    Lon = double.Parse(cols[LineMeshData.Col.P2Lon.ColumnNo]),
                    Lat = double.Parse(cols[LineMeshData.Col.P2Lat.ColumnNo])
                },
                P3Coordinate = new MeshLib.Entity.CoordinateEntity
                {
                    Lon = double.Parse(cols[LineMeshData.Col.P3Lon.ColumnNo]),
                    Lat = double.Parse(cols[LineMeshData.Col.P3Lat.ColumnNo])
                },
                P4Coordinate = new MeshLib.Entity.CoordinateEntity
                {
                    Lon = double.Parse(cols[LineMeshData.Col.P4Lon.ColumnNo]),
                    Lat = double.Parse(cols[LineMeshData.Col.P4Lat.ColumnNo])
                }
            };
            return ret as T;
        }
    }
}
