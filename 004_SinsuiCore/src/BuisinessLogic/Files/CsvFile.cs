/*
 * Reads and format-checks comma-separated files in code page 932 (Shift_JIS), as the base for the
 * concrete CSV types. Reading is stateful: Open creates the stream and reader, ReadLine advances
 * currentLineNo and skips lines before DataLineNo, and Close releases both. Checking is a separate
 * path: CheckFormatFile verifies the encoding, then CheckFormatLines passes each split line to the
 * subclass's CheckFormatLine, which reads currentLineNo to choose a line definition. Accepted mesh
 * rows can be gathered into FormatCheckMeshEntities, where CheckAllFourCorners compares corners
 * shared with neighbouring meshes, and each accepted row registers a representative mesh code in
 * GlobalValue.
 */
using Hnx8.ReadJEnc;
using MeshLib;
using MeshLib.Entity;
using SinsuiCore.Common;
using SinsuiCore.Utility;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using static MeshLib.Entity.MeshEntity;

namespace SinsuiCore.BuisinessLogic.Files {
    public class CsvFile : FileBase {

        public const string Extension = ".CSV";

        /// <summary>
        /// Owned by Open and Close. Both stay null between those calls, so ReadLine only works
        /// after Open.
        /// </summary>
        protected FileStream stream = null;
        protected StreamReader reader = null;
        /// <summary>
        /// Zero-based index of the line last read. It is shared by the ReadLine path and the
        /// format-check path, and subclasses read it to tell header lines from data lines.
        /// </summary>
        protected int currentLineNo = -1;
        protected string currentLineValue = string.Empty;

        /// <summary>
        /// Filled by CorrectCsvLineFormatCheckMeshEntities during a check. CheckFormatFile clears
        /// it once the results are built.
        /// </summary>
        protected List<FormatCheckMeshEntity> FormatCheckMeshEntities = new List<FormatCheckMeshEntity>();

        /// <summary>
        /// Key under which representative mesh codes are registered. The base value is None, and
        /// subclasses override it.
        /// </summary>
        protected virtual GlobalValue.CsvTypes CsvType
        {
            get { return GlobalValue.CsvTypes.None; }
        }

        protected static Encoding Enc
        {
            get { return Encoding.GetEncoding(932); }
        }

        protected static char Delimiter
        {
            get { return ','; }
        }

        /// <summary>
        /// Zero-based index of the first data line. ReadLine silently skips every line before it.
        /// </summary>
        protected virtual int DataLineNo { get { return 0; } }

        public CsvFile(string filePath)
            : base(filePath) {
        }

        public class BaseLineDefine {
            public CsvLine LineInfo;
        }

        public class BaseColDefine {

            /// <summary>
            /// Collects public fields holding a CsvColumn through reflection, so the list follows
            /// GetFields order, not column order. CheckFormatLine therefore looks each column up by
            /// ColumnNo.
            /// </summary>
            public List<CsvColumn> GetCols() {
                return GetType().GetFields().Where(f => f.GetValue(this) is CsvColumn)
                    .Select(f => (CsvColumn)f.GetValue(this)).ToList();
            }
        }

        protected bool IsFileSJIS(string filePath) {
            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read)) {
                // Only the first 4096 bytes are examined. Detection is further narrowed to the
                // first line, up to and including its first '\n'. If no newline is found, the
                // whole read buffer is used.
                byte[] buffer = new byte[4096];
                int bufferCnt = fileStream.Read(buffer, 0, buffer.Length);

                int colCnt = bufferCnt;
                for (int i = 0; i < bufferCnt; i++) {
                    if (buffer[i] == '\n') {
                        colCnt = i + 1;
                        break;
                    }
                }

                string charSet = null;
                // The file counts as SJIS only when the detected encoding has the same code page
                // as Enc.
                var jpEnc = ReadJEnc.JP.GetEncoding(buffer, colCnt, out charSet);
                if (jpEnc.CodePage == Enc.CodePage) {
                    return true;
                }
            }

