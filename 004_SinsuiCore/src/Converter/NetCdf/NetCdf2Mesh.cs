/*
 * Converts NetCDF numerical-analysis results into per-mesh CSV files. Convert loads the metadata,
 * then ConvertCase walks each case folder the metadata lists. For each folder it opens that
 * folder's .nc file once and writes a time CSV (when HasTime is true), one max-depth CSV, and one
 * depth CSV per non-max case entry. ConvertMaxAll then opens two envelope .nc files and writes the
 * max-all, max-all-time and dzone CSVs. The NetCDF writers share one pattern: count the effective
 * values for the header, read the grid one y row at a time, skip cells whose key variable is not
 * effective, and add the written path to OutputFiles; separate helpers build dzone and
 * highest-water-level CSVs from CDL text values held in tempFile.
 */
using SinsuiCore.BuisinessLogic;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.Utility;
using MeshLib.Entity;
using NetCdfLib.Entity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Utility.CSV;
using Utility.Extensions;

namespace SinsuiCore.Converter.NetCdf
{
    /// <summary>
    /// 数値解析結果(NetCDF)のメッシュ化を行う
    /// </summary>
    public class NetCdf2Mesh : NetCdfConverter
    {
        // Globalを示すVariableId
        protected const int VAR_ID_GLOBAL = -1;

        /// <summary>
        /// 変数に時間(time)が含まれるかを確認
        /// </summary>
        protected virtual bool HasTime { get { return true; } }

        /// <summary>
        /// 出力ファイルパスリスト
        /// </summary>
        public List<string> OutputFileList { get; set; } = new List<string>();

        /// <summary>
        /// CDLファイル入力時に出力するエラー情報
        /// </summary>
        public List<CdlReadError> CdlReadError { get; private set; } = new List<CdlReadError>();

        /// <summary>
        /// Supplies the raw string values of a CDL variable to GetValues. One instance is held for
        /// the converter's lifetime, so every CDL read made by this object goes through it.
        /// </summary>
        protected Cdl2CsvTempFile tempFile = new Cdl2CsvTempFile();

        /// <summary>
        ///  コンストラクタ
        /// </summary>
        /// <param name="cancel">キャンセル指示用</param>
        public NetCdf2Mesh(CancellationTokenSource cancel) : base(cancel)
        {
        }

        /// <summary>
        /// メッシュ化を行う
        /// </summary>
        /// <param name="codeFolderPath">災害ID格納フォルダパス</param>
        /// <returns>0：正常、0以外：異常</returns>
        public int Convert(string codeFolderPath)
        {
            // Only OperationCanceledException is caught here. Any other exception from the
            // metadata, file I/O, the NetCDF library or a Single lookup propagates out of Convert
            // to the caller.
            try
            {
                //// メタデータの取得
                MetadataEntity meta = GetMetadataEntity(codeFolderPath);
                // A missing metadata entity stops the run before any progress is reported or any
                // file is written.
                if (meta == null) return -1;
                //// ケース毎に処理する
                ConfirmCancel();
                NotifyProgress(codeFolderPath, 0);
                // The envelope step runs only after every case folder has converted without
                // ConvertCase returning non-zero. A failure in a later folder still leaves the
                // earlier folders' CSVs on disk.
                if (ConvertCase(codeFolderPath, meta) != 0) return -1;
                //// 最大包絡線に処理する
                ConfirmCancel();
                // Its integer result is not inspected, so Convert returns 0 whatever ConvertMaxAll
                // reports, as long as it does not throw.
                ConvertMaxAll(codeFolderPath, meta);
            }
            catch (OperationCanceledException)
            {
                // キャンセルされた場合は、処理を終了する
            }
            // Cancellation is caught above and still falls through to this return, so a cancelled
            // run reports 0 just like a run that finished; only a missing metadata entity or case
            // definition yields -1.
            return 0;
        }

