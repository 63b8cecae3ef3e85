/*
 * Manages a folder whose METADATA.CSV lists case subfolders, with a MAXALL subfolder beside them.
 * Recognition, structure validation and format checking each read the metadata, build one
 * sub-manager per listed folder plus one for MAXALL, and delegate to them. Conversion instead
 * gives the whole folder to a NetCDF-to-mesh converter and collects its output files. Per-kind
 * subclasses supply the metadata reader, converter and sub-manager factories.
 */
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Converter;
using SinsuiCore.Converter.NetCdf;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// NetCDFファイルが格納されるフォルダを管理するクラス
    /// </summary>
    internal class NcCodeFolderManager : NcDataManager
    {
        /// <summary>
        /// 選択されたデータ種別
        /// </summary>
        public override DataType SelectedDataType
        {
            get { return DataType.NcKasenCode; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="path">フォルダパス</param>
        public NcCodeFolderManager(string path)
            : base(path)
        {

        }

        /// <summary>
        /// A folder qualifies only if METADATA.CSV exists, its folder list loads, and every case
        /// folder and the MAXALL folder pass their own IsTargetFolder; with an empty list, MAXALL
        /// alone decides.
        /// </summary>
        public override bool IsTargetFolder()
        {
            // フォルダ名を取得
            string metadataFile = Path.Combine(FolderPath, "METADATA.CSV");
            if (!File.Exists(metadataFile))
            {
                return false;
            }
            CsvMetadataFile csvMetadataFile = GetMetadataFileInstance(metadataFile);
            List<string> folderNameList;
            try
            {
                folderNameList = csvMetadataFile.LoadFolders();
            }
            catch (SinsuiToolException)
            {
                return false;
            }

            // サブフォルダ管理クラスを取得
            List<NcDataManager> subManagers = CreateSubManagers(FolderPath, folderNameList);
            
            // サブフォルダの管理クラスがすべて通ればOK
            foreach (NcDataManager dataManager in subManagers)
            {
                if (!dataManager.IsTargetFolder())
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Stops at the first problem and returns one error; on success Files gathers each
        /// subfolder's file names in order, e.g. each case folder's NetCDF name followed by the two
        /// MAXALL files.
        /// </summary>
        public override FolderStructureResult ValidateFolderStructure()
        {
            try
            {
                var files = new List<string>();

                // フォルダ名を取得
                string metadataFile = Path.Combine(FolderPath, "METADATA.CSV");
                if (!File.Exists(metadataFile))
                {
                    return new FolderStructureResult
                    {
                        ErrorMessage = $"メタデータファイルが存在しません。[{metadataFile}]"
                    };
                }

                // Structure checking reads the list with the plain CsvMetadataFile and wraps each
                // entry in a plain NcCaseManager, so it is the same for every data kind.
                List<string> breakpoints = new CsvMetadataFile(metadataFile).LoadFolders();

                // サブフォルダ管理クラスを取得
                var subManagers = new List<NcDataManager>();
                subManagers.AddRange(breakpoints.Select(bp => new NcCaseManager(Path.Combine(FolderPath, bp))));
                subManagers.Add(new NcMaxAllManager( Path.Combine( FolderPath, NcMaxAllManager.RootFolderName)));

                // サブフォルダの構造チェック
                foreach (var dataManager in subManagers)
                {
                    // The folder is tested before its own validation runs, so a missing subfolder
                    // is reported as a folder, not as a missing file.
                    if (!Directory.Exists(dataManager.FolderPath))
                    {
                        return new FolderStructureResult
                        {
                            ErrorMessage = $"フォルダが存在しません。[{dataManager.FolderPath}]"
                        };
                    }

                    FolderStructureResult subFolderResult = dataManager.ValidateFolderStructure();
                    if (subFolderResult.Result != FolderStructureResult.ResultCode.Correct)
                    {
                        return new FolderStructureResult
                        {
                            ErrorMessage = subFolderResult.ErrorMessage
                        };
                    }

                    files.AddRange(subFolderResult.Files);
                }

                // サブフォルダがすべて正しい場合
                return new FolderStructureResult
                {
                    Result = FolderStructureResult.ResultCode.Correct,
                    Files = files
                };
            }
            catch( SinsuiToolException e)
            {
                return new FolderStructureResult
                {
                    ErrorMessage = e.ErrorMessage
                };
            }
        }

        /// <summary>
        /// Unlike ValidateFolderStructure, this collects every problem: a missing subfolder adds an
        /// NG result and the loop moves on.
        /// </summary>
        public override List<FormatCheckResult> CheckFormat()
        {
            var result = new List<FormatCheckResult>();

            // メタデータファイルのフォーマットチェック
            var metadataFile = new CsvMetadataFile(Path.Combine(FolderPath, "METADATA.CSV"));
            List<FormatCheckResult> metadataCheckResult = metadataFile.CheckFormat();
            result.AddRange(metadataCheckResult);

            // メタデータファイルが正常なら次に進む
            if (IsOk(metadataCheckResult))
            {
                // サブフォルダ管理クラスを取得
                List<NcDataManager> subManagers = 
                    CreateSubManagers(FolderPath, metadataFile.Entity.Folders.Select(c => Path.Combine(FolderPath, c.Name)).ToList());

                // サブフォルダの構造チェック
                foreach (var dataManager in subManagers)
                {
                    if (!Directory.Exists(dataManager.FolderPath))
                    {
                        // フォルダが存在しない
                        result.Add(new FormatCheckResult(Result.ResultCode.NG, $"フォルダが存在しません。[{dataManager.FolderPath}]"));
                        continue;
                    }

                    var checkResult = dataManager.CheckFormat();
                    result.AddRange(checkResult);
                }
            }

            return result;
        }

        /// <summary>
        /// Convert returning -1 marks failure: only WriteError, if set, is reported against the
        /// folder and no output files are listed; any other value lists each output file as a CSV
        /// result.
        /// </summary>
        public override List<ConvertResult> ConvertToCsv()
        {
            var result = new List<ConvertResult>();

            NetCdf2Mesh nc2MeshConverter = GetNc2MeshInstance();
            try
            {
                // The handler is attached only for the conversion and removed in finally, so an
                // exception from Convert does not leave it subscribed.
                nc2MeshConverter.RaiseProgress += ProgressHandler;

                if (nc2MeshConverter.Convert(FolderPath) == -1)
                {
                    if (nc2MeshConverter.WriteError != null)
                    {
                        result.Add(CreateConvertResult(nc2MeshConverter.WriteError, FolderPath));
                    }
                }
                else
                {
                    result.AddRange(CreateConvertResults(nc2MeshConverter.OutputFiles, "CSV"));
                }
            }
            finally
            {
                nc2MeshConverter.RaiseProgress -= ProgressHandler;
            }
            
            return result;
        }

        /// <summary>
        /// サブフォルダ
        /// </summary>
        /// <param name="folderPath">ベースフォルダパス</param>
        /// <param name="breakpoints">サブフォルダ名の一覧</param>
        /// <returns>管理クラス一覧</returns>
        private List<NcDataManager> CreateSubManagers(string folderPath, List<string> breakpoints)
        {
            var result = new List<NcDataManager>();
            result.AddRange(breakpoints.Select(bp => GetNcCaseManagerInstance(Path.Combine(folderPath, bp))));
            result.Add(GetNcMaxAllManagerInstance(Path.Combine(folderPath, NcMaxAllManager.RootFolderName)));
            return result;
        }

        /// <summary>
        /// Each data kind overrides this; the base returns null.
        /// </summary>
        protected virtual NcCaseManager GetNcCaseManagerInstance(string path)
        {
            return null;
        }

        /// <summary>
        /// The base gives the plain MAXALL manager; the Takashio and Tsunami subclasses return
        /// their own variants.
        /// </summary>
        protected virtual NcMaxAllManager GetNcMaxAllManagerInstance(string path)
        {
            return new NcMaxAllManager(path);
        }
    }
}