            return false;
        }

        public void Open() {
            stream = File.OpenRead(currentFilePath);
            reader = new StreamReader(stream, Enc);
            // Starting at -1 makes the first ReadLine increment land on 0, which matches the
            // zero-based DataLineNo.
            currentLineNo = -1;
        }

        /// <summary>
        /// Each resource is nulled after disposal, so Close can be called again, or after a failed
        /// Open, without effect.
        /// </summary>
        public void Close() {
            if (reader != null) {
                reader.Close();
                reader.Dispose();
                reader = null;
            }
            if (stream != null) {
                stream.Close();
                stream.Dispose();
                stream = null;
            }
        }

        /// <summary>
        /// Returns the entity built from the next line at or after DataLineNo. It returns null at
        /// end of file. A line that DataLine2Entity turns into null also yields null, and looping
        /// callers treat that as the end.
        /// </summary>
        public T ReadLine<T>() where T : MeshEntity {
            while (reader.Peek() >= 0) {
                var line = reader.ReadLine();
                currentLineNo++;
                if (currentLineNo >= DataLineNo) {
                    var cols = GetColumns(line);
                    return DataLine2Entity<T>(cols);
                }
            }

            return default(T);
        }

        public override List<FormatCheckResult> CheckFormatFile(string filePath) {
            // The encoding check runs before any line is read. On failure, the single NG result
            // replaces all per-line results.
            if (!IsFileSJIS(currentFilePath)) {
                return new List<FormatCheckResult>() { 
                    new FormatCheckResult(ResultCode.NG, "ファイルがSJISではありません。")
                };
            }

            using (var reader = new StreamReader(filePath, Enc)) {
                List<FormatCheckResult> results = CheckFormatLines(reader);

                TestLog.Memory(FilePath);
                FormatCheckMeshEntities.Clear();
                // The collected mesh copies are dropped and a collection is forced once the whole
                // file has been checked.
                GC.Collect();

                return results;
            }
        }

        protected virtual List<FormatCheckResult> CheckFormatLines(StreamReader reader) {
            var ret = new List<FormatCheckResult>();

            // Line numbers here start at 0 and are incremented after each line. While
            // CheckFormatLine runs, currentLineNo is the zero-based index of the line being
            // checked.
            currentLineNo = 0;
            while (reader.Peek() >= 0) {
                currentLineValue = reader.ReadLine();
                var cols = GetColumns(currentLineValue);

                var results = CheckFormatLine(cols);
                // The results returned for a line are stamped with its index and raw text, so
                // messages can point back to the source line.
                results.ForEach(lr => {
                    lr.LineNo = currentLineNo;
                    lr.LineValue = currentLineValue;
                });
                ret.AddRange(results);

                currentLineNo++;
            }

            return ret;
        }

        /// <summary>
        /// Subclasses override this to pick the expected column count and column rules for the
        /// current line.
        /// </summary>
        protected virtual List<FormatCheckResult> CheckFormatLine(string[] cols) {
            return null;
        }

        /// <summary>
        /// Checks only the column count. Extra columns pass, because CheckColCount fails only when
        /// there are fewer columns than expected.
        /// </summary>
        protected List<FormatCheckResult> CheckFormatLine(string[] cols, int expectedColCount) {
            var ret = new List<FormatCheckResult>();

            var result = CheckColCount(cols, expectedColCount);
            if (result.Result != ResultCode.OK) {
                ret.Add(result);
            }

            return ret;
        }

        protected List<FormatCheckResult> CheckFormatLine(string[] cols, int expectedColCount, List<CsvColumn> colInfos) {
            var ret = new List<FormatCheckResult>();

            var result = CheckColCount(cols, expectedColCount);
            if (result.Result != ResultCode.OK) {
                ret.Add(result);
                // Stopping at a count failure ensures cols has at least expectedColCount entries
                // before any column is indexed below.
                return ret;
            }

            if(colInfos != null) {
                for(int i = 0; i < colInfos.Count; i++) {
                    // Skips definitions whose index is past both the expected count and the actual
                    // column count, so a definition list longer than the line does not index past
                    // cols.
                    if(i > (expectedColCount - 1) && i > (cols.Length - 1)) {
                        continue;
                    }

                    // Single needs exactly one definition with this ColumnNo and throws if there
                    // is none or more than one.
                    var ci = colInfos.Single(c => c.ColumnNo == i);
                    var r = ci.CheckFormat(cols[i]);
                    ret.AddRange(r);
                }
            }

            return ret;
        }

        protected virtual T DataLine2Entity<T>(string[] cols) where T : MeshEntity {
            return default(T);
        }

        protected static string GetLine(string[] lines, int lineNo) {
            if (lines.Length < lineNo + 1) {
                return null;
            }
            return lines[lineNo];
        }

        /// <summary>
        /// Splits at every comma with no handling of quotes, then trims each field. For example,
        /// "a, b ,c" becomes ["a","b","c"].
        /// </summary>
        protected static string[] GetColumns(string line) {
            return line.Split(Delimiter)
                .Select(col => col.Trim())
                .ToArray();
        }

        /// <summary>
        /// Returns null when the line has too few columns. An existing but empty column comes back
        /// as "", which lets callers tell the two cases apart.
        /// </summary>
        protected static string GetColumn(string line, int colNo) {
            string[] cols = GetColumns(line);
            if (cols.Length < colNo + 1) {
                return null;
            }
            return cols[colNo];
        }

        protected FormatCheckResult CheckColCount(string[] cols, int expected) {
            if (cols.Length < expected) {
                return new FormatCheckResult(ResultCode.NG, string.Format("列数は{0}にしてください。", expected));
            }
            return new FormatCheckResult(ResultCode.OK);
        }

        /// <summary>
        /// Rejects a code whose parts fall outside these ranges: Y2 and X2 under 8, Y3 and X3 under
        /// 10, and Y4 and X4 under SplitCount. It returns null when the code is valid, so callers
        /// must treat null as a pass.
        /// </summary>
        protected FormatCheckResult CheckMeshCode<T>(T mesh) where T : MeshEntity {
            var mci = new MeshCodeInfo(mesh.MeshCode);
            if (mci.Y2 >= 8 || mci.X2 >= 8 || mci.Y3 >= 10 || mci.X3 >= 10 ||
                mci.Y4 >= mci.SplitCount || mci.X4 >= mci.SplitCount) {
                return new FormatCheckResult(ResultCode.NG, string.Format("メッシュコードが不正です。({0})", mesh.MeshCode));
            }

            return null;
        }

        protected FormatCheckResult CheckFourCorners<T>(T mesh) where T : MeshEntity {
            var result = mesh.CheckFourCorners();
            return CreateFourCornersResult(result);
        }

        /// <summary>
        /// An empty message means no corner problem was found. In that case this returns null
        /// rather than an OK result.
        /// </summary>
        protected FormatCheckResult CreateFourCornersResult(CheckFourCornersResult result) {
            var msg = CreateFourCornersMessage(result);
            if (!string.IsNullOrEmpty(msg)) {
                return new FormatCheckResult(ResultCode.NG, msg);
            }
            else {
                return null;
            }
        }

        protected string CreateFourCornersMessage(CheckFourCornersResult result) {
            if (result == CheckFourCornersResult.DiffWestLon) {
                return "P1とP4は、同経度としてください。";
            }
            else if (result == CheckFourCornersResult.DiffEastLon) {
                return "P2とP3は、同経度としてください。";
            }
            else if (result == CheckFourCornersResult.DiffSouthLat) {
                return "P1とP2は、同緯度としてください。";
            }
            else if (result == CheckFourCornersResult.DiffNorthLat) {
                return "P3とP4は、同緯度としてください。";
            }
            else if (result == CheckFourCornersResult.ReverseLon) {
                return "P2はP1より大きい経度としてください。";
            }
            else if (result == CheckFourCornersResult.ReverseLat) {
                return "P4はP1より大きい緯度としてください。";
            }
            // Any result not listed above, including a passing one, maps to an empty message.
            return string.Empty;  
        }

        /// <summary>
        /// Expects at least one mesh, since First throws on an empty list. Each code is packed into
        /// one comparable number per axis. For example, X1=39, X2=5, X3=7, X4=12 with Length4 2
        /// gives (3900+50+7)*100+12 = 395712. Min and max are tracked per axis independently, so
        /// the result is the bounding box's corners and need not be actual meshes.
        /// </summary>
        private void GetFormatCheckMinMaxMeshCodeInfo(List<FormatCheckMeshEntity> meshs, out MeshCodeInfo min, out MeshCodeInfo max) {
            min = new MeshCodeInfo(meshs.First().MeshCode);
            max = new MeshCodeInfo(meshs.First().MeshCode);
            var devisor = min.Length4 == 2 ? 100L : 1000L;
            var minX = ((min.X1 * 100) + (min.X2 * 10) + (min.X3)) * devisor + min.X4;
            var minY = ((min.Y1 * 100) + (min.Y2 * 10) + (min.Y3)) * devisor + min.Y4;
            var maxX = minX;
            var maxY = minY;

            foreach (var m in meshs) {
                var mci = new MeshCodeInfo(m.MeshCode);
                var x = ((mci.X1 * 100) + (mci.X2 * 10) + (mci.X3)) * devisor + mci.X4;
                var y = ((mci.Y1 * 100) + (mci.Y2 * 10) + (mci.Y3)) * devisor + mci.Y4;
                if (x < minX) {
                    minX = x;
                    min.X1 = mci.X1; min.X2 = mci.X2; min.X3 = mci.X3; min.X4 = mci.X4;
                }
                if (y < minY) {
                    minY = y;
                    min.Y1 = mci.Y1; min.Y2 = mci.Y2; min.Y3 = mci.Y3; min.Y4 = mci.Y4;
                }
                if (x > maxX) {
                    maxX = x;
                    max.X1 = mci.X1; max.X2 = mci.X2; max.X3 = mci.X3; max.X4 = mci.X4;
                }
                if (y > maxY) {
                    maxY = y;
                    max.Y1 = mci.Y1; max.Y2 = mci.Y2; max.Y3 = mci.Y3; max.Y4 = mci.Y4;
                }
            }
        }

        private void GetFormatCheckMeshXY(FormatCheckMeshEntity mesh, MeshCodeInfo min, out int x, out int y) {
            MeshUtility.GetMeshCountXY(min, new MeshCodeInfo(mesh.MeshCode), out x, out y);
            // The count from min to this mesh, less one, gives its zero-based cell in the grid
            // sized by the count from min to max.
            x -= 1; y -= 1;
        }

        protected List<FormatCheckResult> CheckAllFourCorners(List<FormatCheckMeshEntity> meshs) {
            var ret = new List<FormatCheckResult>();
            if (meshs.Count == 0) {
                return ret;
            }

            MeshCodeInfo min, max;
            GetFormatCheckMinMaxMeshCodeInfo(meshs, out min, out max);
            int sizeX, sizeY;
            MeshUtility.GetMeshCountXY(min, max, out sizeX, out sizeY);

            List<long> duplByMeshCodes = new List<long>();
            // Rows are indexed by y and columns by x. The grid covers the whole bounding box, so
            // gaps stay null.
            FormatCheckMeshEntity[,] checkMeshs = new FormatCheckMeshEntity[sizeY, sizeX];
            foreach (var m in meshs) {
                int x, y;
                GetFormatCheckMeshXY(m, min, out x, out y);

                // A mesh code is reported as duplicated only once, however many copies follow.
                // Later copies overwrite the stored cell.
                if (checkMeshs[y, x] != null && !duplByMeshCodes.Contains(m.MeshCode)) {
                    ret.Add(new FormatCheckResult(ResultCode.NG, string.Format("メッシュが重複しています。(メッシュコード={0})", m.MeshCode)));
                    duplByMeshCodes.Add(m.MeshCode);
                }

                checkMeshs[y, x] = m;
            }

            for (int y = 0; y < sizeY; y++) {
                for (int x = 0; x < sizeX; x++) {
                    var cm = checkMeshs[y, x];
                    if (cm == null) {
                        continue;
                    }

                    // Only the neighbours above (y+1) and to the right (x+1) are compared, so each
                    // shared edge is checked exactly once. P4/P3 must equal the upper mesh's
                    // P1/P2, and P2/P3 must equal the right mesh's P1/P4.
                    var upperCheckMesh = y < sizeY - 1 ? checkMeshs[y + 1, x] : null;
                    if (upperCheckMesh != null) {
                        if (cm.P4Coordinate.Lon != upperCheckMesh.P1Coordinate.Lon || cm.P4Coordinate.Lat != upperCheckMesh.P1Coordinate.Lat ||
                            cm.P3Coordinate.Lon != upperCheckMesh.P2Coordinate.Lon || cm.P3Coordinate.Lat != upperCheckMesh.P2Coordinate.Lat) {
                            ret.Add(new FormatCheckResult(ResultCode.NG, string.Format("隣り合うメッシュのP4とP1、P3とP2が一致しません。(メッシュコード={0}, {1})", cm.MeshCode, upperCheckMesh.MeshCode)));
                        }
                    }

                    var rightCheckMesh = x < sizeX - 1 ? checkMeshs[y, x + 1] : null;
                    if (rightCheckMesh != null) {
                        if (cm.P2Coordinate.Lon != rightCheckMesh.P1Coordinate.Lon || cm.P2Coordinate.Lat != rightCheckMesh.P1Coordinate.Lat ||
                            cm.P3Coordinate.Lon != rightCheckMesh.P4Coordinate.Lon || cm.P3Coordinate.Lat != rightCheckMesh.P4Coordinate.Lat) {
                            ret.Add(new FormatCheckResult(ResultCode.NG, string.Format("隣り合うメッシュのP2とP1、P3とP4が一致しません。(メッシュコード={0}, {1})", cm.MeshCode, rightCheckMesh.MeshCode)));
                        }
                    }

                    // Clearing a cell after checking it is harmless, because later cells only look
                    // forward to y+1 and x+1.
                    checkMeshs[y, x] = null;
                }
            }

            return ret;
        }

        protected static string CreateErrorMessage(int lineNo, string line, string msg, string filePath) {
            var lineNo2 = lineNo + 1;
            return string.Format("{0}行目:{1}({2})[{3}]", lineNo2, msg, line, filePath);
        }

        protected void CorrectCsvLineFormatCheckMeshEntities<T>(T entity) where T : MeshEntity {
            FormatCheckMeshEntities.Add(new FormatCheckMeshEntity() {
                MeshCode = long.Parse(entity.MeshCode),
                P1Coordinate = new CoordinateEntity(entity.P1Coordinate.Lon, entity.P1Coordinate.Lat),
                P2Coordinate = new CoordinateEntity(entity.P2Coordinate.Lon, entity.P2Coordinate.Lat),
                P3Coordinate = new CoordinateEntity(entity.P3Coordinate.Lon, entity.P3Coordinate.Lat),
                P4Coordinate = new CoordinateEntity(entity.P4Coordinate.Lon, entity.P4Coordinate.Lat),
            });
            AppendRepresentMeshcode(entity.MeshCode);
        }

        /// <summary>
        /// 正常な行のメッシュを一覧に集め、代表メッシュコードを登録する
        /// </summary>
        protected void CorrectCsvLine<T>(T entity, List<T> entities) where T : MeshEntity {
            entities.Add(entity);
            AppendRepresentMeshcode(entity.MeshCode);
        }

        protected virtual void AppendRepresentMeshcode(string meshcode) {
            // The key is the file name without its extension, cut at the first underscore. For
            // example, "shinsui-1_A.CSV" registers under "shinsui-1".
            var fileName = Path.GetFileNameWithoutExtension(currentFilePath).Split('_').First();
            GlobalValue.AddRepresentMeshcode(CsvType, fileName, meshcode);
        }

        /// <summary>
        /// Registers the mesh code of the first data line only. The finally block closes the file
        /// even when reading throws, and an empty file registers nothing.
        /// </summary>
        public void AppendRepresentMeshcode<T>() where T : MeshEntity {
            try {
                Open();
                T entity = ReadLine<T>();
                if (entity == null) {
                    return;
                }
                AppendRepresentMeshcode(entity.MeshCode);
            } finally {
                Close();
            }
        }

        /// <summary>
        /// Returns the first data line's mesh code, or null when there is no data line. The file is
        /// opened and closed around the read.
        /// </summary>
        public string GetRepresentMeshcode<T>() where T : MeshEntity {
            try {
                Open();
                T entity = ReadLine<T>();
                if (entity == null) {
                    return null;
                }
                return entity.MeshCode;
            } finally {
                Close();
            }
        }
    }
}