        /// <summary>
        /// 各ケースに関する処理を行う
        /// </summary>
        /// <param name="codeFolderPath">災害IDフォルダパス</param>
        /// <param name="meta">メタデータ情報</param>
        /// <returns>0：正常、0以外：異常</returns>
        protected virtual int ConvertCase(string codeFolderPath, MetadataEntity meta)
        {
            // The KENSAKU folder under the code folder is shared by all cases; each case's time
            // CSV is written into its TIME_CSV subfolder.
            string filesFolder = Path.Combine(codeFolderPath, "KENSAKU");
            //// 全体の処理で70％であり、フォルダで均等に分配して計算させる
            double folderProgress = 70d / meta.Folders.Count;
            // Progress from 0 to 70 is split evenly across folders. With 4 folders, folderProgress
            // is 17.5, so the third folder starts at 35 and the loop ends at 70, matching the 70
            // that ConvertMaxAll reports next. An empty Folders list divides by zero to give
            // infinity, but the loop body then never runs.
            double beforeFolderProgress = 0;
            //// メタデータに記載される各フォルダ内のncファイルをメッシュ化する
            foreach (FolderEntity folder in meta.Folders)
            {
                // casePath is the case folder under the code folder; its CSV outputs go into the
                // subfolder named by DataManager.GetCsvFolderName.
                string casePath = Path.Combine(codeFolderPath, folder.Name);
                string caseFilesPath = CreatePathDirectory(new string[]{ casePath, DataManager.GetCsvFolderName(folder.Name) });
                // The .nc file is named after the last segment of casePath. For a folder named
                // C01, it is read from <code>/C01/C01 plus NcExtension.
                string ncPath = Path.Combine(casePath, Path.GetFileName(casePath) + NcExtension);
                //// NETCDFファイルの読み込みを行う
                ConfirmCancel();
                // Reports the folder's starting progress before the CDL and NetCDF reads, so a
                // slow open still shows which file is being processed.
                NotifyProgress(Path.GetFileName(ncPath), (int)beforeFolderProgress);
                //// CDLを読み込む
                CaseDefineEntity caseDefine = GetCaseDefineEntity(casePath);
                // A folder with no case definition aborts the whole run with -1. Folders already
                // processed keep their outputs.
                if (caseDefine == null) return -1;
                // Each case entry gets an equal share of the folder's progress. With a 17.5 share
                // and 5 cases, each case adds 3.5.
                var variableProgress = folderProgress / caseDefine.Cases.Count;
                var progress = beforeFolderProgress;
                // nc is declared outside the try so that the finally block can close it only when
                // the constructor actually produced an instance.
                NcLib.NcConverter nc = null;
                try
                {
                    nc = new NcLib.NcConverter();
                    // If Open throws, the finally block still closes the constructed converter
                    // before the exception leaves ConvertCase.
                    nc.Open(ncPath);
                    // The Cdl read once here describes the dimensions and variables used by every
                    // conversion of this file below.
                    Cdl cdl = NetCdfUtil.ReadNcInfo(nc);
                    // HasTime is virtual and true in this class; a subclass returning false skips
                    // the time CSV for every case.
                    if (HasTime)
                    {
                        //// 時間とメッシュコードのデータ格納用フォルダのパスを作成する
                        string timeCsvFolderPath = CreatePathDirectory(new string[] { filesFolder, "TIME_CSV" });
                        //// CSV格納先ファイル名を作成
                        string timeFileName = GetTimeCsvFileName(folder.Name);
                        //// 出力先フルパスを作成
                        string fullPath = Path.Combine(timeCsvFolderPath, timeFileName);
                        //// FMA-11-BP-Time-CSVファイルを作成
                        ConfirmCancel();
                        NotifyProgress(timeFileName, (int)progress);
                        // The time CSV goes to the shared TIME_CSV folder with a per-case name
                        // from GetTimeCsvFileName, not to the case's own CSV folder.
                        ConvertBpTimeNc(nc, cdl, fullPath);
                    }
                    //// FMA-11-BPファイルを作成
                    //// 1ケースのMAXを特定する
                    var maxCase = caseDefine.Cases.Single(c => c.IsMax);
                    // Single demands exactly one IsMax entry in the case definition. None, or more
                    // than one, throws InvalidOperationException, which Convert does not catch.
                    string maxPath = Path.Combine(caseFilesPath, maxCase.FileName);
                    NotifyProgress(maxCase.FileName, (int)progress);
                    // progress is advanced before the conversion runs, so each NotifyProgress call
                    // reports the value at the start of that file.
                    progress += variableProgress;
                    ConvertBpDepthMaxNc(nc, cdl, maxPath);
                    //// FMA-1-BPファイルを作成
                    var case1 = caseDefine.Cases.Where(c => !c.IsMax).ToArray();
                    // The loop index is passed as the time index. The k-th non-max case, in Cases
                    // order, reads time slice k, so with Cases [max, A, B], A reads slice 0 and B
                    // reads slice 1.
                    for (int i = 0; i < case1.Length; i++)
                    {
                        var variableMesh = case1[i];
                        string detailPath = Path.Combine(caseFilesPath, variableMesh.FileName);
                        ConfirmCancel();
                        NotifyProgress(variableMesh.FileName, (int)progress);
                        progress += variableProgress;
                        ConvertBpDepthNc(nc, cdl, detailPath, i);
                    }
                }
                finally
                {
                    // Runs whether the conversions finished or threw, so the NetCDF handle is
                    // released before the next folder or before the exception propagates.
                    if (nc != null) nc.Close(false);
                }
                //// フォルダ分の進捗度数を足す
                beforeFolderProgress += folderProgress;
            }
            // Reached only when every folder had a case definition; exceptions leave the method
            // instead of returning a code.
            return 0;
        }

        /// <summary>
        /// 最大包絡線についての処理を実行する
        /// </summary>
        /// <param name="codeFolderPath">災害ID格納フォルダパス</param>
        /// <param name="meta">メタデータ情報</param>
        /// <returns>0：正常、0以外：異常</returns>
        protected virtual int ConvertMaxAll(string codeFolderPath, MetadataEntity meta)
        {
            // 最大包絡線ファイルを格納しているフォルダのパス
            string maxAllFilesFolder = Path.Combine(codeFolderPath, FolderIdMaxall);
            // 最大包絡線ファイルのメッシュコードを格納するフォルダパス
            string maxAllCsvFolder = CreatePathDirectory(new string[]
            {
                maxAllFilesFolder, 
                DataManager.GetCsvFolderName(maxAllFilesFolder) 
            });
            ////NCの読み込みを行う
            var maxAllFile = Path.GetFileNameWithoutExtension(CsvMaxAllFile.FileName) + NcExtension;
            // The envelope .nc file reuses the max-all CSV file name with its extension swapped
            // for NcExtension, inside the FolderIdMaxall folder.
            var maxAllncPath = Path.Combine(maxAllFilesFolder, maxAllFile);
            // Same open-in-try, close-in-finally pattern as ConvertCase, so a failed open or read
            // still closes the handle.
            NcLib.NcConverter nc = null;
            try
            {
                nc = new NcLib.NcConverter();
                nc.Open(maxAllncPath);
                var cdl = NetCdfUtil.ReadNcInfo(nc);
                //// FMA-max-allを作成
                var maxAllMeshPath = Path.Combine(maxAllCsvFolder, CsvMaxAllFile.FileName);
                ConfirmCancel();
                // From here on, progress uses fixed steps: 70 for max-all, then 80 and 90 for the
                // time-file outputs.
                NotifyProgress(maxAllMeshPath, 70);
                ConvertMaxallNc(nc, cdl, maxAllMeshPath);
                //// FMA-max-highestwlを作成
                ConfirmCancel();
                // ConvertHighestwlNc has an empty body in this class, so nothing is written here
                // unless a subclass overrides it; it receives the code folder rather than a CSV
                // path.
                ConvertHighestwlNc(nc, cdl, codeFolderPath);
            }
            finally
            {
                // The first envelope file is closed before the time envelope file is opened, so
                // only one handle is open at a time.
                if (nc != null) nc.Close(false);
            }

            // 最大包絡線ファイル時系列
            var maxAllTimeFile = Path.GetFileNameWithoutExtension(CsvMaxAllTimeFile.FileName) + NcExtension;
            // The time envelope .nc file is located the same way, from CsvMaxAllTimeFile's name
            // with NcExtension.
            var maxAllTimefncPath = Path.Combine(maxAllFilesFolder, maxAllTimeFile);
            NcLib.NcConverter timeNc = null;
            try
            {
                timeNc = new NcLib.NcConverter();
                timeNc.Open(maxAllTimefncPath);
                var cdl = NetCdfUtil.ReadNcInfo(timeNc);
                //// FMA-max-all-timeを作成
                var maxAllTimeCsvPath = Path.Combine(maxAllCsvFolder, CsvMaxAllTimeFile.FileName);
                ConfirmCancel();
                NotifyProgress(maxAllTimeCsvPath, 80);
                ConvertMaxallTimeNc(timeNc, cdl, maxAllTimeCsvPath);
                //// dzone
                var dzonePath = Path.Combine(codeFolderPath, FolderIdDzone, DataManager.GetCsvFolderName(FolderIdDzone), CsvDzoneFile.FileName);
                ConfirmCancel();
                NotifyProgress(dzonePath, 90);
                ConvertDzoneNc(timeNc, cdl, dzonePath);
            }
            finally
            {
                // Closes the time envelope file even when the dzone or max-all-time conversion
                // throws.
                if (timeNc != null) timeNc.Close(false);
            }
            // Returns 0 whenever it reaches the end; every failure surfaces as an exception
            // instead.
            return 0;
        }

