/*
 * Turns flood-simulation CSV results under a code folder into NetCDF files: one file for each
 * selected case folder, plus optional maxall and maxalltime files in the maxall folder. Convert
 * drives the run. It reads metadata, then calls ConvertCase and ConvertMaxall in that order,
 * reports progress from 10 to 85 and stops at cancel checks. Every output takes the same path:
 * widen an NcData bounding box from the source files, derive cell size from the first mesh code,
 * define dimensions, variables and global attributes, then write mesh codes, lat/lon indices and
 * CSV values one cell at a time. Dims, VarLon, VarLat, VarDzone and the other Var objects are
 * inherited shared state that each step sets before the next step reads it. Several virtual hooks
 * return null, zero or base lists here so derived converters can add stations, subtitles and extra
 * layers.
 */
using MeshLib.Entity;
using MeshLib;
using NcLib;
using NetCdfLib;
using NetCdfLib.Attribute;
using NetCdfLib.Entity;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace SinsuiCore.Converter.NetCdf
{
    /// <summary>
    /// NetCDF変換クラス
    /// </summary>
    public class Mesh2netCdf : NetCdfConverter
    {
        /// <summary>NetCDFファイル作成用の項目</summary>
        protected class NcData
        {
            /// <summary>ケース名 ファイル名、global attributeで利用</summary>
            public string CaseName { get; set; }
            /// <summary>X方向の格子数</summary>
            public int CountX { get { return MeshUtility.GetCount(Min.Lon, Max.Lon, Size.Width); } }
            /// <summary>Y方向の格子数</summary>
            public int CountY { get { return MeshUtility.GetCount(Min.Lat, Max.Lat, Size.Height); } }
            /// <summary>4次メッシュの細分化数（メッシュサイズ）</summary>
            public int SplitCount { get; set; }
            /// <summary>east-west解像度とnorth-south解像度</summary>
            public MeshSizeEntity Size { get; set; }
            /// <summary>time 格納用の変数</summary>
            public List<int> Times { get; set; } = new List<int>();
            /// <summary>metadata（global attribute値やケースデータのため）</summary>
            public MetadataEntity Meta { get; set; }
            /// <summary>ケースデータ</summary>
            public CaseDefineEntity CaseDefine { get; set; }
            /// <summary>潮位観測地点データ</summary>
            public WlStationEntity WlStation { get; set; }
            /// <summary>格子系全体を覆う最小の長方形(当該格子系が存在する領域)</summary>
            public CoordinateEntity Min { get; set; } = new CoordinateEntity() { Lon = 160, Lat = 60 };
            /// <summary>格子系全体を覆う最小の長方形(当該格子系が存在する領域)</summary>
            public CoordinateEntity Max { get; set; } = new CoordinateEntity() { Lon = 110, Lat = 10 };
        }

        /// <summary>カテゴリの表示名</summary>
        protected virtual string SubTitleCase { get { return null; } }
        /// <summary>カテゴリの表示名</summary>
        protected virtual string SubTitleMaxAll { get { return null; } }
        /// <summary>カテゴリの表示名</summary>
        protected virtual string SubTitleMaxAllTime { get { return null; } }


        /// <summary>データ型のディクショナリ</summary>
        protected readonly Dictionary<VariableType, NcConverter.NcType> NcTypes = new Dictionary<VariableType, NcConverter.NcType>() { { VariableType.b, NcConverter.NcType.SHORT}, { VariableType.i, NcConverter.NcType.INT}, };

        /// <summary>部分凡例処理エラー</summary>
        public List<CsvReadError> DepthColorReadErrors { get; private set; } = new List<CsvReadError>();

        /// <summary>cdl2nc.exe用の一時ファイル管理クラス</summary>
        protected Cdl2NcTempFile tempFile = new Cdl2NcTempFile();

        public Mesh2netCdf(CancellationTokenSource cancel):base(cancel) { }

        /// <summary>
        /// MESH2からNetCDFファイルを作成する
        /// </summary>
        /// <param name="codeFolderPath">浸水デバッグのフォルダのパス</param>
        /// <param name="cdlFolderPath">cdlの出力先のパス（cdlファイルはcodeFolderPathと同じ格納先に出力される仕様）</param>
        /// <para name="dzoneFlagMasks">汎用可触域 可触域種別ごとのビットマスク値</para>
        /// <para name="dzoneFlagMeanings">汎用可触域 可触域種別ごとの値説明</para>
        /// <returns>戻り値を返す</returns>
        public int Convert(string codeFolderPath, string cdlFolderPath, ushort[] dzoneFlagMasks, string dzoneFlagMeanings, Dictionary<string, bool> isOutputCase, bool isOutputMaxall, bool isOutputMaxallTime)
        {
            // result is never reassigned, so the method returns 0 both on success and when an
            // OperationCanceledException ends the run; each failure path returns -1 directly from
            // inside the try.
            int result = 0;
            // The finally block runs on every exit, including the early -1 returns and a cancel,
            // so DeleteAllFiles is called on cdlFolderPath every time; exceptions other than
            // OperationCanceledException still reach the caller after it has run.
            try
            {
                // fileinfo
                MetadataEntity meta = GetMetadataEntity(codeFolderPath);
                // Without metadata there are no case folders and no attribute sources, so the run
                // stops with -1 before any progress is reported.
                if (meta == null) { return -1; }

                // キャンセル処理 進捗
                ConfirmCancel();
                // Progress checkpoints are fixed: 10 here, ConvertCase spreads the range from 10
                // to 70 over the case folders, and ConvertMaxall reports 70 and 85 around its two
                // outputs.
                NotifyProgress(codeFolderPath, 10);

                // ケースごとのデータの処理
                if (ConvertCase(codeFolderPath, cdlFolderPath, meta, isOutputCase) != 0) { return -1; }

                // キャンセル処理 進捗
                ConfirmCancel();
                NotifyProgress(codeFolderPath, 70);

                // 汎用的可触域値説明
                NetCdfConverter.VarDzone.FlagMasks = dzoneFlagMasks;
                // FlagMasks and FlagMeanings are static on NetCdfConverter.VarDzone. Setting them
                // here, after case output and before ConvertMaxall, gives the maxalltime dzone
                // variable the values passed to this call. A null mask array is skipped later by
                // WriteFlagMasks.
                NetCdfConverter.VarDzone.FlagMeanings = dzoneFlagMeanings;

                // maxallとmaxalltimeのデータ処理
                if (ConvertMaxall(codeFolderPath, cdlFolderPath, meta, isOutputMaxall, isOutputMaxallTime) != 0) { return -1; }
                
            }
            catch (OperationCanceledException) { }
            finally
            {
                // 一時ファイルを削除する
                DeleteAllFiles(cdlFolderPath);
            }

            return result;
        }
        
        /// <summary>ケースデータを作成する</summary>
        /// <param name="meta">メタデータ</param>
        /// <param name="caseName">ケースの名称</param>
        /// <returns>ケースデータ</returns>
        protected NcData CreateNcData(MetadataEntity meta, string caseName)
        {
            // Only the name and metadata are set. Min and Max start as the default inverted box
            // and Size stays null until SetMeshInfo runs, so CountX and CountY must not be read
            // before then.
            return new NcData() { CaseName = caseName, Meta = meta };
        }

        /// <summary>ケースデータを作成する</summary>
        /// <param name="meta">メタデータ</param>
        /// <param name="wl">潮位観測地点データ</param>
        /// <param name="caseName">ケースの名称</param>
        /// <returns>ケースデータ</returns>
        protected NcData CreateNcData(MetadataEntity meta, List<WlStationEntity> wl, string caseName)
        {
            // Station matching upper-cases both CaseNo and caseName, so "case01" and "CASE01"
            // match. SingleOrDefault leaves WlStation null when nothing matches and throws
            // InvalidOperationException if two stations match.
            var result = CreateNcData(meta, caseName);

            // 潮位観測地点のマッチング => 日時属性値計算に影響するので、繰り返し中では処理しない
            if (wl != null) { result.WlStation = wl.SingleOrDefault(w => w.CaseNo.ToUpper() == caseName.ToUpper()); }

            return result;
        }

        /// <summary>ケースデータを作成する</summary>
        /// <param name="meta">メタデータ</param>
        /// <param name="wl">潮位観測地点データ</param>
        /// <param name="folder">フォルダデータ</param>
        /// <returns>ケースデータ</returns>
        protected NcData CreateNcData(MetadataEntity meta, List<WlStationEntity> wl, FolderEntity folder)
        {
            // The folder name serves as the case name, so it is both the station key and the stem
            // of the output file name in ConvertCase.
            return CreateNcData(meta, wl, folder.Name);
        }

        /// <summary>ケースごとのデータの処理</summary>
        /// <param name="codeFolderPath">コードフォルダの物理パス</param>
        /// <param name="cdlFolderPath">cdlの出力先のパス（nc以外のファイルはcodeFolderPathと同じ格納先に出力される仕様）</param>
        /// <param name="meta">title等の項目</param>
        /// <param name="isOutput">ケースごとの出力対象フラグ</param>
        /// <returns>0=正常、0以外=異常</returns>
        protected virtual int ConvertCase(string codeFolderPath, string cdlFolderPath, MetadataEntity meta, Dictionary<string, bool> isOutput)
        {
            // Station data is read from the KENSAKU subfolder of the code folder, and the same
            // list is reused for every case folder in the loop below.
            string kensakuFolderPath = Path.Combine(codeFolderPath, "KENSAKU");
            List<WlStationEntity> wls = GetWlStationEntity(kensakuFolderPath);
            // A null station list counts as a read failure for the whole run, not just for one
            // case.
            if (wls == null) { return -1; }

            // forループ回数分で60%進捗がすすむような計算式にする
            double cnt = (double)60 / meta.Folders.Count;
            // Each folder gets an equal slice of the 60-point span that starts at 10; with 4
            // folders cnt is 15, so the folders finish near 25, 40, 55 and 70.
            double prog = 10;

            foreach (var folder in meta.Folders)
            {
                ConfirmCancel();
                // Progress is reported before the output check, so a folder that is then skipped
                // still shows its name briefly.
                NotifyProgress(folder.Name, (int)prog);

                var upcaseName = folder.Name.ToUpper();
                // isOutput keys must be upper-case because the lookup uses the upper-cased folder
                // name. A folder missing from the dictionary or mapped to false is skipped without
                // adding to prog.
                if (!isOutput.ContainsKey(upcaseName) || !isOutput[upcaseName]) { continue; }

                // case define
                var caseFolderPath = Path.Combine(codeFolderPath, folder.Name);
                var casedef = GetCaseDefineEntity(caseFolderPath);
                // A case folder whose case definition cannot be read ends the whole conversion
                // with -1, so no later folder is written either.
                if (casedef == null) { return -1; }

                // CaseDepthMesh用の変数
                string caseCsvFolderPath = Path.Combine(caseFolderPath, DataManager.GetCsvFolderName(folder.Name));
                // header用のデータ
                var nc = CreateNcData(meta, wls, folder);
                nc.CaseDefine = casedef;

                // subrate splits the folder's slice across its cases. With cnt 15 and 5 cases (one
                // max case plus 4 others), each file advances prog by 3, and the max case comes
                // first.
                double subrate = cnt / nc.CaseDefine.Cases.Count;

                // 最大ケースの座標範囲を取得
                ConfirmCancel();
                // Single requires exactly one max case; zero or several throw
                // InvalidOperationException, which Convert does not catch.
                var maxCase = nc.CaseDefine.Cases.Single(c => c.IsMax);
                // This instance is used only for the format check, the bounds and the first line;
                // WriteDataCaseDepthMax opens the same CSV again through a new instance to stream
                // every row.
                var maxcaseFile = new CsvCaseDepthFile(Path.Combine(caseCsvFolderPath, maxCase.FileName)) { IsStockData = false };

                // 形式チェック
                var resultFormat = maxcaseFile.CheckFormat();
                if (!IsOk(resultFormat)) { SetReadError(resultFormat); return -1; }

                // The grid extent comes only from the max case file, so every other case file and
                // the time file must fit inside it; WriteDataCaseDepth and WriteDataCaseTime
                // enforce this with IsOutofRange.
                GetMinMaxCoordinate(maxcaseFile, nc);
                // An empty max case file yields null here. The folder is then skipped with its
                // full cnt slice added to prog, so later folders keep their expected progress
                // positions.
                var depth = maxcaseFile.ReadFirstLine<DepthMeshEntity>(); // メッシュコード取得
                // 最大ケースが0byteだとnetcdfを作らない
                if (depth == null) { prog += cnt; continue; }
                // Only the first row's mesh code sets the split count and cell size, so every row
                // of the case is expected to share that mesh level.
                SetMeshInfo(depth.MeshCode, nc);

                NotifyProgress(maxCase.FileName, (int)prog);
                // The max case uses one subrate step before the remaining cases use theirs.
                prog += subrate;

                // 最大ケース以外の配列
                var subCases = nc.CaseDefine.Cases.Where(c => !c.IsMax).ToArray();

                // ケースごとのデータ格納
                string myname = Path.Combine(caseFolderPath, nc.CaseName + NcExtension);
                // netcdf is declared outside the try so the finally can close a created file even
                // when a later step returns -1 or throws; it stays null if construction fails.
                NcConverter netcdf = null;
                try
                {
                    netcdf = new NcConverter();
                    // The file is created in the case folder as the case name plus NcExtension; it
                    // is added to OutputFiles only after every write succeeds.
                    netcdf.Create(myname);

                    // Dimension (ローカル定義のLon, Lat)
                    Dims.Lon.Value = nc.CountX;
                    Dims.Lat.Value = nc.CountY;
                    // Dims is shared state read by CaseDimensions, so all three sizes must be set
                    // before the array is built. The time size counts only non-max cases, matching
                    // the one Times entry that WriteDataCaseDepth adds for each such case.
                    Dims.Time.Value = subCases.Length; // 最大ケース以外のCaseの数
                    CdlDimensions[] dims = CaseDimensions();
                    WriteDimension(netcdf, dims);

                    // Variable
                    string timeUnit = GetTimeUnit(nc.Meta, nc.WlStation);
                    // SetLonLatVariable must run before CaseVariables and WriteVariable, because
                    // the lon and lat add_offset and scale_factor attributes are read from VarLon
                    // and VarLat when the variables are defined.
                    SetLonLatVariable(nc.Min, nc.Size);
                    CdlVariable[] vars = CaseVariables(timeUnit);
                    WriteVariable(netcdf, vars);

                    // Attribute
                    CdlGlobalAttribute[] gas = GetGlobalAttributesCase(meta, nc.CaseDefine, nc.WlStation, nc.CaseName);
                    // Dimensions, variables and global attributes are all defined before any data
                    // is put; every output path in this class follows that order.
                    WriteGlobalAttribute(netcdf, gas);

                    // Value
                    WriteDataCommon(netcdf, nc);

                    // The max case is written first because it also fills glev. WriteDataCaseTime
                    // later writes VarDepthMax and VarSpeedMax at the same cells in this class, so
                    // the time file's values replace these where both files have a row.
                    if (WriteDataCaseDepthMax(netcdf, maxCase, caseCsvFolderPath, nc) != 0) { return -1; }

                    // prog is passed by ref so the per-case progress made inside is kept for the
                    // notification below.
                    if (WriteDataCaseDepth(netcdf, subCases, caseCsvFolderPath, nc, ref prog, subrate) != 0) { return -1; }

                    // Time values need the final grid, so they come after the depth writes. A
                    // folder with no matching metadata entry simply gets no time data.
                    if (WriteDataCaseTime(netcdf, folder, kensakuFolderPath, meta, nc) != 0) { return -1; }

                    // The path is recorded only after all writes succeed. A folder that fails
                    // returns -1 before this line, but the finally still closes its partly written
                    // file.
                    this.OutputFiles.Add(myname);
                    NotifyProgress(folder.Name + NcExtension, (int)prog);
                }
                finally
                {
                    if (netcdf != null) { netcdf.Close(true); }
                }
            }

            // 0 means every selected folder was written or skipped because of an empty max case.
            return 0;
        }

        /// <summary>maxallとmaxalltimeのデータ処理</summary>
        /// <param name="codeFolderPath">コードフォルダの物理パス</param>
        /// <param name="cdlFolderPath">cdlの出力先のパス（nc以外のファイルはcodeFolderPathと同じ格納先に出力される仕様）</param>
        /// <param name="meta">title等の項目</param>
        /// <param name="isOutputMaxall">maxallの出力要否</param>
        /// <param name="isOutputMaxallTime">maxalltimeの出力要否</param>
        /// <returns>0=正常、0以外=異常</returns>
        protected virtual int ConvertMaxall(string codeFolderPath, string cdlFolderPath, MetadataEntity meta, bool isOutputMaxall, bool isOutputMaxallTime)
        {
            string maxallFolderPath = Path.Combine(codeFolderPath, FolderIdMaxall);
            string maxallCsvFolderPath = Path.Combine(maxallFolderPath, DataManager.GetCsvFolderName(maxallFolderPath));

            // キャンセル処理 進捗
            ConfirmCancel();
            NotifyProgress(maxallFolderPath, 70);

            // The two outputs are independent. Maxall is built only when isOutputMaxall is true,
            // and a failure in it returns -1 before maxalltime is attempted.
            if (isOutputMaxall && ConvertMaxallDepth(codeFolderPath, maxallFolderPath, maxallCsvFolderPath, meta) != 0) { return -1; }

            // キャンセル処理 進捗
            ConfirmCancel();
            NotifyProgress(maxallFolderPath, 85);

            // Maxalltime runs only when requested. It needs both its own CSV and the dzone CSV to
            // pass the format check.
            if (isOutputMaxallTime && ConvertMaxallTime(codeFolderPath, maxallFolderPath, maxallCsvFolderPath, meta) != 0) { return -1; }

            return 0;
        }

        /// <summary>maxallのデータ作成</summary>
        /// <param name="codeFolderPath">コードフォルダの物理パス</param>
        /// <param name="maxallFolderPath">最大結果フォルダの物理パス</param>
        /// <param name="maxallCsvFolderPath">最大結果csvフォルダの物理パス</param>
        /// <param name="meta">title等の項目</param>
        /// <returns>0=正常、0以外=異常</returns>
        protected int ConvertMaxallDepth(string codeFolderPath, string maxallFolderPath, string maxallCsvFolderPath, MetadataEntity meta)
        {
            // header用のデータ
            var nc = CreateNcData(meta, Path.GetFileNameWithoutExtension(CsvMaxAllFile.FileName));

            // 最大浸水深・流速(最大値)
            var maxallFile = new CsvMaxAllFile(Path.Combine(maxallCsvFolderPath, CsvMaxAllFile.FileName)) { IsStockData = false };

            // 形式チェック
            var resultFormat = maxallFile.CheckFormat();
            // The format check runs before ReadFirstLine, so a malformed file stops the run with
            // its read error recorded before any NetCDF file is created.
            if (!IsOk(resultFormat)) { SetReadError(resultFormat); return -1; }
            
            // 津波高さ分布
            CsvHighestWlFile highestwlFile = GetHighestwlFileInstance(codeFolderPath);
            // GetHighestwlFileInstance returns null in this class, so the tsunami-height check and
            // its bounds apply only when a derived converter supplies that file.
            if (highestwlFile != null)
            {
                // 形式チェック
                var resultFormatHighestwl = highestwlFile.CheckFormat();
                if (!IsOk(resultFormatHighestwl)) { SetReadError(resultFormatHighestwl); return -1; }
            }

            // 最大結果が0byteだと
            var depth = maxallFile.ReadFirstLine<DepthMeshEntity>(); // メッシュコード取得
            // An empty maxall file yields null here. No NetCDF file is created, yet 0 is returned,
            // so the run goes on to maxalltime.
            if (depth != null)
            {
                GetMinMaxCoordinate(maxallFile, nc);
                // GetMinMaxCoordinate ignores a null file, so passing a possibly null
                // highestwlFile is allowed; when the file is present, its extent widens the grid.
                GetMinMaxCoordinate(highestwlFile, nc);
                SetMeshInfo(depth.MeshCode, nc);

                // Maxall用のcdl
                string target = Path.Combine(maxallFolderPath, nc.CaseName + NcExtension);
                NcConverter netcdf = null;
                try
                {
                    netcdf = new NcConverter();
                    netcdf.Create(target);
                    
                    Dims.Lon.Value = nc.CountX;
                    Dims.Lat.Value = nc.CountY;
                    CdlDimensions[] dims = NetCdfConverter.MaxallDimensions();
                    WriteDimension(netcdf, dims);

                    SetLonLatVariable(nc.Min, nc.Size);
                    CdlVariable[] vars = GetMaxallVariables();
                    WriteVariable(netcdf, vars);

                    CdlGlobalAttribute[] gas = GetGlobalAttributesMaxAll(meta);
                    WriteGlobalAttribute(netcdf, gas);

                    WriteDataCommon(netcdf, nc);
                    // WriteDataMaxall reopens the maxall CSV and writes every row. The highestwl
                    // hook runs afterwards and writes nothing in this class.
                    if (WriteDataMaxall(netcdf, maxallCsvFolderPath, nc) != 0) { return -1; }
                    if (WriteDataMaxallHighestwl(netcdf, codeFolderPath, nc) != 0) { return -1; }

                    // The path is recorded only when both data writers returned 0.
                    this.OutputFiles.Add(target);
                }
                finally
                {
                    if (netcdf != null) { netcdf.Close(true); }
                }
            }
            else
            {
                // 最大結果が0byteだとnetcdfを作らない
            }

            return 0;
        }

        /// <summary>maxallのデータ作成</summary>
        /// <param name="codeFolderPath">コードフォルダの物理パス</param>
        /// <param name="maxallFolderPath">最大結果フォルダの物理パス</param>
        /// <param name="maxallCsvFolderPath">最大結果csvフォルダの物理パス</param>
        /// <param name="meta">title等の項目</param>
        /// <returns>0=正常、0以外=異常</returns>
        protected int ConvertMaxallTime(string codeFolderPath, string maxallFolderPath, string maxallCsvFolderPath, MetadataEntity meta)
        {
            // 潮位観測地点の取得
            var nc = CreateMaxallTimeNcData(meta, codeFolderPath, Path.GetFileNameWithoutExtension(CsvMaxAllTimeFile.FileName));
            
            // 浸水時間(最大値)
            var mymaxallFile = Path.Combine(maxallCsvFolderPath, CsvMaxAllTimeFile.FileName);
            var maxallFile = new CsvMaxAllTimeFile(mymaxallFile) { IsStockData = false };

            // 形式チェック
            var resultFormat = maxallFile.CheckFormat();
            // The time CSV is checked first; a bad file ends the run before the dzone file is
            // looked at.
            if (!IsOk(resultFormat)) { SetReadError(resultFormat); return -1; }

            // 汎用的可触域
            string dzoneFolderPath = Path.Combine(codeFolderPath, FolderIdDzone);
            // The dzone CSV comes from the FolderIdDzone folder under the code folder;
            // WriteDataMaxallDzone rebuilds this same path later to stream its rows.
            string dzoneCsvFolderPath = Path.Combine(dzoneFolderPath, DataManager.GetCsvFolderName(dzoneFolderPath));
            string myDzoneFile = Path.Combine(dzoneCsvFolderPath, CsvDzoneFile.FileName);
            var dzoneFile = GetDzoneFileInstance(myDzoneFile);
            dzoneFile.IsStockData = false;
            // 形式チェック
            var resultFormatDzone = dzoneFile.CheckFormat();
            // A bad dzone file stops maxalltime even when the time file itself was valid, since
            // both feed the same NetCDF file.
            if (!IsOk(resultFormatDzone)) { SetReadError(resultFormatDzone); return -1; }

            // 最大結果が0byteだと
            var mesh = maxallFile.ReadFirstLine<TimeMeshEntity>();
            // An empty time file yields null here; no maxalltime NetCDF file is made and 0 is
            // returned.
            if (mesh != null)
            {
                // 座標の最小、最大を取得
                GetMinMaxCoordinate(maxallFile, nc);
                // Neither WriteDataMaxallTime nor WriteDataMaxallDzone checks IsOutofRange, so
                // both files must lie inside the extent widened by these two calls.
                GetMinMaxCoordinate(dzoneFile, nc);
                SetMeshInfo(mesh.MeshCode, nc);

                // Maxall用のcdl
                string target = Path.Combine(maxallFolderPath, nc.CaseName + NcExtension);
                NcConverter netcdf = null;
                try
                {
                    netcdf = new NcConverter();
                    netcdf.Create(target);
                    
                    Dims.Lon.Value = nc.CountX;
                    Dims.Lat.Value = nc.CountY;
                    CdlDimensions[] dims = NetCdfConverter.MaxallTimeDimensions();
                    WriteDimension(netcdf, dims);

                    // nc.WlStation comes from GetMaxallTimeWl, which returns null in this class,
                    // so the time unit is built from GetAbsoluteTime with no station.
                    string timeUnit = GetTimeUnit(nc.Meta, nc.WlStation);

                    SetLonLatVariable(nc.Min, nc.Size);
                    CdlVariable[] vars = GetMaxallTimeVariables(timeUnit);
                    WriteVariable(netcdf, vars);

                    CdlGlobalAttribute[] gas = GetGlobalAttributesMaxAllTime(meta);
                    WriteGlobalAttribute(netcdf, gas);

                    WriteDataCommon(netcdf, nc);
                    if (WriteDataMaxallTime(netcdf, maxallCsvFolderPath, nc) != 0) { return -1; }
                    // Dzone values are written after the time layers into the same file; a
                    // non-zero result from either writer ends maxalltime with -1.
                    if (WriteDataMaxallDzone(netcdf, codeFolderPath, nc) != 0) { return -1; }

                    this.OutputFiles.Add(target);
                }
                finally
                {
                    if (netcdf != null) { netcdf.Close(true); }
                }
            }
            else
            {
                // 最大結果が0byteだとnetcdfを作らない
            }

            return 0;
        }

        /// <summary>次元を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="dims">Dimensions</param>
        protected void WriteDimension(NcConverter netcdf, CdlDimensions[] dims)
        {
            // Each dimension is defined and synced in array order, so the order returned by
            // CaseDimensions or the maxall builders sets the order of definition.
            foreach (var d in dims)
            {
                netcdf.DefDim(d.Name, d.Value);
                netcdf.Sync();
            }
        }

        /// <summary>変数を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="vars">Variables</param>
        protected void WriteVariable(NcConverter netcdf, CdlVariable[] vars)
        {
            // This is called after WriteDimension in every output path, because each variable
            // names dimensions that must already be defined.
            foreach (var v in vars)
            {
                WriteVariable(netcdf, v);
                netcdf.Sync();
            }
        }

        /// <summary>変数を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="v">Variable</param>
        protected void WriteVariable(NcConverter netcdf, CdlVariable v)
        {
            // Only b and i are mapped in NcTypes; any other VariableType is defined as INT.
            var type = NcConverter.NcType.INT;
            if (NcTypes.ContainsKey(v.Type)) { type = NcTypes[v.Type]; }

            // Dimension names are taken in order from the variable's dimension objects; that order
            // is the index order that start and count arrays in the write methods must follow.
            var sd = v.Dimensions.Select(d => d.Name).ToArray();
            netcdf.DefVar(v.Name, type, sd);

            // Attributes follow DefVar in a fixed order, and each helper skips a null or empty
            // source value, so a variable gets only the attributes its CdlVariable fills in.
            WriteString(netcdf, v.Name, "standard_name", v.StandardName);
            WriteString(netcdf, v.Name, "long_name", v.LongName);
            WriteString(netcdf, v.Name, "units", v.Units);
            WriteString(netcdf, v.Name, "bounds", v.Bounds);
            WriteTypedValue(netcdf, v.Name, "add_offset", v.Offset);
            WriteTypedValue(netcdf, v.Name, "scale_factor", v.Factor);
            WriteTypedNumber(netcdf, v.Name, "valid_min", v.ValidMin, v.Type);
            WriteTypedNumber(netcdf, v.Name, "valid_max", v.ValidMax, v.Type);
            WriteString(netcdf, v.Name, "cell_methods", v.CellMethods);
            // Calendar is optional; when set, the label attached to the enum value is written as
            // text, otherwise WriteString skips the null.
            WriteString(netcdf, v.Name, "calendar", (!v.Calendar.HasValue) ? null : LabeledEnumAttribute.GetLabel(v.Calendar));
            WriteTypedNumber(netcdf, v.Name, "_FillValue", v.FillValue, v.Type);
            WriteString(netcdf, v.Name, "flag_meanings", v.FlagMeanings);
            WriteFlagMasks(netcdf, v.Name, "flag_masks", v.FlagMasks, v.Type);
        }

        /// <summary>標準のstringを書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="varname">変数名</param>
        /// <param name="attname">属性名</param>
        /// <param name="value">値</param>
        protected void WriteString(NcConverter netcdf, string varname, string attname, string value)
        {
            // Empty strings are skipped as well as null, so no variable attribute can be written
            // with empty text through this helper.
            if (string.IsNullOrEmpty(value)) { return; }
            netcdf.PutAttText(varname, attname, value);
        }

        /// <summary>型付きのnumberを書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="varname">変数名</param>
        /// <param name="attname">属性名</param>
        /// <param name="value">値</param>
        /// <param name="type">変数の型</param>
        protected void WriteTypedNumber(NcConverter netcdf, string varname, string attname, double? value, VariableType type)
        {
            // The number is cast to the variable's own type so the attribute type matches the
            // data. Casts truncate toward zero, so 99.9 becomes 99 for i. Any other VariableType
            // writes nothing.
            if (!value.HasValue) { return; }
            switch (type)
            {
                case VariableType.b:
                    netcdf.PutAttShort(varname, attname, new short[] { (short)value.Value });
                    break;
                case VariableType.i:
                    netcdf.PutAttInt(varname, attname, new int[] { (int)value.Value });
                    break;
                case VariableType.f:
                    netcdf.PutAttFloat(varname, attname, new float[] { (float)value.Value });
                    break;
                case VariableType.d:
                    netcdf.PutAttDouble(varname, attname, new double[] { (double)value.Value});
                    break;
            }
        }

        /// <summary>型付きの値を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="varname">変数名</param>
        /// <param name="attname">属性名</param>
        /// <param name="value">値</param>
        protected void WriteTypedValue(NcConverter netcdf, string varname, string attname, CdlTypedValue value)
        {
            if (value == null) { return; }

            // Only d and f are handled; a CdlTypedValue of any other type writes no attribute, so
            // add_offset and scale_factor keep their own type regardless of the variable's type.
            switch (value.Type)
            {
                case VariableType.d: netcdf.PutAttDouble(varname, attname, new double[] { value.Value }); break;
                case VariableType.f: netcdf.PutAttFloat(varname, attname, new float[] { (float)value.Value }); break;
            }
        }

        /// <summary>flag_masksを書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="varname">変数名</param>
        /// <param name="attname">属性名</param>
        /// <param name="flagMasks">可触域種別ごとのビットマスク値</param>
        /// <param name="type">変数の型</param>
        protected void WriteFlagMasks(NcConverter netcdf, string varname, string attname, ushort[] flagMasks, VariableType type)
        {
            // null means the variable has no flag masks.
            if (flagMasks == null) { return; }

            // Each ushort is reinterpreted as short, keeping its 16 bits; for example, 32768 is
            // stored as -32768.
            short[] values = flagMasks.Select(m => (short)m).ToArray();
            netcdf.PutAttShort(varname, attname, values);
        }

        /// <summary>グローバル属性を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="gas">グローバル属性</param>
        protected void WriteGlobalAttribute(NcConverter netcdf, CdlGlobalAttribute[] gas)
        {
            foreach (var g in gas)
            {
                WriteGlobalAttribute(netcdf, g);
                netcdf.Sync();
            }
        }

        /// <summary>グローバル属性を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="ga">グローバル属性</param>
        protected void WriteGlobalAttribute(NcConverter netcdf, CdlGlobalAttribute ga)
        {
            // Integer takes precedence over double, and text is the fallback. Unlike WriteString,
            // the text branch writes even an empty value, so attributes such as comment appear
            // with empty text.
            if (ga.ValueInt.HasValue) { netcdf.PutAttInt(NcConverter.NcGlobal, ga.Name, new int[] { ga.ValueInt.Value }); }
            else if (ga.ValueDouble.HasValue) { netcdf.PutAttDouble(NcConverter.NcGlobal, ga.Name, new double[] { (double)ga.ValueDouble }); }
            else { netcdf.PutAttText(NcConverter.NcGlobal, ga.Name, ga.ValueStr); }
        }

        /// <summary>netcdfにLatの値を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="nc">ファイル出力するデータ</param>
        protected void WriteDataLat(NcConverter netcdf, NcData nc)
        {
            // Lat holds grid indices 0..CountY-1 rather than degrees. Readers get degrees through
            // the add_offset and scale_factor set by SetLonLatVariable; for example, index 2 means
            // Min.Lat + 2.5 × Size.Height. CountY must stay within the short range.
            short[] latvalue = new short[nc.CountY].Select((v, i) => (short)i).ToArray();
            // new int[1] is the start {0}, and the count covers the whole axis in one call.
            netcdf.PutVaraShort(VarLat.Name, new int[1], new int[] { nc.CountY }, latvalue);
            netcdf.Sync();
        }

        /// <summary>共通のデータを書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="nc">ファイル出力するデータ</param>
        protected void WriteDataCommon(NcConverter netcdf, NcData nc)
        {
            // Mesh codes go first, then lat and lon. All three need only the bounds and size
            // already in nc, so this runs before any CSV data is read.
            WriteDataMeshcode(netcdf, nc);
            WriteDataLat(netcdf, nc);
            WriteDataLon(netcdf, nc);
        }

        /// <summary>netcdfにLonの値を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="nc">ファイル出力するデータ</param>
        protected void WriteDataLon(NcConverter netcdf, NcData nc)
        {
            // Lon uses the same index scheme as lat: index j means Min.Lon + (j + 0.5) ×
            // Size.Width once the offset and factor are applied.
            short[] lonvalue = new short[nc.CountX].Select((v, i) => (short)i).ToArray();
            netcdf.PutVaraShort(VarLon.Name, new int[1], new int[] { nc.CountX }, lonvalue);
            netcdf.Sync();
        }

        /// <summary>netcdfにtimeの値を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="nc">ファイル出力するデータ</param>
        protected void WriteDataTime(NcConverter netcdf, NcData nc)
        {
            // Times holds one entry for each written non-max case, in case order, so its length
            // matches the time dimension set from subCases.Length.
            int[] timeVal = nc.Times.Select(t => t).ToArray();
            netcdf.PutVaraInt(VarTime.Name, new int[1], new int[] { timeVal.Length }, timeVal);
            netcdf.Sync();
        }

        /// <summary>netcdfに1次メッシュ、2次メッシュの値を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="nc">ファイル出力するデータ</param>
        protected void WriteDataMeshcode(NcConverter netcdf, NcData nc)
        {
            // MeshCode is written as a three-index slab. The first index picks the part (0 for the
            // first eight characters of the code, 1 for the rest), the second picks the row and
            // the third the column. Each call writes one full row of CountX values.
            int[] start = new int[] { 0, 0, 0 };
            int[] start_m = new int[] { 1, 0, 0 };
            int[] count = new int[] { 1, 1, nc.CountX };
            var primaryMesh = new int[nc.CountX];
            var secondaryMesh = new int[nc.CountX];

            // Codes are computed at cell centres, half a cell in from Min. With Min.Lat 35.0 and
            // Height 0.01, the first row uses y 35.005 and the next uses 35.015.
            double y = nc.Min.Lat + (nc.Size.Height / 2);
            for (int i = 0; i < nc.CountY; i++)
            {
                double x = nc.Min.Lon + (nc.Size.Width / 2);
                for (int j = 0; j < nc.CountX; j++)
                {
                    // Lonlat2Mesh must return at least eight characters, and both parts must parse
                    // as int; otherwise Substring or int.Parse throws.
                    var mesh = MeshUtility.Lonlat2Mesh(x, y, nc.SplitCount);
                    primaryMesh[j] = int.Parse(mesh.Substring(0, 8));
                    secondaryMesh[j] = int.Parse(mesh.Substring(8));
                    x += nc.Size.Width;
                }

                // Only the row index changes between calls; the part index stays 0 in start and 1
                // in start_m.
                start[1] = i;
                start_m[1] = i;
                // The two row buffers are reused for every row, and ToArray hands the writer a
                // copy of the current row.
                netcdf.PutVaraInt(VarMeshCode.Name, start, count, primaryMesh.ToArray());
                netcdf.PutVaraInt(VarMeshCode.Name, start_m, count, secondaryMesh.ToArray());
                netcdf.Sync();

                // x restarts at the first column for each row while y advances once per row, so
                // rows run from Min.Lat upward.
                y += nc.Size.Height;
            }
        }

        /// <summary>netcdfにshortの値を書き込む</summary>
        /// <typeparam name="T">MeshEntity のサブクラスの型</typeparam>
        /// <param name="netcdf">netcdf</param>
        /// <param name="mesh">値</param>
        /// <param name="startset">accessorの開始位置</param>
        /// <param name="countset">accessorの範囲</param>
        /// <param name="selector">値を返す匿名関数</param>
        protected void WriteDataShort<T>(NcConverter netcdf, CdlVariable variable, T mesh, int[] startset, int[] countset, Func<T, double> selector) where T : MeshEntity
        {
            // The selected value has Offset added, is multiplied by ReverseFactor, then is rounded
            // half away from zero. For example, 0.125 with no offset and ReverseFactor 100 gives
            // 12.5, stored as 13, and -2.5 becomes -3.
            short[] values = new short[1];
            double val = selector(mesh);
            if (variable.Offset != null) { val += variable.Offset.Value; }
            if (variable.Factor != null) { val *= variable.ReverseFactor.Value; }
            // Packed values must stay within -32768..32767 for the short cast, so selectors and
            // factors have to keep the data in that range.
            values[0] = (short)Math.Round(val, MidpointRounding.AwayFromZero);
            // One cell per call: startset and countset need one entry for each dimension of the
            // variable, with countset all ones.
            netcdf.PutVaraShort(variable.Name, startset, countset, values);
        }

        /// <summary>netcdfにintの値を書き込む</summary>
        /// <typeparam name="T">MeshEntity のサブクラスの型</typeparam>
        /// <param name="netcdf">netcdf</param>
        /// <param name="mesh">値</param>
        /// <param name="startset">accessorの開始位置</param>
        /// <param name="countset">accessorの範囲</param>
        /// <param name="selector">値を返す匿名関数</param>
        protected void WriteDataInt<T>(NcConverter netcdf, CdlVariable variable, T mesh, int[] startset, int[] countset, Func<T, double> selector) where T : MeshEntity
        {
            // The packing is the same as in WriteDataShort but the result is stored as int; a
            // ground level of 12.34 with ReverseFactor 100 becomes 1234.
            int[] values = new int[1];
            double val = selector(mesh);
            if (variable.Offset != null) { val += variable.Offset.Value; }
            if (variable.Factor != null) { val *= variable.ReverseFactor.Value; }
            values[0] = (int)Math.Round(val, MidpointRounding.AwayFromZero);
            netcdf.PutVaraInt(variable.Name, startset, countset, values);
        }

        /// <summary>netcdfにケースの最大値の値を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="maxCase">最大ケースのケース定義</param>
        /// <param name="caseCsvFolderPath">csv格納先のフォルダの物理パス</param>
        /// <param name="nc">ファイル出力するデータ</param>
        /// <returns>0=正常、0以外=異常</returns>
        protected virtual int WriteDataCaseDepthMax(NcConverter netcdf, CaseEntity maxCase, string caseCsvFolderPath, NcData nc)
        {
            // No range check is made here because ConvertCase took the grid bounds from this same
            // file.
            var caseFile = new CsvCaseDepthFile(Path.Combine(caseCsvFolderPath, maxCase.FileName)); /* csv読み込み用 */

            try
            {
                caseFile.Open();

                // s holds {y, x}; GetY and GetX turn the mesh position into indices from the grid
                // count, Min and Size, and c writes a single cell.
                int[] s = new int[2]; //{ Depth:1, Y:3, X:2 }
                int[] c = new int[] { 1, 1 };
                // Rows are read until ReadLine returns null, and the finally closes the CSV even
                // when a write throws.
                while (true)
                {
                    DepthMeshEntity mesh = caseFile.ReadLine<DepthMeshEntity>();
                    if (mesh == null) { break; }

                    s[0] = mesh.GetY(nc.CountY, nc.Min, nc.Size);
                    s[1] = mesh.GetX(nc.CountX, nc.Min, nc.Size);
                    // Glev is stored as int, and depth and speed as short, each packed with its
                    // own variable's offset and factor.
                    WriteDataInt(netcdf, VarGlev, mesh, s, c, GlevSelector); 
                    WriteDataShort(netcdf, VarDepthMax, mesh, s, c, DepthSelector);
                    WriteDataShort(netcdf, VarSpeedMax, mesh, s, c, SpeedSelector);
                    netcdf.Sync();
                }
            }
            finally
            {
                caseFile.Close();
            }

            return 0;
        }

        /// <summary>netcdfにケースの値を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="cases">ケース出力するデータの配列</param>
        /// <param name="caseCsvFolderPath">csv格納先のフォルダの物理パス</param>
        /// <param name="nc">ファイル出力するデータ</param>
        /// <param name="prog">プログレスバー（進捗）</param>
        /// <param name="subrate">ケース全体の進捗を進める幅</param>
        /// <returns>0=正常、0以外=異常</returns>
        protected virtual int WriteDataCaseDepth(NcConverter netcdf, CaseEntity[] cases, string caseCsvFolderPath, NcData nc, ref double prog, double subrate)
        {
            // s is {case index, y, x}. Index i is also the position of cases[i].Time in nc.Times,
            // which keeps each depth slice paired with its time value.
            int[] s = new int[3]; //{ Depth:2, Y:3, X:2 }
            int[] c = new int[] { 1, 1, 1 };

            for (int i = 0; i < cases.Length; i++)
            {
                ConfirmCancel();

                var file = new CsvCaseDepthFile(Path.Combine(caseCsvFolderPath, cases[i].FileName)) { IsStockData = false };

                try
                {
                    file.Open();
                    while (true)
                    {
                        DepthMeshEntity mesh = file.ReadLine<DepthMeshEntity>();
                        if (mesh == null) { break; }

                        // Every cell must lie inside the max case extent. The first row outside it
                        // stops the run with WriteError set and -1 returned, and the finally still
                        // closes the CSV; rows already written for earlier cases stay in the file.
                        if (IsOutofRange(mesh, nc.Min, nc.Max))
                        {
                            WriteError = string.Format("[{0} - {1}]浸水深・流速データファイルのメッシュが、浸水深・流速(最大値)データファイルのメッシュの範囲外にあります。", cases[i].FileName, mesh.MeshCode);
                            return -1;
                        }

                        s[0] = i;
                        s[1] = mesh.GetY(nc.CountY, nc.Min, nc.Size);
                        s[2] = mesh.GetX(nc.CountX, nc.Min, nc.Size);
                        WriteDataShort(netcdf, VarDepth_3Dim, mesh, s, c, DepthSelector);
                        WriteDataShort(netcdf, VarSpeed_3Dim, mesh, s, c, SpeedSelector);
                        netcdf.Sync();
                    }
                }
                finally
                {
                    file.Close();
                }

                // The case time is appended only after its whole file has been written without
                // error.
                nc.Times.Add(cases[i].Time);

                NotifyProgress(cases[i].FileName, (int)prog);
                prog += subrate;
            }

            // The time axis is written once, after all cases, from the accumulated Times list.
            this.WriteDataTime(netcdf, nc);
            return 0;
        }

        /// <summary>netcdfに時間の値を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="folder">出力対象とするフォルダ</param>
        /// <param name="kensakuFolderPath">THE表示データ格納先のフォルダの物理パス</param>
        /// <param name="meta">metadata</param>
        /// <param name="nc">文書出力するデータ</param>
        /// <returns>0=正常、0以外=異常</returns>
        protected virtual int WriteDataCaseTime(NcConverter netcdf, FolderEntity folder, string kensakuFolderPath, MetadataEntity meta, NcData nc)
        {
            ConfirmCancel();

            string timeFolderPath = Path.Combine(kensakuFolderPath, "TIME_CSV");
            
            // The folder is looked up again by exact, case-sensitive name. When none matches, no
            // time data is written and 0 is returned; SingleOrDefault throws if two folders share
            // the name.
            FolderEntity foldermeta = meta.Folders.SingleOrDefault(w => w.Name == folder.Name);
            if (foldermeta != null)
            {
                // The time CSV lives under KENSAKU/TIME_CSV, and CsvKensakuManager builds its file
                // name from the folder name.
                var file = new CsvCaseTimeFile(CsvKensakuManager.GetTimeFilePath(timeFolderPath, foldermeta.Name));

                // 形式チェック
                var resultFormat = file.CheckFormat();
                if (!IsOk(resultFormat)) { SetReadError(resultFormat); return -1; }

                try
                {
                    file.Open();

                    int[] s = new int[2]; //{ Y:3, X:2 }
                    int[] c = new int[] { 1, 1 };

                    while (true)
                    {
                        TimeMeshEntity mesh = file.ReadLine<TimeMeshEntity>();
                        if (mesh == null) { break; }

                        // The same range rule as the depth files applies, measured against the max
                        // case extent. The message names the folder and the offending mesh code.
                        if (IsOutofRange(mesh, nc.Min, nc.Max))
                        {
                            WriteError = string.Format("[{0} - {1}]浸水時間データファイルのメッシュが、浸水深・流速(最大値)データファイルのメッシュの範囲外にあります。", foldermeta.Name, mesh.MeshCode);
                            return -1;
                        }

                        // s is {y, x}; WriteDataCaseTimeValues writes every time-related variable
                        // at this one cell.
                        s[0] = mesh.GetY(nc.CountY, nc.Min, nc.Size);
                        s[1] = mesh.GetX(nc.CountX, nc.Min, nc.Size);

                        // TIME
                        WriteDataCaseTimeValues(netcdf, s, c, mesh);

                        netcdf.Sync();
                    }
                }
                finally
                {
                    file.Close();
                }
            }

            return 0;
        }

        /// <summary>netcdfに時間の値を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="mesh">値</param>
        /// <param name="startset">accessorの開始位置</param>
        /// <param name="countset">accessorの範囲</param>
        protected virtual void WriteDataCaseTimeValues(NcConverter netcdf, int[] startset, int[] countset, TimeMeshEntity mesh)
        {
            // Eleven variables are written per cell: the arrival and max-depth times as ints, the
            // rest as shorts. VarDepthMax and VarSpeedMax are the same variables
            // WriteDataCaseDepthMax filled, so the time file's values overwrite them here.
            WriteDataInt(netcdf, VarTArrival, mesh, startset, countset, TArrivalSelector);
            WriteDataShort(netcdf, VarDepthMax, mesh, startset, countset, DepthMaxSelector);
            WriteDataInt(netcdf, VarTMax, mesh, startset, countset, TMaxSelector);
            WriteDataShort(netcdf, VarT50, mesh, startset, countset, T50Selector);
            WriteDataShort(netcdf, VarT30, mesh, startset, countset, T30Selector);
            WriteDataShort(netcdf, VarT05, mesh, startset, countset, T05Selector);
            WriteDataShort(netcdf, VarT01, mesh, startset, countset, T01Selector);
            WriteDataShort(netcdf, VarT50Duration, mesh, startset, countset, T50DurationSelector);
            WriteDataShort(netcdf, VarSpeedMax, mesh, startset, countset, SpeedMaxSelector);
            WriteDataShort(netcdf, VarUMax, mesh, startset, countset, UMaxSelector);
            WriteDataShort(netcdf, VarVMax, mesh, startset, countset, VMaxSelector);
        }

        /// <summary>netcdfにmaxallの値を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="maxallCsvFolderPath">csv格納先のフォルダの物理パス</param>
        /// <param name="nc">ファイル出力するデータ</param>
        /// <returns>0=正常、0以外=異常</returns>
        protected virtual int WriteDataMaxall(NcConverter netcdf, string maxallCsvFolderPath, NcData nc)
        {
            // This opens its own instance of the maxall CSV rather than reusing the one
            // ConvertMaxallDepth used for checking. Only glev and maximum depth are written for
            // maxall.
            var maxallFile = new CsvMaxAllFile(Path.Combine(maxallCsvFolderPath, CsvMaxAllFile.FileName));
            try
            {
                maxallFile.Open();

                int[] s = new int[2]; //{ Depth:1, Y:3, X:2 }
                int[] c = new int[] { 1, 1 };
                while (true)
                {
                    DepthMeshEntity mesh = maxallFile.ReadLine<DepthMeshEntity>();
                    if (mesh == null) { break; }

                    s[0] = mesh.GetY(nc.CountY, nc.Min, nc.Size);
                    s[1] = mesh.GetX(nc.CountX, nc.Min, nc.Size);

                    WriteDataInt(netcdf, VarGlev, mesh, s, c, GlevSelector);
                    WriteDataShort(netcdf, VarDepthMax, mesh, s, c, DepthSelector);
                    netcdf.Sync();
                }
            }
            finally
            {
                maxallFile.Close();
            }

            return 0;
        }

        /// <summary>netcdfにmaxalltimeの値を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="maxallCsvFolderPath">csv格納先のフォルダの物理パス</param>
        /// <param name="nc">ファイル出力するデータ</param>
        /// <returns>0=正常、0以外=異常</returns>
        protected virtual int WriteDataMaxallTime(NcConverter netcdf, string maxallCsvFolderPath, NcData nc)
        {
            // This reopens the maxalltime CSV with a new instance. Each row's cell is found from
            // the grid built from both the time and dzone extents.
            var maxallFile = new CsvMaxAllTimeFile(Path.Combine(maxallCsvFolderPath, CsvMaxAllTimeFile.FileName));
            try
            {
                maxallFile.Open();

                int[] s = new int[2]; //{ Y:3, X:2 }
                int[] c = new int[] { 1, 1 };
                while (true)
                {
                    TimeMeshEntity mesh = maxallFile.ReadLine<TimeMeshEntity>();
                    if (mesh == null) { break; }

                    s[0] = mesh.GetY(nc.CountY, nc.Min, nc.Size);
                    s[1] = mesh.GetX(nc.CountX, nc.Min, nc.Size);

                    WriteDataMaxallTimeValues(netcdf, s, c, mesh);

                    netcdf.Sync();
                }
            }
            finally
            {
                maxallFile.Close();
            }

            return 0;
        }

        /// <summary>netcdfにmaxalltimeの値を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="startset">accessorの開始位置</param>
        /// <param name="countset">accessorの範囲</param>
        /// <param name="mesh">値</param>
        protected virtual void WriteDataMaxallTimeValues(NcConverter netcdf, int[] startset, int[] countset, TimeMeshEntity mesh)
        {
            // Maxalltime keeps three layers per cell. VarT50DurationLongest reads the same
            // DrainContinueTime05 field that the case time output writes into VarT50Duration.
            WriteDataShort(netcdf, VarDepthMax, mesh, startset, countset, DepthMaxSelector);
            WriteDataShort(netcdf, VarT50DurationLongest, mesh, startset, countset, T50DurationSelector);
            WriteDataShort(netcdf, VarSpeedMax, mesh, startset, countset, SpeedMaxSelector);
        }

        /// <summary>netcdfに汎用可触域の値を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="codeFolderPath">コードフォルダの物理パス</param>
        /// <param name="nc">ファイル出力するデータ</param>
        /// <returns>0=正常、0以外=異常</returns>
        protected virtual int WriteDataMaxallDzone(NcConverter netcdf, string codeFolderPath, NcData nc)
        {
            // This path is built exactly as in ConvertMaxallTime, so the file checked there is the
            // one streamed here.
            string dzoneFolderPath = Path.Combine(codeFolderPath, FolderIdDzone);
            string dzoneCsvFolderPath = Path.Combine(dzoneFolderPath, DataManager.GetCsvFolderName(dzoneFolderPath));
            string myDzoneFile = Path.Combine(dzoneCsvFolderPath, CsvDzoneFile.FileName);
            var dzoneFile = GetDzoneFileInstance(myDzoneFile);

            try
            {
                dzoneFile.Open();

                int[] s = new int[2]; //{ Depth:1, Y:3, X:2 }
                int[] c = new int[] { 1, 1 };
                while (true)
                {
                    DzoneMeshEntity mesh = dzoneFile.ReadLine<DzoneMeshEntity>();
                    if (mesh == null) { break; }

                    s[0] = mesh.GetY(nc.CountY, nc.Min, nc.Size);
                    s[1] = mesh.GetX(nc.CountX, nc.Min, nc.Size);

                    // ZoneType is packed like any other short layer; the meaning of its values is
                    // described by the flag_masks and flag_meanings set on VarDzone in Convert.
                    WriteDataShort(netcdf, VarDzone, mesh, s, c, DzoneSelector);
                    netcdf.Sync();
                }
                
            }
            finally
            {
                dzoneFile.Close();
            }

            return 0;
        }

        /// <summary>netcdfに津波高さ分布の値を書き込む</summary>
        /// <param name="netcdf">netcdf</param>
        /// <param name="codeFolderPath">コードフォルダの物理パス</param>
        /// <param name="nc">ファイル出力するデータ</param>
        /// <returns>0=正常、0以外=異常</returns>
        protected virtual int WriteDataMaxallHighestwl(NcConverter netcdf, string codeFolderPath, NcData nc)
        {
            // This is a hook for the tsunami-height layer. In this class it writes nothing and
            // reports success, consistent with GetHighestwlFileInstance returning null.
            return 0;
        }

        /// <summary>netcdfに浸水深の値を書き込む</summary>
        /// <param name="mesh">値</param>
        /// <returns>浸水深の値</returns>
        protected double GlevSelector(DepthMeshEntity mesh) { return mesh.Altitude; }

        /// <summary>netcdfに浸水深の値を書き込む</summary>
        /// <param name="mesh">値</param>
        /// <returns>浸水深の値</returns>
        protected double DepthSelector(DepthMeshEntity mesh) { return mesh.FloodDepth; }

        /// <summary>netcdfに速度の値を書き込む</summary>
        /// <param name="mesh">値</param>
        /// <returns>流速の値</returns>
        protected double SpeedSelector(DepthMeshEntity mesh) { return mesh.FlowSpeed; }

        /// <summary>netcdfに浸水開始時間の値を書き込む</summary>
        /// <param name="mesh">値</param>
        /// <returns>浸水開始時間の値</returns>
        protected double TArrivalSelector(TimeMeshEntity mesh)
        {
            // A missing start time is replaced by VarTArrival's own fill value before packing;
            // FillValue.Value throws if that variable has no fill value set.
            return !mesh.FloodStartTime.HasValue ? (double)VarTArrival.FillValue.Value : (double)mesh.FloodStartTime.Value;
        }

        /// <summary>netcdfに最大浸水深の値を書き込む</summary>
        /// <param name="mesh">値</param>
        /// <returns>最大浸水深の値</returns>
        protected double DepthMaxSelector(TimeMeshEntity mesh) { return mesh.FloodMaxDepth; }

        /// <summary>netcdfに最大浸水深の時刻の値を書き込む</summary>
        /// <param name="mesh">値</param>
        /// <returns>最大浸水深の時刻の値</returns>
        protected double TMaxSelector(TimeMeshEntity mesh)
        {
            // The same fallback rule as TArrivalSelector applies, using VarTMax's fill value.
            return !mesh.FloodMaxDepthTime.HasValue ? (double)VarTMax.FillValue.Value : (double)mesh.FloodMaxDepthTime.Value;
        }

        /// <summary>netcdfに浸水解消時間0.50mの値を書き込む</summary>
        /// <param name="mesh">値</param>
        /// <returns>浸水解消時間0.50mの値</returns>
        protected double T50Selector(TimeMeshEntity mesh)
        {
            // Each drain-time selector falls back to the fill value of the variable it feeds
            // (VarT50, VarT30, VarT05, VarT01), so the fallback matches its target in
            // WriteDataCaseTimeValues.
            return !mesh.DrainTime05.HasValue ? (double)VarT50.FillValue.Value : (double)mesh.DrainTime05.Value;
        }

        /// <summary>netcdfに浸水解消時間0.30mの値を書き込む</summary>
        /// <param name="mesh">値</param>
        /// <returns>浸水解消時間.30mの値</returns>
        protected double T30Selector(TimeMeshEntity mesh)
        {
            return !mesh.DrainTime03.HasValue ? (double)VarT30.FillValue.Value : (double)mesh.DrainTime03.Value;
        }

        /// <summary>netcdfに浸水解消時間0.05mの値を書き込む</summary>
        /// <param name="mesh">値</param>
        /// <returns>浸水解消時間0.05mの値</returns>
        protected double T05Selector(TimeMeshEntity mesh)
        {
            return !mesh.DrainTime005.HasValue ? (double)VarT05.FillValue.Value : (double)mesh.DrainTime005.Value;
        }

        /// <summary>netcdfに浸水解消時間0.01mの値を書き込む</summary>
        /// <param name="mesh">値</param>
        /// <returns>浸水解消時間0.01mの値</returns>
        protected double T01Selector(TimeMeshEntity mesh)
        {
            return !mesh.DrainTime001.HasValue ? (double)VarT01.FillValue.Value : (double)mesh.DrainTime001.Value;
        }

        /// <summary>netcdfに最大浸水深が0.50m以下の継続時間の値を書き込む</summary>
        /// <param name="mesh">値</param>
        /// <returns>最大浸水深が0.50m以下の継続時間の値</returns>
        protected double T50DurationSelector(TimeMeshEntity mesh) { return mesh.DrainContinueTime05; }

        /// <summary>netcdfに最大流速の値を書き込む</summary>
        /// <param name="mesh">値</param>
        /// <returns>最大流速の値</returns>
        protected double SpeedMaxSelector(TimeMeshEntity mesh) { return mesh.MaxFlowSpeed; }

        /// <summary>netcdfに最大流速U成分の値を書き込む</summary>
        /// <param name="mesh">値</param>
        /// <returns>最大流速U成分の値</returns>
        protected double UMaxSelector(TimeMeshEntity mesh)
        {
            // The U and V components fall back to the VarUMax and VarVMax fill values; only the
            // case time output uses them in this class.
            return !mesh.MaxFlowSpeedX.HasValue ? (double)VarUMax.FillValue.Value : (double)mesh.MaxFlowSpeedX.Value;
        }

        /// <summary>netcdfに最大流速V成分の値を書き込む</summary>
        /// <param name="mesh">値</param>
        /// <returns>最大流速V成分の値</returns>
        protected double VMaxSelector(TimeMeshEntity mesh)
        {
            return !mesh.MaxFlowSpeedY.HasValue ? (double)VarVMax.FillValue.Value : (double)mesh.MaxFlowSpeedY.Value;
        }

        /// <summary>netcdfに汎用的可触域の値を書き込む</summary>
        /// <param name="mesh">値</param>
        /// <returns>汎用的可触域の値</returns>
        protected double DzoneSelector(DzoneMeshEntity mesh) { return mesh.ZoneType; }

        /// <summary>netcdfに津波高さの値を書き込む</summary>
        /// <param name="mesh">値</param>
        /// <returns>津波高さの値</returns>
        protected double HighestwlSelector(HighestWlEntity mesh) { return mesh.HighestWl; }

        /// <summary>netcdfにフルード数の値を書き込む</summary>
        /// <param name="mesh">値</param>
        /// <returns>フルード数の値</returns>
        protected double FroudeSelector(HighestWlEntity mesh) { return mesh.Froude; }

        /// <summary>Maxallの変数を取得</summary>
        /// <returns>Maxallの変数</returns>
        protected virtual CdlVariable[] GetMaxallVariables()
        {
            // Hook: a derived converter can return a different maxall variable list; here the base
            // list is returned unchanged.
            return NetCdfConverter.MaxallVariables();
        }

        /// <summary>Maxalltimeの変数を取得</summary>
        /// <param name="timeUnit">timeのユニット</param>
        /// <returns>Maxalltimeの変数</returns>
        protected virtual CdlVariable[] GetMaxallTimeVariables(string timeUnit)
        {
            // Hook: the time unit is passed through so the time-related variables carry the same
            // reference time as the case files.
            return NetCdfConverter.MaxallTimeVariables(timeUnit);
        }

        /// <summary>ケースのグローバル属性を作成</summary>
        /// <param name="meta">metadata</param>
        /// <param name="casedef">casedefine</param>
        /// <param name="wl">潮位観測地点</param>
        /// <param name="caseName">ケースの名称</param>
        /// <returns>ケースのグローバル属性</returns>
        protected virtual CdlGlobalAttribute[] GetGlobalAttributesCase(MetadataEntity meta, CaseDefineEntity casedef, WlStationEntity wl, string caseName)
        {
            // SubTitleCase is null in this class, and string.Format renders null as empty, so the
            // title is FileIdentifier followed by empty full-width parentheses. casedef, wl and
            // caseName are only available for overrides.
            return GetGlobalAttributesCommon(meta, SubTitleCase);
        }

        /// <summary>maxallのグローバル属性を作成</summary>
        /// <param name="meta">metadata</param>
        /// <returns>maxallのグローバル属性</returns>
        protected virtual CdlGlobalAttribute[] GetGlobalAttributesMaxAll(MetadataEntity meta)
        {
            return GetGlobalAttributesCommon(meta, SubTitleMaxAll);
        }

        /// <summary>maxalltimeのグローバル属性を作成</summary>
        /// <param name="meta">metadata</param>
        /// <returns>maxalltimeのグローバル属性</returns>
        protected virtual CdlGlobalAttribute[] GetGlobalAttributesMaxAllTime(MetadataEntity meta)
        {
            return GetGlobalAttributesCommon(meta, SubTitleMaxAllTime);
        }

        /// <summary>グローバル属性の共通処理を作成</summary>
        /// <param name="meta">metadata</param>
        /// <param name="subtitle">カテゴリの表示名</param>
        /// <returns>グローバル属性</returns>
        protected virtual CdlGlobalAttribute[] GetGlobalAttributesCommon(MetadataEntity meta, string subtitle)
        {
            // reference
            string reference = string.Format("{0},{1}", GetMetaInfo(meta.Infos, "識別情報", "タイトル"), GetMetaInfo(meta.Infos, "問合せ先", "作成者_組織名"));

            // history
            DateTime datetmp;
            // reference, built just above, joins the title and the creator organisation with a
            // comma; it becomes "," when both are missing, since GetMetaInfo returns empty
            // strings.
            string history = string.Empty;
            // history stays empty unless the identification date parses as eight-digit yyyyMMdd; a
            // valid date is written as yyyy-MM-dd followed by " created".
            if (DateTime.TryParseExact(GetMetaInfo(meta.Infos, "識別情報", "日付"), "yyyyMMdd", System.Globalization.DateTimeFormatInfo.CurrentInfo, System.Globalization.DateTimeStyles.None, out datetmp))
            {
                history = string.Format("{0:yyyy-MM-dd} created", datetmp);
            }

            // global attribute
            return new CdlGlobalAttribute[] {
                new CdlGlobalAttribute("title", string.Format("{0}（{1}）", meta.FileIdentifier, subtitle)),
                new CdlGlobalAttribute("Conventions", "CF-1.6"),
                new CdlGlobalAttribute("institution", GetMetaInfo(meta.Infos, "問合せ先", "管理者_組織名")),
                new CdlGlobalAttribute("source", GetMetaInfo(meta.Infos, "識別情報", "要約")),
                new CdlGlobalAttribute("history", history),
                new CdlGlobalAttribute("references", reference),
                new CdlGlobalAttribute("comment", string.Empty),
            };
        }

        /// <summary>津波高さ分布ファイルのインスタンスを取得する</summary>
        /// <param name="codeFolderPath">コードフォルダの物理パス</param>
        /// <returns>津波高さ分布ファイル</returns>
        protected virtual SinsuiCore.BuisinessLogic.Files.CsvHighestWlFile GetHighestwlFileInstance(string codeFolderPath)
        {
            // Returning null means no tsunami-height file, so ConvertMaxallDepth skips its format
            // check and GetMinMaxCoordinate ignores it.
            return null;
        }
        
        /// <summary>メッシュが範囲外かどうかの判定</summary>
        /// <typeparam name="T">MeshEntity のサブクラスの型</typeparam>
        /// <param name="mesh">値</param>
        /// <param name="min">最小座標</param>
        /// <param name="max">最大座標</param>
        /// <returns>true=範囲外、false=範囲内</returns>
        protected bool IsOutofRange<T>(T mesh, CoordinateEntity min, CoordinateEntity max) where T : MeshEntity
        {
            // Edges equal to the bounds count as inside. Only P1Coordinate is tested against the
            // minimum and P3Coordinate against the maximum; with Min.Lon 139.5, a cell whose P1
            // lon is 139.49 is out of range.
            if (mesh.P1Coordinate.Lon < min.Lon) { return true; }
            if (mesh.P1Coordinate.Lat < min.Lat) { return true; }
            if (mesh.P3Coordinate.Lon > max.Lon) { return true; }
            if (mesh.P3Coordinate.Lat > max.Lat) { return true; }
            return false;
        }

        /// <summary>maxalltimeの変数を取得する</summary>
        /// <param name="meta">metadata</param>
        /// <param name="codeFolderPath">コードフォルダの物理パス</param>
        /// <param name="caseName">ケースの名称</param>
        /// <returns>maxalltimeのケースデータ</returns>
        protected virtual NcData CreateMaxallTimeNcData(MetadataEntity meta, string codeFolderPath, string caseName)
        {
            // 潮位観測地点の取得
            string kensakuFolderPath = Path.Combine(codeFolderPath, "KENSAKU");
            // Stations are reloaded from KENSAKU here, separately from ConvertCase; a null list
            // makes this method return null.
            List<WlStationEntity> entities = GetWlStationEntity(kensakuFolderPath);
            if (entities == null) { return null; }

            // GetMaxallTimeWl returns null in this class, so WlStation stays null unless a derived
            // converter chooses a station.
            var casewl = GetMaxallTimeWl(entities); // 観測地点の取得方法を切り替え

            var result = CreateNcData(meta, caseName);
            result.WlStation = casewl;
            return result;
        }

        /// <summary>maxalltimeの観測地点の取得</summary>
        /// <param name="entities">潮位観測地点リスト</param>
        /// <returns>観測地点のMaxall最大値のケース</returns>
        protected virtual WlStationEntity GetMaxallTimeWl(List<WlStationEntity> entities)
        {
            return null;
        }

        /// <summary>最大値と最小値の取得</summary>
        /// <param name="file">値の元になるcsvFile</param>
        /// <param name="nc">ケースデータ</param>
        protected virtual void GetMinMaxCoordinate<T>(T file, NcData nc) where T : CsvFile
        {
            // A null file is ignored, which lets callers pass optional files such as the
            // tsunami-height file.
            if (file == null) { return; }
            // nc starts with Min at 160/60 and Max at 110/10, an inverted box, so a first file
            // whose corners lie inside those values replaces them, and each later file can only
            // widen the box. LeftLower 139.5/35.0 followed by 139.4/35.2 leaves Min at 139.4/35.0.
            nc.Min.Lon = Math.Min(nc.Min.Lon, file.LeftLower.Lon);
            nc.Min.Lat = Math.Min(nc.Min.Lat, file.LeftLower.Lat);
            nc.Max.Lon = Math.Max(nc.Max.Lon, file.RightUpper.Lon);
            nc.Max.Lat = Math.Max(nc.Max.Lat, file.RightUpper.Lat);
        }
        
        /// <summary>メッシュの情報を設定</summary>
        /// <param name="meshcode">値の元になるメッシュコード</param>
        /// <param name="nc">ケースデータ</param>
        protected virtual void SetMeshInfo(string meshcode, NcData nc)
        {
            // 東西解像度（経度線方向の間隔）と南北解像度（緯度線方向の間隔）
            nc.SplitCount = MeshUtility.GetSplitCount(meshcode);
            // CountX and CountY are computed on each read from Min, Max and Size, so they are
            // meaningful only once this has run and all GetMinMaxCoordinate calls are done.
            nc.Size = MeshUtility.GetMeshSize(nc.SplitCount);
        }

        /// <summary>ケースのFolderEntity取得</summary>
        /// <param name="meta">metadata</param>
        /// <param name="caseName">ケースの名称</param>
        /// <returns>FolderEntity</returns>
        protected FolderEntity GetFolderEntity(MetadataEntity meta, string caseName)
        {
            string name = caseName.ToUpper();
            // The match is case-insensitive; SingleOrDefault returns null when no folder matches
            // and throws if two folder names differ only by case.
            return meta.Folders.SingleOrDefault(f => f.Name.ToUpper() == name);
        }
        
        /// <summary>VarLon と VarLat の開始値と値の増分を取得する</summary>
        /// <param name="offset">最小座標</param>
        /// <param name="factor">東西解像度（経度線方向の間隔）と南北解像度（緯度線方向の間隔）</param>
        protected virtual void SetLonLatVariable(CoordinateEntity offset, MeshSizeEntity factor)
        {
            // The offsets point at the centre of the first cell, matching the indices written by
            // WriteDataLat and WriteDataLon. Min.Lon 139.5 with Width 0.0125 gives offset
            // 139.50625, so index 4 decodes to 139.55625. VarLon and VarLat are shared, so each
            // output must call this before defining its variables.
            VarLon.Offset.Value = offset.Lon + (factor.Width / 2);
            VarLon.Factor.Value = factor.Width;
            VarLat.Offset.Value = offset.Lat + (factor.Height / 2);
            VarLat.Factor.Value = factor.Height;
        }

        /// <summary>time単位を算出する</summary>
        /// <param name="meta">metadata</param>
        /// <param name="wl">潮位観測地点</param>
        /// <returns>time単位</returns>
        protected virtual string GetTimeUnit(MetadataEntity meta, WlStationEntity wl)
        {
            // metadataからｎｃファイル作成のための項目を算出
            DateTime absolutedate = GetAbsoluteTime(meta, wl);
            // The unit text has the form "minutes since yyyy-MM-dd HH:mm:ss +9:00", with the
            // reference time from GetAbsoluteTime; time values in the file count minutes from that
            // point.
            return string.Format("minutes since {0:yyyy-MM-dd HH:mm:ss} +9:00", absolutedate);
        }

        /// <summary>親フォルダ上の絶対時間を取得</summary>
        /// <param name="meta">metadata</param>
        /// <param name="wl">潮位観測地点</param>
        /// <returns>絶対時間</returns>
        protected virtual DateTime GetAbsoluteTime(MetadataEntity meta, WlStationEntity wl)
        {
            // 暫定対応
            return new DateTime(2015, 7, 1, 0, 0, 0);
        }

        /// <summary>meta情報の取得</summary>
        /// <param name="infos">メタ情報</param>
        /// <param name="classification">大項目</param>
        /// <param name="item">項目</param>
        /// <returns>meta情報</returns>
        protected string GetMetaInfo(List<MetaInfoEntity> infos, string classification, string item)
        {
            // The entry must match both classification and item exactly. SingleOrDefault throws if
            // such an entry appears twice, and a missing entry yields an empty string rather than
            // null.
            var meta = infos.SingleOrDefault(i => i.Classsification == classification && i.Item == item);
            if (meta == null) { return string.Empty; }
            return meta.Value;
        }
    }
}
