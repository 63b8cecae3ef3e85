/*
 * Flood-side data storage folder manager that decides what to produce from where the folder sits
 * in the hierarchy. The constructor inspects the ancestors once. DataFolderType depends on whether
 * a ShinsuiCode or RiskmapCode folder lies three or four levels up, and IsRiskmapData on whether
 * the grandparent is a RiskmapData folder. The CSV-type getters and the child list branch on these
 * two values: a ShinsuiCode location gets max-all output everywhere, while a risk-map location
 * gets risk-map CSVs, or only max-all simple tiles and shapes. ValidateParentFolderStructure
 * returns a message naming the missing ancestor when the user picks this folder directly.
 */
using System.Collections.Generic;
using System.IO;
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;
using static SinsuiCore.Common.Constant;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// データ保存フォルダを管理するクラス（洪水）
    /// </summary>
    public class FolderOfficialKouzuiManager : FolderOfficialManager
    {
        /// <summary>
        /// データ保存フォルダの種別を取得します。
        /// </summary>
        private DataFolderType DataFolderType { get; }
        /// <summary>
        /// True when the folder two levels up matches the RiskmapData pattern; combined with a
        /// Riskmap folder type, it switches the outputs to risk-map CSVs.
        /// </summary>
        private bool IsRiskmapData { get; }

        /// <summary>
        /// <see cref="FolderOfficialKouzuiManager" /> クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderOfficialKouzuiManager(string folderPath)
            : base(folderPath)
        {
            // Computed once from FolderPath; every getter and the child list read these cached
            // values.
            this.DataFolderType = this.GetDataFolderType();
            this.IsRiskmapData = this.GetIsRiskmapData();
        }

        /// <summary>
        /// データ保存フォルダの種別を取得します。
        /// </summary>
        /// <returns>データ保存フォルダの種別</returns>
        private DataFolderType GetDataFolderType()
        {
            // Only ancestors three and four levels up are tested; the loop steps over levels one
            // and two.
            var minLevel = 3;
            var maxLevel = 4;

            var currentPath = this.FolderPath;
            for (var level = 1; level <= maxLevel; level++)
            {
                // At level 3 this builds FolderPath joined with three ".." segments, and
                // GetFullPath below resolves it to the real ancestor before its name is taken.
                currentPath = Path.Combine(currentPath, "..");
                if (level >= minLevel)
                {
                    var folderName = Path.GetFileName(Path.GetFullPath(currentPath));
                    // The level-three ancestor is tested before level four, and ShinsuiCode before
                    // RiskmapCode at the same level, so the nearest match decides.
                    if (Constant.ShinsuiCodeFolder.IsMatch(folderName))
                        return DataFolderType.Shinsui;

                    if (Constant.RiskmapCodeFolder.IsMatch(folderName))
                        return DataFolderType.Riskmap;
                }
            }
            // ここに来た場合はバグ
            return DataFolderType.Unknown;
        }

        private bool GetIsRiskmapData()
        {
            // The grandparent's name is resolved the same way as in GetDataFolderType.
            var folderName = Path.GetFileName(Path.GetFullPath(Path.Combine(this.FolderPath, "..", "..")));
            return Constant.RiskmapDataFolder.IsMatch(folderName);
        }

        /// <summary>
        /// 配下および上位の階層が対象のフォルダ構成となっているかを検証します。
        /// </summary>
        public override string ValidateParentFolderStructure()
        {
            // Names of the parent up to the great-great-grandparent, fully resolved so no ".."
            // segments remain.
            string parentFolder = Path.GetFileName(Path.GetFullPath(Path.Combine(this.FolderPath, "..")));
            string parentFolder2 = Path.GetFileName(Path.GetFullPath(Path.Combine(this.FolderPath, "..", "..")));
            string parentFolder3 = Path.GetFileName(Path.GetFullPath(Path.Combine(this.FolderPath, "..", "..", "..")));
            string parentFolder4 = Path.GetFileName(Path.GetFullPath(Path.Combine(this.FolderPath, "..", "..", "..", "..")));

            // Three layouts are accepted, tried in this order. First, ShinsuiCode three up, a
            // WScaleL1 or WScaleL2 folder two up, and a KasenCode or KasenMerge parent. Second,
            // RiskmapCode four up, then a WScaleL1, WScaleL2 or WScaleAny folder, then KasenMerge,
            // then a KasenClass parent. Third, RiskmapCode three up, a RiskmapData grandparent,
            // and a main, others or all KasenClass parent. Null means a layout matched.
            if (Constant.ShinsuiCodeFolder.IsMatch(parentFolder3))
            {
                if (Constant.WScaleL2Folder.IsMatch(parentFolder2) || Constant.WScaleL1Folder.IsMatch(parentFolder2))
                {
                    if (Constant.KasenCodeFolder.IsMatch(parentFolder) || Constant.KasenMergeFolder.IsMatch(parentFolder))
                    {
                        return null;
                    }
                    else
                    {
                        // Zeros in the pattern's sample name are replaced with x in the message.
                        return $"上位の河川フォルダ({Constant.KasenCodeFolder.GetFolderNameSample().Replace('0', 'x')})|複数河川合成フォルダ({Constant.KasenMergeFolder.Name})が見つかりません。フォルダ構成を確認してください。";
                    }
                }
                return $"上位の確率規模フォルダ({Constant.WScaleL2Folder.Name}|{Constant.WScaleL1Folder.Name})が見つかりません。フォルダ構成を確認してください。";
            }

            // Once a RiskmapCode folder is found four up, a mismatch deeper in that layout returns
            // its error without trying the three-up risk-map layout below.
            if (Constant.RiskmapCodeFolder.IsMatch(parentFolder4))
            {
                if (Constant.WScaleL2Folder.IsMatch(parentFolder3) || Constant.WScaleL1Folder.IsMatch(parentFolder3) || Constant.WScaleAnyFolder.IsMatch(parentFolder3))
                {
                    if (Constant.KasenMergeFolder.IsMatch(parentFolder2))
                    {
                        if (Constant.KasenClassMainFolder.IsMatch(parentFolder) ||
                            Constant.KasenClassSubFolder.IsMatch(parentFolder) ||
                            Constant.KasenClassSewerFolder.IsMatch(parentFolder) ||
                            Constant.KasenClassOthersFolder.IsMatch(parentFolder) ||
                            Constant.KasenClassAllFolder.IsMatch(parentFolder))
                        {
                            return null;
                        }
                        else
                        {
                            return $"上位の多段階フォルダ({Constant.KasenClassMainFolder.Name}|{Constant.KasenClassSubFolder.Name}|{Constant.KasenClassSewerFolder.Name}|{Constant.KasenClassOthersFolder.Name}|{Constant.KasenClassAllFolder.Name})が見つかりません。フォルダ構成を確認してください。";
                        }
                    }
                    return $"上位の複数河川合成フォルダ({Constant.KasenMergeFolder.Name})が見つかりません。フォルダ構成を確認してください。";
                }
                return $"上位の確率規模フォルダ({Constant.WScaleL2Folder.Name}|{Constant.WScaleL1Folder.Name}|{Constant.WScaleAnyFolder.GetFolderNameSample().Replace('0', 'x')})が見つかりません。フォルダ構成を確認してください。";
            }

            // KasenClassSub and KasenClassSewer are accepted in the four-up layout but not in this
            // one.
            if (Constant.RiskmapCodeFolder.IsMatch(parentFolder3))
            {
                if (Constant.RiskmapDataFolder.IsMatch(parentFolder2))
                {
                    if (Constant.KasenClassMainFolder.IsMatch(parentFolder) ||
                        Constant.KasenClassOthersFolder.IsMatch(parentFolder) ||
                        Constant.KasenClassAllFolder.IsMatch(parentFolder))
                    {
                        return null;
                    }
                    else
                    {
                        return $"上位の水害リスクマップフォルダ({Constant.KasenClassMainFolder.Name}|{Constant.KasenClassOthersFolder.Name}|{Constant.KasenClassAllFolder.Name})が見つかりません。フォルダ構成を確認してください。";
                    }
                }
                return $"上位の水害リスクマップフォルダ({Constant.RiskmapDataFolder.Name})が見つかりません。フォルダ構成を確認してください。";
            }
            // Reached only when neither top folder was found at its expected depth.
            return $"上位のデータ保存フォルダ({Constant.ShinsuiCodeFolder.GetFolderNameSample().Replace('0', 'x')}|{Constant.RiskmapCodeFolder.GetFolderNameSample().Replace('0', 'x')})が見つかりません。フォルダ構成を確認してください。";
        }


        /// <summary>
        /// シンプルタイル作成対象のCSV種別を返します。
        /// </summary>
        /// <returns></returns>
        public override CsvType[] GetSimpleTileCsvTypes()
        {
            // An Unknown type falls through to null, giving no simple tiles.
            if (this.DataFolderType == DataFolderType.Shinsui)
            {
                return new CsvType[]
                {
                    CsvType.MaxAll,
                    CsvType.MaxAllTime,
                };
            }
            else if (this.DataFolderType == DataFolderType.Riskmap)
            {
                // Risk-map locations without a RiskmapData grandparent still get MaxAll simple
                // tiles, but no contour or tile output.
                if (IsRiskmapData)
                    return new CsvType[] { CsvType.Riskmap };
                else
                    return new CsvType[] { CsvType.MaxAll };
            }
            return null;
        }

        /// <summary>
        /// 等値線作成対象のCSV種別を返します。
        /// </summary>
        /// <returns></returns>
        public override CsvType[] GetContourCsvTypes()
        {
            if (this.DataFolderType == DataFolderType.Shinsui)
            {
                return new CsvType[]
                {
                    CsvType.MaxAll,
                    CsvType.MaxAllTime,
                };
            }
            return null; // リスクマップは対象外
        }

        /// <summary>
        /// シェープ作成対象のCSV種別を返します。
        /// </summary>
        public override CsvType[] GetShapeCsvTypes()
        {
            // Every case other than risk-map data, Unknown included, falls back to MaxAll and
            // MaxAllTime shapes.
            if (this.DataFolderType == DataFolderType.Riskmap && IsRiskmapData)
            {
                return new CsvType[] { CsvType.Riskmap };
            }
            else
            {
                return new CsvType[]
                {
                    CsvType.MaxAll,
                    CsvType.MaxAllTime,
                };
            }
        }

        /// <summary>
        /// タイル作成対象のCSV種別を返します。
        /// </summary>
        /// <returns></returns>
        public override CsvType[] GetTileCsvTypes()
        {
            if (this.DataFolderType == DataFolderType.Shinsui)
            {
                return new CsvType[]
                {
                    CsvType.MaxAll,
                    CsvType.MaxAllTime,
                };
            }
            return null; // リスクマップはタイルなし
        }

        /// <summary>
        /// 子とするマネージャのリストを作成して返します。
        /// </summary>
        /// <returns></returns>
        protected override List<DataManager> CreateSubManagers()
        {
            // 想定最大の場合：想定最大／PDFフォルダ
            // 水害リスクマップの場合：CSVフォルダ／PDFフォルダ

            var subManagers = new List<DataManager>();

            // The CSV child follows the same condition as GetShapeCsvTypes: the RiskmapFolder
            // child for risk-map data, the MaxAllFolder child otherwise.
            if (this.DataFolderType == DataFolderType.Riskmap && IsRiskmapData)
            {
                var csvManager = DataManagerFactory.CsvRiskmapManagerFactory(Path.Combine(this.FolderPath, RiskmapFolder.Name));
                if (csvManager != null)
                    subManagers.Add(csvManager);
            }
            else
            {
                var csvManager = DataManagerFactory.CsvMaxAllManagerFactory(Path.Combine(this.FolderPath, MaxAllFolder.Name));
                if (csvManager != null)
                    subManagers.Add(csvManager);
            }
            // The PDF child is always added, whichever CSV child was chosen.
            var pdfManager = DataManagerFactory.FolderPdfManagerFactory(Path.Combine(this.FolderPath, PdfFolder.Name));
            subManagers.Add(pdfManager);

            // Children share this manager's cancellation source.
            subManagers.ForEach(m => m.CancelSource = this.CancelSource);

            return subManagers;
        }
    }
}