        /// <summary>
        /// 指定ケースの最大包絡線内の各メッシュ最大水位変化
        /// </summary>
        /// <param name="nc">nc</param>
        /// <param name="cdl">cdl</param>
        /// <param name="csvPath">csvパス</param>
        protected void ConvertBpDepthMaxNc(NcLib.NcConverter nc, Cdl cdl, string csvPath)
        {
            //// 出力時に必要な要素を取得
            //// valueの計測
            var valueCount = GetMeshCount(nc, cdl, VarDepthMax.Name);
            // The header count comes from a separate full pass over VarDepthMax using the same
            // IsEffectiveValue test as the row filter below, so it equals the number of data rows
            // written.
            int countX = GetCountX(cdl.Dimensions);
            int countY = GetCountY(cdl.Dimensions);
            var meshCode = cdl.GetVariableByName(VarMeshCode.Name);
            var glev = cdl.GetVariableByName(VarGlev.Name);
            var depthMax = cdl.GetVariableByName(VarDepthMax.Name);
            var speedMax = cdl.GetVariableByName(VarSpeedMax.Name);
            // The writer is disposed at the end of the using block, before the path is recorded in
            // OutputFiles.
            using (var writer = new CsvDepthWriter(csvPath, CsvEnc))
            {
                writer.WriteHeader(valueCount);
                for (int y = 0; y < countY; y++)
                {
                    // These two-dimensional variables are indexed [y, x]: start selects row y, and
                    // count reads one row of countX cells.
                    int[] start = new int[] { y, 0 };
                    int[] count = new int[] { 1, countX };
                    // Mesh codes for the same row are read alongside the values, so meshs[x] and
                    // the value arrays line up by x.
                    var meshs = NetCdfUtil.ReadMeshCode(nc, meshCode, 0, y, countX, 1);
                    var glevs = NetCdfUtil.ReadDataInt(nc, glev.Id, glev.Type, start, count);
                    var depthMaxs = NetCdfUtil.ReadDataInt(nc, depthMax.Id, depthMax.Type, start, count);
                    var speedMaxs = NetCdfUtil.ReadDataInt(nc, speedMax.Id, speedMax.Type, start, count);
                    for (int x = 0; x < meshs.Length; x++)
                    {
                        // depthMax alone decides whether a row is written. A cell with a valid
                        // glev or speed but a non-effective depth is dropped.
                        if (NetCdfUtil.IsEffectiveValue(depthMaxs[x], depthMax))
                        {
                            //// 出力列を作成
                            var cols = new List<string>();
                            cols.Add(meshs[x].MeshCode);
                            // ToCol returns an empty string for the fill value. Otherwise it
                            // scales the value and formats it with 0.##, so 1.234 becomes 1.23 and
                            // 2.0 becomes 2.
                            cols.Add(ToCol(glevs[x], glev, "0.##"));
                            cols.Add(ToCol(depthMaxs[x], depthMax, "0.##"));
                            cols.Add(ToCol(speedMaxs[x], speedMax, "0.##"));
                            // Appends eight columns, longitude then latitude for each of the
                            // corners P1 to P4.
                            cols.AddRange(LonLatArray(meshs[x]));
                            writer.WriteCols(cols.ToArray());
                        }
                    }
                }
            }
            // The path is recorded only after the file is complete; an exception above skips this
            // line.
            OutputFiles.Add(csvPath);
        }

        /// <summary>
        /// 指定ケースの各出力時刻毎に出力される各メッシュ水位変化
        /// </summary>
        /// <param name="nc">nc</param>
        /// <param name="cdl">cdl</param>
        /// <param name="csvPath">csvパス</param>
        /// <param name="time">時間</param>
        protected void ConvertBpDepthNc(NcLib.NcConverter nc, Cdl cdl, string csvPath, int time)
        {
            //// 出力時に必要な要素を取得
            //// time毎にvalueの数の計測
            var valueCount = GetTimeMeshCount(nc, cdl, VarDepth.Name, time);
            // The count is taken for the given time slice only, matching the depth slice that
            // filters the rows below.
            int countX = GetCountX(cdl.Dimensions);
            int countY = GetCountY(cdl.Dimensions);
            var meshCode = cdl.GetVariableByName(VarMeshCode.Name);
            var glev = cdl.GetVariableByName(VarGlev.Name);
            var depth = cdl.GetVariableByName(VarDepth.Name);
            var speed = cdl.GetVariableByName(VarSpeed.Name);
            using (var writer = new CsvDepthWriter(csvPath, CsvEnc))
            {
                writer.WriteHeader(valueCount);
                for (int y = 0; y < countY; y++)
                {
                    int[] start = new int[] { y, 0 };
                    int[] count = new int[] { 1, countX };
                    // depth and speed carry a leading time dimension, so their reads use [time, y,
                    // 0] with one time step. glev is two-dimensional and uses the [y, 0] window.
                    int[] start2 = new int[] { time, y, 0 };
                    int[] count2 = new int[] { 1, 1, countX };
                    var meshs = NetCdfUtil.ReadMeshCode(nc, meshCode, 0, y, countX, 1);
                    var glevs = NetCdfUtil.ReadDataInt(nc, glev.Id, glev.Type, start, count);
                    var depths = NetCdfUtil.ReadDataInt(nc, depth.Id, depth.Type, start2, count2);
                    var speeds = NetCdfUtil.ReadDataInt(nc, speed.Id, speed.Type, start2, count2);
                    for (int x = 0; x < meshs.Length; x++)
                    {
                        // Rows are filtered on the depth of this time slice; the same mesh can
                        // appear in one time CSV and be absent from another.
                        if (NetCdfUtil.IsEffectiveValue(depths[x], depth))
                        {
                            //// 出力列を作成
                            var cols = new List<string>();
                            cols.Add(meshs[x].MeshCode);
                            cols.Add(ToCol(glevs[x], glev, "0.##"));
                            cols.Add(ToCol(depths[x], depth, "0.##"));
                            cols.Add(ToCol(speeds[x], speed, "0.##"));
                            cols.AddRange(LonLatArray(meshs[x]));
                            writer.WriteCols(cols.ToArray());
                        }
                    }
                }
            }
            OutputFiles.Add(csvPath);
        }

