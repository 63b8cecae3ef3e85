/*
 * Converts tsunami NetCDF results into CSV files within the shared NetCdf2Mesh pipeline. It
 * reports HasTime as true, returns tsunami metadata and case readers, and returns null for the
 * station reader. Each Convert* override gets the grid size from the CDL dimensions and reads its
 * variables one y row at a time, each row holding countX cells. It keeps only cells whose key
 * variable is effective and writes one CSV row per kept cell: mesh code, formatted values, blank
 * placeholder columns, then longitude and latitude. After the writer closes, it adds the file path
 * to OutputFiles.
 */
using System.Collections.Generic;
using System.Threading;
using LegendLib;
using MeshLib.Entity;
using NcLib;
using NetCdfLib.Entity;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.Utility;

namespace SinsuiCore.Converter.NetCdf
{
    /// <summary>
    /// NetCDFファイルからのメッシュ変換（津波処理）
    /// </summary>
    public class NetCdf2MeshTsunami : NetCdf2Mesh
    {
        /// <summary>
        /// 時間を保持するか
        /// </summary>
        protected override bool HasTime
        {
            // This is a constant, so every instance reports that its data carries time.
            get { return true; }
        }


        public NetCdf2MeshTsunami(CancellationTokenSource cancel) : base(cancel) { }



        /// <summary>
        /// 最高潮位ファイルを生成する
        /// </summary>
        /// <param name="codeFolderPath">CSVデータコード保存先パス</param>
        /// <param name="cdlFilePath">CDLファイルパス</param>
        /// <param name="cdl">CDLクラス</param>
        /// <param name="meshs">メッシュ配列</param>
        /// <param name="countX">X座標の格子数</param>
        /// <param name="countY">Y座標の格子数</param>
        protected override void CreateHighestwlCsvFile(string codeFolderPath, string cdlFilePath, Cdl cdl, MeshEntity[,] meshs, int countX, int countY)
        {
            // The folder and file name are derived exactly as in ConvertHighestwlNc, so both ways
            // of producing the highest-water-level file target the same HIGHESTWL.CSV path.
            string folderPath = CreatePathDirectory(codeFolderPath, FolderIdHighestwl, DataManager.GetCsvFolderName(FolderIdHighestwl));
            string csvFilePath = System.IO.Path.Combine(folderPath, "HIGHESTWL.CSV");
            // This builds the file from the mesh array already held in memory, while
            // ConvertHighestwlNc reads the same kind of data from the nc file.
            CreateHighestwlCsv(cdlFilePath, csvFilePath, cdl, meshs, countX, countY);
        }

