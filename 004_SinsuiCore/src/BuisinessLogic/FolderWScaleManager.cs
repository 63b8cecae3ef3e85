/*
 * Base class for scale folders. At construction it computes two values that never change
 * afterwards: a data folder type, taken from the virtual GetDataFolderType, and a sort key, taken
 * from the folder name. The CSV-type methods choose their lists from the data folder type.
 * CompareTo orders managers by sort key, which is what List.Sort uses in the parent managers that
 * collect scale folders.
 */
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;
using System;

namespace SinsuiCore.BuisinessLogic
{
    /// <summary>
    /// 規模フォルダ管理クラス
    /// </summary>
    public class FolderWScaleManager : FolderDataManager, IComparable
    {
        /// <summary>
        /// データ保存フォルダの種類
        /// </summary>
        protected DataFolderType DataFolderType { get; }

        /// <summary>
        /// ソートID
        /// </summary>
        private string SortID { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="folderPath">フォルダパス</param>
        public FolderWScaleManager(string folderPath) : base(folderPath)
        {
            // Because GetDataFolderType is virtual, an override runs here, before the derived
            // class's constructor body. The override must therefore rely only on state set by base
            // constructors.
            this.DataFolderType = this.GetDataFolderType();
            // The sort key is computed once here, so later renames of the folder do not affect
            // ordering.
            this.SortID = this.GetSortID();
        }

        /// <summary>
        /// データ保存フォルダの種類を取得します
        /// </summary>
        /// <returns>データ保存フォルダの種類</returns>
        protected virtual DataFolderType GetDataFolderType()
        {
            return DataFolderType.Unknown;
        }

        /// <summary>
        /// ソートIDを取得します
        /// </summary>
        /// <returns>ソートID</returns>
        private string GetSortID()
        {
            // The patterns are tried in priority order and the first match gives the prefix; for
            // example, a folder X matching L2 gets "1_X". A name matching none gets an empty key,
            // which sorts before every prefixed key.
            if (Constant.WScaleL2Folder.IsMatch(this.FolderName))
            {
                return $"1_{this.FolderName}";
            }
            else if (Constant.WScaleL1Folder.IsMatch(this.FolderName))
            {
                return $"2_{this.FolderName}";
            }
            else if (Constant.WScaleL1dFolder.IsMatch(this.FolderName))
            {
                return $"3_{this.FolderName}";
            }
            else if (Constant.WScaleAnyFolder.IsMatch(this.FolderName))
            {
                return $"4_{this.FolderName}";
            }
            else if (Constant.WScaleFreeFolder.IsMatch(this.FolderName))
            {
                return $"5_{this.FolderName}";
            }

            return string.Empty;
        }

        /// <summary>
        /// 簡易タイル用csv種類を返します
        /// </summary>
        /// <returns>簡易タイル用csv種類</returns>
        public override CsvType[] GetSimpleTileCsvTypes()
        {
            // Shinsui gets two types and Riskmap gets MaxAll only. Hanran and Unknown fall through
            // to null, which means no simple tiles.
            if (this.DataFolderType == DataFolderType.Shinsui)
            {
                return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime };
            }
            else if (this.DataFolderType == DataFolderType.Riskmap)
            {
                return new CsvType[] { CsvType.MaxAll };
            }

            return null;
        }

        /// <summary>
        /// 等値線用csv種類を返します
        /// </summary>
        /// <returns>等値線用csv種類</returns>
        public override CsvType[] GetContourCsvTypes()
        {
            // Contours are produced only for Shinsui; every other type returns null.
            if (this.DataFolderType == DataFolderType.Shinsui)
            {
                return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime };
            }

            return null;
        }

        /// <summary>
        /// 分布図用csv種類を返します
        /// </summary>
        /// <returns>分布図用csv種類</returns>
        public override CsvType[] GetShapeCsvTypes()
        {
            // Every scale folder returns the same four distribution map types, whatever its data
            // folder type.
            return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime, CsvType.CaseDepth, CsvType.CaseTime };
        }

        /// <summary>
        /// タイル用csv種類を返します
        /// </summary>
        /// <returns>タイル用csv種類</returns>
        public override CsvType[] GetTileCsvTypes()
        {
            // Tiles are limited to Shinsui folders as well; any other type returns null.
            if (this.DataFolderType == DataFolderType.Shinsui)
            {
                return new CsvType[] { CsvType.MaxAll, CsvType.MaxAllTime };
            }

            return null;
        }


        /// <summary>
        /// ソートを行います
        /// </summary>
        /// <param name="obj">比較先</param>
        /// <returns>比較結果</returns>
        public int CompareTo(object obj)
        {
            // obj must be a non-null FolderWScaleManager. Any other type makes this cast throw
            // InvalidCastException.
            var item = (FolderWScaleManager)obj;
            // The string comparison orders first by the numeric prefix and then by folder name;
            // for example, "1_B" comes before "2_A".
            return this.SortID.CompareTo(item.SortID);
        }
    }
}