        /// <summary>
        /// 指定ケースの各メッシュ毎の津波到達時間
        /// </summary>
        /// <param name="nc">nc</param>
        /// <param name="cdl">cdl</param>
        /// <param name="csvPath">csvパス</param>
        protected virtual void ConvertBpTimeNc(NcLib.NcConverter nc, Cdl cdl, string csvPath)
        {
            //// 出力時に必要な要素を取得
            //// valueの計測
            var valueCount = GetMeshCount(nc, cdl, VarTArrival.Name);
            // Arrival time is the key variable here: both the header count and the row filter use
            // VarTArrival, so meshes without an effective arrival value are left out.
            int countX = GetCountX(cdl.Dimensions);
            int countY = GetCountY(cdl.Dimensions);
            var meshCode = cdl.GetVariableByName(VarMeshCode.Name);
            var tarrival = cdl.GetVariableByName(VarTArrival.Name);
            var depthMax = cdl.GetVariableByName(VarDepthMax.Name);
            var tMax = cdl.GetVariableByName(VarTMax.Name);
            var t50 = cdl.GetVariableByName(VarT50.Name);
            var t30 = cdl.GetVariableByName(VarT30.Name);
            var t05 = cdl.GetVariableByName(VarT05.Name);
            var t01 = cdl.GetVariableByName(VarT01.Name);
            var t50Duration = cdl.GetVariableByName(VarT50Duration.Name);
            var speedMax = cdl.GetVariableByName(VarSpeedMax.Name);
            var uMax = cdl.GetVariableByName(VarUMax.Name);
            var vMax = cdl.GetVariableByName(VarVMax.Name);
            using (var writer = new CsvTimeWriter(csvPath, CsvEnc))
            {
                // CsvTimeWriter gets the count of effective arrival values for its header.
                writer.WriteHeader(valueCount);
                for (int y = 0; y < countY; y++)
                {
                    int[] start = new int[] { y, 0 };
                    int[] count = new int[] { 1, countX };
                    var meshs = NetCdfUtil.ReadMeshCode(nc, meshCode, 0, y, countX, 1);
                    var tarrivals = NetCdfUtil.ReadDataInt(nc, tarrival.Id, tarrival.Type, start, count);
                    var depthMaxs = NetCdfUtil.ReadDataInt(nc, depthMax.Id, depthMax.Type, start, count);
                    var tMaxs = NetCdfUtil.ReadDataInt(nc, tMax.Id, tMax.Type, start, count);
                    var t50s = NetCdfUtil.ReadDataInt(nc, t50.Id, t50.Type, start, count);
                    var t30s = NetCdfUtil.ReadDataInt(nc, t30.Id, t30.Type, start, count);
                    var t05s = NetCdfUtil.ReadDataInt(nc, t05.Id, t05.Type, start, count);
                    var t01s = NetCdfUtil.ReadDataInt(nc, t01.Id, t01.Type, start, count);
                    var t50Durations = NetCdfUtil.ReadDataInt(nc, t50Duration.Id, t50Duration.Type, start, count);
                    var speedMaxs = NetCdfUtil.ReadDataInt(nc, speedMax.Id, speedMax.Type, start, count);
                    var uMaxs = NetCdfUtil.ReadDataInt(nc, uMax.Id, uMax.Type, start, count);
                    var vMaxs = NetCdfUtil.ReadDataInt(nc, vMax.Id, vMax.Type, start, count);
                    for (int x = 0; x < meshs.Length; x++)
                    {
                        // Only tarrival is checked. The other eleven values are written through
                        // ToCol, which turns their fill values into empty columns.
                        if (NetCdfUtil.IsEffectiveValue(tarrivals[x], tarrival))
                        {
                            //// 出力列を作成
                            var cols = new List<string>();
                            cols.Add(meshs[x].MeshCode);
                            // Time columns use the 0 format and are rounded to whole numbers, so
                            // 12.6 becomes 13, while depth and speed keep up to two decimals.
                            cols.Add(ToCol(tarrivals[x], tarrival, "0"));
                            cols.Add(ToCol(depthMaxs[x], depthMax, "0.##"));
                            cols.Add(ToCol(tMaxs[x], tMax, "0"));
                            cols.Add(ToCol(t50s[x], t50, "0"));
                            cols.Add(ToCol(t30s[x], t30, "0"));
                            cols.Add(ToCol(t05s[x], t05, "0"));
                            cols.Add(ToCol(t01s[x], t01, "0"));
                            cols.Add(ToCol(t50Durations[x], t50Duration, "0"));
                            cols.Add(ToCol(speedMaxs[x], speedMax, "0.##"));
                            cols.Add(ToCol(uMaxs[x], uMax, "0.##"));
                            cols.Add(ToCol(vMaxs[x], vMax, "0.##"));
                            // Twelve data columns precede the eight coordinate columns;
                            // ConvertMaxallTimeNc relies on this same position layout.
                            cols.AddRange(LonLatArray(meshs[x]));
                            writer.WriteCols(cols.ToArray());
                        }
                    }
                }
            }
            OutputFiles.Add(csvPath);
        }