        protected override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataTsunamiFile(filePath);
        }

        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineTsunamiFile(filePath);
        }

        /// <summary>
        /// Callers get null here instead of a reader, so any use of the result must tolerate null.
        /// </summary>
        protected override CsvWlStationFile GetWlStationFileInstance(string filePath)
        {
            // 潮位観測所は津波無し
            return null;
        }


        protected override string GetCaseDefFileName()
        {
            return "TSUNAMI_CASE.CSV";
        }

        /// <summary>
        /// ncファイルから津波遡上時間値ファイルを生成する処理
        /// </summary>
        /// <param name="nc">Ncファイル</param>
        /// <param name="cdl">cdlファイル</param>
        /// <param name="csvPath">CSVファイルパス</param>
        protected override void ConvertBpTimeNc(NcConverter nc, Cdl cdl, string csvPath)
        {
            // The header count comes from the arrival-time variable, the same variable that
            // filters rows below, and it is written before any row.
            int count = GetMeshCount(nc, cdl, NetCdfConverter.VarTArrival.Name);
            int countX = GetCountX(cdl.Dimensions);
            int countY = GetCountY(cdl.Dimensions);

            // NetCDFから取得するデータの変数情報
            CdlVariable varInfoCode = cdl.GetVariableByName(NetCdfConverter.VarMeshCode.Name);
            CdlVariable varInfoT = cdl.GetVariableByName(NetCdfConverter.VarTArrival.Name);
            CdlVariable varInfoD = cdl.GetVariableByName(NetCdfConverter.VarDepthMax.Name);
            CdlVariable varInfoTM = cdl.GetVariableByName(NetCdfConverter.VarTMax.Name);
            CdlVariable varInfoV = cdl.GetVariableByName(NetCdfConverter.VarSpeedMax.Name);
            CdlVariable varInfoU = cdl.GetVariableByName(NetCdfConverter.VarUMax.Name);
            CdlVariable varInfoW = cdl.GetVariableByName(NetCdfConverter.VarVMax.Name);

            // The using block closes the writer even if a read throws. In that case the path is
            // not added to OutputFiles, because that step comes after the block.
            using (CsvTimeWriter csv = new CsvTimeWriter(csvPath, CsvEnc))
            {
                csv.WriteHeader(count);
                

                // y軸方向の座標値で繰り返し
                for (int y = 0; y < countY; y++)
                {
                    // メッシュコード、津波遡上時間、津波最大波到達時間のデータを取得
                    int[] index = new int[2] { y, 0 };
                    // Index {y, 0} with size {1, countX} selects one whole row of a [y][x]
                    // variable; for example, with countX = 400 and y = 5, it reads cells (5,0) to
                    // (5,399).
                    int[] size = new int[2] { 1, countX };
                    // Mesh codes for the same row are read, and the inner loop runs over
                    // meshCode.Length, so every value array is indexed by the same x.
                    MeshEntity[] meshCode = NetCdfUtil.ReadMeshCode(nc, varInfoCode, 0, y, countX, 1);
                    int[] bpTime    = NetCdfUtil.ReadDataInt(nc, varInfoT.Id, varInfoT.Type, index, size);
                    int[] depthMax  = NetCdfUtil.ReadDataInt(nc, varInfoD.Id, varInfoD.Type, index, size);
                    int[] tMax      = NetCdfUtil.ReadDataInt(nc, varInfoTM.Id, varInfoTM.Type, index, size);
                    int[] speedMax  = NetCdfUtil.ReadDataInt(nc, varInfoV.Id, varInfoV.Type, index, size);
                    int[] uMax      = NetCdfUtil.ReadDataInt(nc, varInfoU.Id, varInfoU.Type, index, size);
                    int[] vMax      = NetCdfUtil.ReadDataInt(nc, varInfoW.Id, varInfoW.Type, index, size);

                    // x軸方向の座標値で繰り返し
                    for (int x = 0; x < meshCode.Length; x++)
                    {
                        // 座標に対応する津波遡上時間の値が有効値かを判断
                        if (NetCdfUtil.IsEffectiveValue(bpTime[x], varInfoT))
                        {
                            // A row is written only when the arrival time is effective; the other
                            // values in the row are formatted without their own check here.
                            List<string> items = new List<string>();
                            items.Add(meshCode[x].MeshCode);
                            // Format "0" writes a whole number, while "0.##" writes at most two
                            // decimals with no trailing zeros, so 1.5 prints as "1.5" and 2 prints
                            // as "2".
                            items.Add(ToCol(bpTime[x], varInfoT, "0"));
                            items.Add(ToCol(depthMax[x], varInfoD, "0.##"));
                            items.Add(ToCol(tMax[x], varInfoTM, "0"));
                            // These five empty strings hold columns 5 to 9, which puts maximum
                            // speed, u and v in columns 10 to 12. ConvertMaxallTimeNc uses the
                            // same positions.
                            items.Add(string.Empty);
                            items.Add(string.Empty);
                            items.Add(string.Empty);
                            items.Add(string.Empty);
                            items.Add(string.Empty);
                            items.Add(ToCol(speedMax[x], varInfoV, "0.##"));
                            items.Add(ToCol(uMax[x], varInfoU, "0.##"));
                            items.Add(ToCol(vMax[x], varInfoW, "0.##"));
                            // Longitude and latitude for the mesh code always come after the
                            // twelve fixed columns.
                            items.AddRange(this.LonLatArray(meshCode[x]));

                            csv.WriteCols(items.ToArray());
                        }
                    }
                }

            }

            // 出力ファイル一覧へ追加
            this.OutputFiles.Add(csvPath);
        }

        /// <summary>
        /// ncファイルから最大値時間値ファイルを生成する処理
        /// </summary>
        /// <param name="nc">Ncファイル</param>
        /// <param name="cdl">cdlファイル</param>
        /// <param name="csvPath">CSVファイルパス</param>
        protected override void ConvertMaxallTimeNc(NcConverter nc, Cdl cdl, string csvPath)
        {
            // The count and the row filter both use the maximum-depth variable in this method.
            int count = GetMeshCount(nc, cdl, NetCdfConverter.VarDepthMax.Name);
            int countX = GetCountX(cdl.Dimensions);
            int countY = GetCountY(cdl.Dimensions);

            // NetCDFから取得するデータの変数情報
            CdlVariable varInfoCode = cdl.GetVariableByName(NetCdfConverter.VarMeshCode.Name);
            CdlVariable varInfoD = cdl.GetVariableByName(NetCdfConverter.VarDepthMax.Name);
            CdlVariable varInfoV = cdl.GetVariableByName(NetCdfConverter.VarSpeedMax.Name);

            using (CsvMaxTimeWriter csv = new CsvMaxTimeWriter(csvPath, CsvEnc))
            {
                // ヘッダ出力
                csv.WriteHeader(count);
                

                // y軸方向の座標値で繰り返し
                for (int y = 0; y < countY; y++)
                {
                    // メッシュコード、津波最大水位、最大流速のデータを取得
                    int[] index = new int[2] { y, 0 };
                    // As in ConvertBpTimeNc, each pass reads one full y row of countX cells.
                    int[] size = new int[2] { 1, countX };
                    MeshEntity[] meshCode = NetCdfUtil.ReadMeshCode(nc, varInfoCode, 0, y, countX, 1);
                    int[] depthMax = NetCdfUtil.ReadDataInt(nc, varInfoD.Id, varInfoD.Type, index, size);
                    int[] speedMax = NetCdfUtil.ReadDataInt(nc, varInfoV.Id, varInfoV.Type, index, size);


                    // x軸方向の座標値で繰り返し
                    for (int x = 0; x < meshCode.Length; x++)
                    {
                        // 最大津波水位が有効値であるか判断
                        if (NetCdfUtil.IsEffectiveValue(depthMax[x], varInfoD))
                        {
                            List<string> items = new List<string>();
                            items.Add(meshCode[x].MeshCode);
                            // Only column 3 (maximum depth) and column 10 (maximum speed) are
                            // filled; the blanks keep the twelve-column layout used by the
                            // arrival-time file.
                            items.Add(string.Empty);
                            items.Add(ToCol(depthMax[x], varInfoD, "0.##"));
                            items.Add(string.Empty);
                            items.Add(string.Empty);
                            items.Add(string.Empty);
                            items.Add(string.Empty);
                            items.Add(string.Empty);
                            items.Add(string.Empty);
                            // Maximum speed is written in column 10 without its own
                            // effective-value check.
                            items.Add(ToCol(speedMax[x], varInfoV, "0.##"));
                            items.Add(string.Empty);
                            items.Add(string.Empty);
                            items.AddRange(this.LonLatArray(meshCode[x]));

                            csv.WriteCols(items.ToArray());
                        }
                    }
                }

            }

            // 出力ファイル一覧へ追加
            this.OutputFiles.Add(csvPath);
        }

        /// <summary>
        /// 最高潮位値ファイルを生成する処理
        /// </summary>
        /// <param name="nc">Ncファイル</param>
        /// <param name="cdl">cdlファイル</param>
        /// <param name="codeFolderPath">ディレクトリパス</param>
        protected override void ConvertHighestwlNc(NcConverter nc, Cdl cdl, string codeFolderPath)
        {
            // This is the same folder and file path that CreateHighestwlCsvFile builds.
            string folderPath = CreatePathDirectory(codeFolderPath, FolderIdHighestwl, DataManager.GetCsvFolderName(FolderIdHighestwl));
            string csvPath = System.IO.Path.Combine(folderPath, "HIGHESTWL.CSV");
            // Progress for this file is reported before any variable is read.
            this.NotifyProgress(csvPath, 75);
            int count = GetMeshCount(nc, cdl, NetCdfConverter.VarHighestwl.Name);
            int countX = GetCountX(cdl.Dimensions);
            int countY = GetCountY(cdl.Dimensions);

            // NetCDFから取得するデータの変数情報
            CdlVariable varInfoCode = cdl.GetVariableByName(NetCdfConverter.VarMeshCode.Name);
            // Here varInfoW is the highest water level, not the v-component of velocity it names
            // in ConvertBpTimeNc.
            CdlVariable varInfoW = cdl.GetVariableByName(NetCdfConverter.VarHighestwl.Name);
            CdlVariable varInfoF = cdl.GetVariableByName(NetCdfConverter.VarFroude.Name);

            using (CsvHighestwlWriter csv = new CsvHighestwlWriter(csvPath, CsvEnc))
            {
                csv.WriteHeader(count);

                // y軸方向の座標値で繰り返し
                for (int y = 0; y < countY; y++)
                {
                    // メッシュコード、津波最大水位、フルード数のデータを取得
                    int[] index = new int[2] { y, 0 };
                    int[] size = new int[2] { 1, countX };
                    MeshEntity[] meshCode = NetCdfUtil.ReadMeshCode(nc, varInfoCode, 0, y, countX, 1);
                    int[] w = NetCdfUtil.ReadDataInt(nc, varInfoW.Id, varInfoW.Type, index, size);
                    int[] froude = NetCdfUtil.ReadDataInt(nc, varInfoF.Id, varInfoF.Type, index, size);

                    // x軸方向の座標値で繰り返し
                    for (int x = 0; x < meshCode.Length; x++)
                    {
                        // A cell is kept only when its highest water level is effective; the
                        // Froude number is not checked here.
                        if (NetCdfUtil.IsEffectiveValue(w[x], varInfoW))
                        {
                            List<string> items = new List<string>();
                            items.Add(meshCode[x].MeshCode);
                            // These rows carry only two value columns, water level then Froude
                            // number, before longitude and latitude, unlike the twelve-column time
                            // files.
                            items.Add(ToCol(w[x], varInfoW, "0.##"));
                            items.Add(ToCol(froude[x], varInfoF, "0.##"));
                            items.AddRange(this.LonLatArray(meshCode[x]));

                            csv.WriteCols(items.ToArray());
                        }
                    }
                }
            }

            // 出力ファイル一覧へ追加
            this.OutputFiles.Add(csvPath);
        }
    }
}