        /// <summary>
        /// 最大包絡線内の各メッシュ最大水位変化
        /// </summary>
        /// <param name="nc">nc</param>
        /// <param name="cdl">cdl</param>
        /// <param name="csvPath">csvパス</param>
        protected void ConvertMaxallNc(NcLib.NcConverter nc, Cdl cdl, string csvPath)
        {
            //// 出力時に必要な要素を取得
            //// valueの計測
            var valueCount = GetMeshCount(nc, cdl, VarDepthMax.Name);
            // Same layout as ConvertBpDepthMaxNc, read from the envelope file, with no speed
            // variable involved.
            int countX = GetCountX(cdl.Dimensions);
            int countY = GetCountY(cdl.Dimensions);
            var meshCode = cdl.GetVariableByName(VarMeshCode.Name);
            var glev = cdl.GetVariableByName(VarGlev.Name);
            var depthMax = cdl.GetVariableByName(VarDepthMax.Name);
            using (var writer = new CsvDepthWriter(csvPath, CsvEnc))
            {
                writer.WriteHeader(valueCount);
                for (int y = 0; y < countY; y++)
                {
                    int[] start = new int[] { y, 0 };
                    int[] count = new int[] { 1, countX };
                    var meshs = NetCdfUtil.ReadMeshCode(nc, meshCode, 0, y, countX, 1);
                    var glevs = NetCdfUtil.ReadDataInt(nc, glev.Id, glev.Type, start, count);
                    var depthMaxs = NetCdfUtil.ReadDataInt(nc, depthMax.Id, depthMax.Type, start, count);
                    for (int x = 0; x < meshs.Length; x++)
                    {
                        // Filtered on depthMax, the same variable that GetMeshCount counted for
                        // the header.
                        if (NetCdfUtil.IsEffectiveValue(depthMaxs[x], depthMax))
                        {
                            //// 出力列を作成
                            var cols = new List<string>();
                            cols.Add(meshs[x].MeshCode);
                            cols.Add(ToCol(glevs[x], glev, "0.##"));
                            cols.Add(ToCol(depthMaxs[x], depthMax, "0.##"));
                            // An empty column in the speed position keeps the row shape identical
                            // to the per-case max CSV written through the same CsvDepthWriter.
                            cols.Add(string.Empty);
                            cols.AddRange(LonLatArray(meshs[x]));
                            writer.WriteCols(cols.ToArray());
                        }
                    }
                }
            }
            OutputFiles.Add(csvPath);
        }

        /// <summary>
        /// 最大水位分布図を作成する
        /// </summary>
        /// <param name="nc">nc</param>
        /// <param name="cdl">cdl</param>
        /// <param name="codeFolderPath">災害ID格納フォルダパス</param>
        protected virtual void ConvertHighestwlNc(NcLib.NcConverter nc, Cdl cdl, string codeFolderPath)
        {
        }

        /// <summary>
        /// 最大包絡線内の各メッシュ最大水位変化
        /// </summary>
        /// <param name="nc">nc</param>
        /// <param name="cdl">cdl</param>
        /// <param name="csvPath">csvパス</param>
        protected virtual void ConvertMaxallTimeNc(NcLib.NcConverter nc, Cdl cdl, string csvPath)
        {
            //// 出力時に必要な要素を取得
            //// valueの計測
            var valueCount = GetMeshCount(nc, cdl, VarDepthMax.Name);
            // The header count uses VarDepthMax, which is also the row filter below.
            int countX = GetCountX(cdl.Dimensions);
            int countY = GetCountY(cdl.Dimensions);
            var meshCode = cdl.GetVariableByName(VarMeshCode.Name);
            var depthMax = cdl.GetVariableByName(VarDepthMax.Name);
            var speedMax = cdl.GetVariableByName(VarSpeedMax.Name);
            var t50DurationLongest = cdl.GetVariableByName(VarT50DurationLongest.Name);
            // The twelve columns below follow ConvertBpTimeNc's positions: mesh code, arrival,
            // depth max, five time columns, duration, speed, and two velocity components.
            using (var writer = new CsvMaxTimeWriter(csvPath, CsvEnc))
            {
                writer.WriteHeader(valueCount);
                for (int y = 0; y < countY; y++)
                {
                    int[] start = new int[] { y, 0 };
                    int[] count = new int[] { 1, countX };
                    var meshs = NetCdfUtil.ReadMeshCode(nc, meshCode, 0, y, countX, 1);
                    var depthMaxs = NetCdfUtil.ReadDataInt(nc, depthMax.Id, depthMax.Type, start, count);
                    var t50DurationLongests = NetCdfUtil.ReadDataInt(nc, t50DurationLongest.Id, t50DurationLongest.Type, start, count);
                    var speedMaxs = NetCdfUtil.ReadDataInt(nc, speedMax.Id, speedMax.Type, start, count);
                    for (int x = 0; x < meshs.Length; x++)
                    {
                        // Rows are keyed on depthMax, unlike the per-case time CSV, which is keyed
                        // on arrival time.
                        if (NetCdfUtil.IsEffectiveValue(depthMaxs[x], depthMax))
                        {
                            // Only depth max, T50DurationLongest and speed max are filled. They
                            // sit in the depth-max, duration and speed-max positions, and every
                            // other data position is an empty string.
                            var cols = new List<string>();
                            cols.Add(meshs[x].MeshCode);
                            cols.Add(string.Empty);
                            cols.Add(ToCol(depthMaxs[x], depthMax, "0.##"));
                            cols.Add(string.Empty);
                            cols.Add(string.Empty);
                            cols.Add(string.Empty);
                            cols.Add(string.Empty);
                            cols.Add(string.Empty);
                            cols.Add(ToCol(t50DurationLongests[x], t50DurationLongest, "0"));
                            cols.Add(ToCol(speedMaxs[x], speedMax, "0.##"));
                            cols.Add(string.Empty);
                            cols.Add(string.Empty);
                            cols.AddRange(LonLatArray(meshs[x]));
                            writer.WriteCols(cols.ToArray());
                        }
                    }
                }
            }
            OutputFiles.Add(csvPath);
        }

        /// <summary>
        /// 危険区域図を作成
        /// </summary>
        /// <param name="nc">nc</param>
        /// <param name="cdl">cdl</param>
        /// <param name="csvPath">csvパス</param>
        protected virtual void ConvertDzoneNc(NcLib.NcConverter nc, Cdl cdl, string csvPath)
        {
            //// 出力時に必要な要素を取得
            //// valueの計測
            var valueCount = GetMeshCount(nc, cdl, VarDzone.Name);
            // The header count comes from VarDzone, the same variable that filters the rows.
            int countX = GetCountX(cdl.Dimensions);
            int countY = GetCountY(cdl.Dimensions);
            var meshCode = cdl.GetVariableByName(VarMeshCode.Name);
            var dzone = cdl.GetVariableByName(VarDzone.Name);
            using (var writer = new CsvDzoneWriter(csvPath, CsvEnc))
            {
                writer.WriteHeader(valueCount);
                for (int y = 0; y < countY; y++)
                {
                    int[] start = new int[] { y, 0 };
                    int[] count = new int[] { 1, countX };
                    var meshs = NetCdfUtil.ReadMeshCode(nc, meshCode, 0, y, countX, 1);
                    var dzones = NetCdfUtil.ReadDataInt(nc, dzone.Id, dzone.Type, start, count);
                    for (int x = 0; x < meshs.Length; x++)
                    {
                        // Only meshes with an effective dzone value produce a row.
                        if (NetCdfUtil.IsEffectiveValue(dzones[x], dzone))
                        {
                            var cols = new List<string>();
                            cols.Add(meshs[x].MeshCode);
                            // The zone value is written with the 0 format, so it is rounded to a
                            // whole number after any factor and offset are applied.
                            cols.Add(ToCol(dzones[x], dzone, "0"));
                            cols.AddRange(LonLatArray(meshs[x]));
                            writer.WriteCols(cols.ToArray());
                        }
                    }
                }
            }
            OutputFiles.Add(csvPath);
        }

        /// <summary>
        /// データの郡を文字列型に変更する。
        /// 3桁以下の丸めを行い、不要な0を削除した値にして返す
        /// fillvalueが指定されている場合はnullを直接返す。
        /// </summary>
        /// <param name="value">値</param>
        /// <param name="variable">変数情報</param>
        /// <param name="format">フォーマット</param>
        /// <returns>文字列のnull</returns>
        protected string ToCol(int value, CdlVariable variable, string format)
        {
            // fillValueの場合はブランクを返す。
            if (value == variable.FillValue) return string.Empty;
            //// factor等で値を変更する
            var calcValue = CalcDouble(value, variable);
            //// formatが指定されている場合は、formatを基本にする
            if (!string.IsNullOrEmpty(format)) return calcValue.ToString(format);
            //// formatが指定されていない場合はそのまま文字列に変換する
            return calcValue.ToString();
        }

        /// <summary>
        /// 値に合わせて値を計算する
        /// </summary>
        /// <param name="value">値</param>
        /// <param name="variable">変数情報</param>
        /// <returns>10進数の値</returns>
        protected double CalcDouble(int value, CdlVariable variable)
        {
            // The factor is applied before the offset. For a raw value of 123 with factor 0.01 and
            // offset 1, the result is 1.23 + 1 = 2.23. A missing factor or offset leaves that step
            // out.
            var ret = (double)value;
            if (variable.Factor != null) ret *= variable.Factor.Value;
            if (variable.Offset != null) ret += variable.Offset.Value;
            return ret;
        }

        /// <summary>
        /// 生成する平面図メッシュの数を計算する(出力値の数)
        /// </summary>
        /// <param name="nc">nc</param>
        /// <param name="cdl">cdl</param>
        /// <param name="varName">varName</param>
        /// <returns>生成する平面図メッシュの数</returns>
        protected int GetMeshCount(NcLib.NcConverter nc, Cdl cdl, string varName)
        {
            int countX = GetCountX(cdl.Dimensions);
            int countY = GetCountY(cdl.Dimensions);
            var variable = cdl.GetVariableByName(varName);
            // Reads the variable row by row over the full Lat by Lon grid and counts the cells
            // that pass IsEffectiveValue. Each writer therefore reads its key variable twice: once
            // here and once while writing.
            int ret = 0;
            for (int y = 0; y < countY; y++)
            {
                int[] start = new int[] { y, 0 };
                int[] count = new int[] { 1, countX };
                var values = NetCdfUtil.ReadDataInt(nc, variable.Id, variable.Type, start, count);
                // The count uses the same IsEffectiveValue test as the writers' row filters, so
                // the header count matches the rows written.
                ret += values.Count(d => NetCdfUtil.IsEffectiveValue(d, variable));
            }
            return ret;
        }

        /// <summary>
        /// 生成する平面図メッシュの数を計算する(出力値の数)
        /// </summary>
        /// <param name="nc">nc</param>
        /// <param name="cdl">cdl</param>
        /// <param name="varName">varName</param>
        /// <param name="time">時間</param>
        /// <returns>生成する平面図メッシュの数</returns>
        protected int GetTimeMeshCount(NcLib.NcConverter nc, Cdl cdl, string varName, int time)
        {
            int countX = GetCountX(cdl.Dimensions);
            int countY = GetCountY(cdl.Dimensions);
            var variable = cdl.GetVariableByName(varName);
            int ret = 0;
            for (int y = 0; y < countY; y++)
            {
                // Same as GetMeshCount, except the read window fixes the first dimension to the
                // given time index.
                int[] start = new int[] { time, y, 0 };
                int[] count = new int[] { 1, 1, countX };
                var values = NetCdfUtil.ReadDataInt(nc, variable.Id, variable.Type, start, count);
                ret += values.Count(d => NetCdfUtil.IsEffectiveValue(d, variable));
            }
            return ret;
        }

        /// <summary>
        /// 危険区域csvの作成
        /// </summary>
        /// <param name="cdlFilePath">CDLファイルのパス</param>
        /// <param name="csvFilePath">CSVファイルのパス</param>
        /// <param name="cdl">cdl</param>
        /// <param name="meshs">メッシュ情報</param>
        /// <param name="countX">x方向の点数</param>
        /// <param name="countY">y方向の点数</param>
        protected virtual void CreateDzoneCsv(string cdlFilePath, string csvFilePath, Cdl cdl, MeshEntity[,] meshs, int countX, int countY)
        {
            //// 値を2次元配列に変換する
            var dzoneVariable = cdl.Variables.Single(v => v.Name.Equals(VarDzone.Name));
            // Single requires exactly one variable named VarDzone in the Cdl. Its values are read
            // from the CDL text through tempFile and reshaped into a [y, x] grid of nullable
            // doubles.
            var dzones = GetDoubleValues(cdlFilePath, dzoneVariable, countX, countY);
            //// 有効な値の数を取得する
            var validCount = GetValidCount(dzones);
            // The false argument overwrites any existing file rather than appending to it.
            using (StreamWriter sw = new StreamWriter(csvFilePath, false, CsvEnc))
            {
                //// ヘッダ1
                sw.WriteLine("危険区域等メッシュ数");
                // The layout is a label line, a line holding the non-null cell count, a column
                // header line, and then one line per non-null cell.
                sw.WriteLine(validCount);
                //// ヘッダ２
                sw.WriteLine("メッシュコード,区域種別,P1経度,P1緯度,P2経度,P2緯度,P3経度,P3緯度,P4経度,P4緯度");
                //// 入力
                for (int y = 0; y < countY; y++)
                {
                    for (int x = 0; x < countX; x++)
                    {
                        // A cell is written only when its parsed value is not null, the same test
                        // GetValidCount uses for the count line.
                        if (dzones[y, x] != null)
                        {
                            // meshs is indexed [y, x] like the value grid and must cover at least
                            // countY by countX cells.
                            var mesh = meshs[y, x];
                            List<string> cols = new List<string>();
                            cols.Add(mesh.MeshCode);
                            // The value is written with the default double formatting, not ToCol's
                            // format strings, so no rounding or fill-value handling happens here.
                            cols.Add(dzones[y, x].ToString());
                            cols.AddRange(LonLatArray(mesh));
                            WriteCsvLine(sw, cols);
                        }
                    }
                }
            }
            // Recorded after the writer is disposed, like the NetCDF-based outputs.
            OutputFiles.Add(csvFilePath);
        }

        /// <summary>
        ///  最大水位分布図csv作成
        /// </summary>
        /// <param name="codeFolderPath">災害ID格納フォルダパス</param>
        /// <param name="cdlFilePath">CDLファイルのパス</param>
        /// <param name="cdl">cdl</param>
        /// <param name="meshs">メッシュ情報</param>
        /// <param name="countX">x方向の点数</param>
        /// <param name="countY">y方向の点数</param>
        protected virtual void CreateHighestwlCsvFile(string codeFolderPath, string cdlFilePath, Cdl cdl, MeshEntity[,] meshs, int countX, int countY)
        {
        }

        /// <summary>
        ///  最大水位分布図csv作成
        /// </summary>
        /// <param name="cdlFilePath">CDLファイルのパス</param>
        /// <param name="csvFilePath">CSVファイルのパス</param>
        /// <param name="cdl">cdl</param>
        /// <param name="meshs">メッシュ情報</param>
        /// <param name="countX">x方向の点数</param>
        /// <param name="countY">y方向の点数</param>
        protected virtual void CreateHighestwlCsv(string cdlFilePath, string csvFilePath, Cdl cdl, MeshEntity[,] meshs, int countX, int countY)
        {
            //// 値を2次元配列に変換する
            //// 基準水位
            var glevsVariable = cdl.Variables.Single(v => v.Name.Equals(VarHighestwl.Name));
            // Despite its name, glevs holds the VarHighestwl values, and it decides both the count
            // line and which rows are written.
            var glevs = GetDoubleValues(cdlFilePath, glevsVariable, countX, countY);
            //// フルード
            var foudesVariable = cdl.Variables.Single(v => v.Name.Equals(VarFroude.Name));
            // foudes holds the VarFroude grid; it does not affect row selection.
            var foudes = GetDoubleValues(cdlFilePath, foudesVariable, countX, countY);
            //// 有効な値の数を取得する
            var validCount = GetValidCount(glevs);
            //// 出力
            using (StreamWriter sw = new StreamWriter(csvFilePath, false, CsvEnc))
            {
                //// ヘッダ1
                sw.WriteLine("メッシュ数");
                // The count reflects only non-null highest-water-level cells.
                sw.WriteLine(validCount);
                //// ヘッダ２
                sw.WriteLine("メッシュコード,基準水位,フルード数,P1経度,P1緯度,P2経度,P2緯度,P3経度,P3緯度,P4経度,P4緯度");
                //// 入力
                for (int y = 0; y < countY; y++)
                {
                    for (int x = 0; x < countX; x++)
                    {
                        // Rows are chosen by glevs alone. A null Froude value in a written row
                        // becomes an empty column, since a nullable with no value converts to an
                        // empty string.
                        if (glevs[y, x] != null)
                        {
                            var mesh = meshs[y, x];
                            List<string> cols = new List<string>();
                            cols.Add(mesh.MeshCode);
                            cols.Add(glevs[y, x].ToString());
                            cols.Add(foudes[y, x].ToString());
                            cols.AddRange(LonLatArray(mesh));
                            WriteCsvLine(sw, cols);
                        }
                    }
                }
            }
            // The path is recorded only after the file has been fully written.
            OutputFiles.Add(csvFilePath);
        }

        /// <summary>
        /// CSV行を書き込む
        /// </summary>
        /// <param name="sw">ストリームライター</param>
        /// <param name="cols">出力内容</param>
        protected void WriteCsvLine(StreamWriter sw, List<string> cols)
        {
            // Columns are joined with commas as-is, without quoting or escaping.
            string line = string.Join(",", cols);
            sw.WriteLine(line);
        }

        /// <summary>
        /// メッシュ情報から4点それぞれの経度、緯度を取得する
        /// </summary>
        /// <param name="mesh">取得するメッシュ情報</param>
        /// <returns>座標(4つ)</returns>
        protected List<string> LonLatArray(MeshEntity mesh)
        {
            // Returns eight strings in corner order P1 to P4, each corner contributing longitude
            // then latitude. This matches the coordinate columns in the CSV headers.
            List<string> cols = new List<string>();
            cols.AddRange(GetLonLatString(mesh.P1Coordinate));
            cols.AddRange(GetLonLatString(mesh.P2Coordinate));
            cols.AddRange(GetLonLatString(mesh.P3Coordinate));
            cols.AddRange(GetLonLatString(mesh.P4Coordinate));
            return cols;
        }

        /// <summary>
        /// 座標から経度、緯度を取得する
        /// </summary>
        /// <param name="coordinate">座標</param>
        /// <returns>経度、緯度の文字列</returns>
        public List<string> GetLonLatString(CoordinateEntity coordinate)
        {
            // Both values use the f8 format, eight fixed decimals, so 139.5 is written as
            // 139.50000000.
            return new List<string>
            {
                coordinate.Lon.ToString("f8"),
                coordinate.Lat.ToString("f8"),
            };
        }

        /// <summary>
        /// 値の有効数を調査する
        /// </summary>
        /// <param name="values">値</param>
        /// <returns>有効数</returns>
        protected int GetValidCount(double?[,] values)
        {
            // foreach over a two-dimensional array visits every element, so this counts the
            // non-null cells across the whole grid.
            int validCount = 0;
            foreach (var value in values)
            {
                if (value.HasValue) validCount++;
            }
            return validCount;
        }

        /// <summary>
        /// X方向数を取得
        /// </summary>
        /// <param name="dimensions">ディメンジョン情報</param>
        /// <returns>X方向数</returns>
        protected int GetCountX(List<CdlDimensions> dimensions)
        {
            // The X count is the size of the Lon dimension. Single throws if that dimension is
            // missing or appears more than once.
            return dimensions.Single(s => s.Name == Dims.Lon.Name).Value;
        }

        /// <summary>
        /// Y方向数を取得
        /// </summary>
        /// <param name="dimensions">ディメンジョン情報</param>
        /// <returns>Y方向数</returns>
        protected int GetCountY(List<CdlDimensions> dimensions)
        {
            // The Y count is the size of the Lat dimension, which is also the first index of the
            // grids built by ToTwoDimensions.
            return dimensions.Single(s => s.Name == Dims.Lat.Name).Value;
        }

        /// <summary>
        /// 文字列からint型にして返す
        /// </summary>
        /// <param name="values">数値リスト</param>
        /// <param name="parser">パーサ</param>
        /// <returns>int型の数値リスト</returns>
        protected List<T> Parse<T>(IEnumerable<string> values, Func<string, T> parser)
        {
            // Parses eagerly into a list, so any parser exception surfaces here rather than later.
            return values.Select(v => parser(v)).ToList();
        }

        /// <summary>
        /// CDLファイルから二次元配列に変換する
        /// </summary>
        /// <param name="cdlFilePath">CDLファイルのパス</param>
        /// <param name="variable">変数情報</param>
        /// <param name="countX">x方向の数</param>
        /// <param name="countY">y方向の数</param>
        /// <returns>int型の値</returns>
        protected double?[,] GetDoubleValues(string cdlFilePath, CdlVariable variable, int countX, int countY)
        {
            // Uses the variable's own DoubleParser, so the parser decides which text values become
            // null.
            return GetValues(cdlFilePath, variable, countX, countY, variable.DoubleParser);
        }

        /// <summary>
        /// CDLファイルから指定した型の二次元配列に変換する
        /// </summary>
        /// <typeparam name="T">取得データ型</typeparam>
        /// <param name="cdlFilePath">CDLファイルのパス</param>
        /// <param name="variable">変数情報</param>
        /// <param name="countX">x方向の数</param>
        /// <param name="countY">y方向の数</param>
        /// <param name="parser">パーサ</param>
        /// <returns>指定した型の値</returns>
        protected T[,] GetValues<T>(string cdlFilePath, CdlVariable variable, int countX, int countY, Func<string, T> parser)
        {
            // tempFile supplies the variable's values as strings in file order, which
            // ToTwoDimensions lays out row by row.
            var cdlValue = tempFile.Read(cdlFilePath, variable);
            var result = ToTwoDimensions(cdlValue, countX, countY, parser);
            return result;
        }

        /// <summary>
        /// 指定した型の二次元配列に変換する
        /// </summary>
        /// <typeparam name="T">取得データ型</typeparam>
        /// <param name="values">2次元に変換したい値</param>
        /// <param name="countX">x方向の数</param>
        /// <param name="countY">y方向の数</param>
        /// <param name="parser">文字列→取得データ型にするパーサ</param>
        /// <returns>指定した型の値</returns>
        protected T[,] ToTwoDimensions<T>(List<string> values, int countX, int countY, Func<string, T> parser)
        {
            // Parses every string first, then reshapes the parsed array into the grid.
            var parsed = Parse(values, parser);
            return ToTwoDimensions(parsed.ToArray(), countX, countY);
        }

        /// <summary>
        /// 指定した型の二次元配列に変換する
        /// </summary>
        /// <typeparam name="T">取得データ型</typeparam>
        /// <param name="oneDimension">1次元の配列</param>
        /// <param name="countX">x方向の値</param>
        /// <param name="countY">y方向の値</param>
        /// <returns>出力したい型の二次元配列</returns>
        protected T[,] ToTwoDimensions<T>(T[] oneDimension, int countX, int countY)
        {
            // Fills the grid row by row with x varying fastest. With countX 3 and countY 2,
            // element 4 lands at [1, 1]. Fewer than countX times countY elements throws
            // IndexOutOfRangeException, and any extra elements are ignored.
            int current = 0;
            T[,] result = new T[countY, countX];
            for (int y = 0; y < countY; y++)
            {
                for (int x = 0; x < countX; x++)
                {
                    result[y, x] = oneDimension[current++];
                }
            }
            return result;
        }

        /// <summary>
        /// CDLのファイパス生成
        /// </summary>
        /// <param name="caseName">caseName</param>
        /// <returns>時系列csvファイルのパス</returns>
        protected string GetTimeCsvFileName(string caseName)
        {
            // Builds the name from the case name, _TIME and CsvExtension. For case C01, the result
            // is C01_TIME followed by CsvExtension.
            return string.Format("{0}_TIME{1}", caseName, CsvExtension);
        }
    }
}
