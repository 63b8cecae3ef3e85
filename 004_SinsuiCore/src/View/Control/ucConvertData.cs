/*
 * A report panel that runs a DataManager conversion to shape files, to tiles or both, and shows
 * the results. Each public ...Async entry takes its DataManager as object and hands it to a
 * private worker. The worker resets progress and the panel, checks shape files for locks where
 * they are involved, and subscribes ProgressHandler to RaiseProgress for the length of the
 * conversion. It then passes the returned results to ShowReport. The finally block reports
 * completion and detaches the handler on every exit, including the early return for a locked file.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Utility;
using static System.Windows.Forms.LinkLabel;

namespace SinsuiCore.View.Control
{
    /// <summary>
    /// シェープへ変換
    /// </summary>
    public partial class ucConvertData : ucReportPanel
    {
        #region 定数

        /// <summary>
        /// Extensions collected from the manager's folder for the lock check before a shape or
        /// batch conversion.
        /// </summary>
        private static readonly List<string> TargetExtensionShp = new List<string>() { ".shp", ".dbf", ".shx" };
        private static readonly List<string> TargetExtensionTile = new List<string>() { ".png", ".js" };

        #endregion

        #region コンストラクタ

        public ucConvertData()
        {
            InitializeComponent();
        }

        #endregion

        #region メソッド（Gis変換）

        /// <summary>
        /// Gisファイルを変換します。
        /// </summary>
        public void ConvertGisAsync(object arg)
        {
            // The parameter is typed object so the method fits a single-argument thread or
            // callback signature; the argument is expected to be the DataManager to convert.
            DataManager manager = arg as DataManager;
            ConvertGis(manager);
        }

        /// <summary>
        /// Gisファイルを変換します。
        /// </summary>
        private void ConvertGis(DataManager manager)
        {
            try
            {
                this.SetProgress("初期化中...", 0);

                this.Clear();

                List<string> targetFiles = Util.GetTargetFiles(manager.FolderPath, TargetExtensionShp);
                // A locked file ends the run before any conversion or handler subscription, yet
                // the finally block still sets progress to 100 and runs the removal.
                if (this.HasLockedFile(targetFiles))
                {
                    return;
                }

                // 進捗通知
                manager.RaiseProgress += new DataManager.RaiseProgressCallback(this.ProgressHandler);
                // 変換処理
                List<ConvertResult> results = manager.ConvertToShape();

                // 結果を画面出力
                this.ShowReport(results);
            }
            finally
            {
                // Removing a new delegate instance detaches the one added earlier, because
                // delegates compare equal by target and method.
                this.SetProgress("完了", 100);
                // 進捗通知解除
                manager.RaiseProgress -= new DataManager.RaiseProgressCallback(this.ProgressHandler);
            }
        }

        #endregion

        #region メソッド（Tile変換）

        /// <summary>
        /// Tileファイルを変換します。
        /// </summary>
        public void ConvertTileAsync(object arg)
        {
            DataManager manager = arg as DataManager;
            ConvertTile(manager);
        }

        /// <summary>
        /// Tileファイルを変換します。
        /// </summary>
        private void ConvertTile(DataManager manager)
        {
            try
            {
                this.SetProgress("初期化中...", 0);

                // Tile conversion goes straight to the conversion with no locked-file check.
                this.Clear();

                // 進捗通知
                manager.RaiseProgress += new DataManager.RaiseProgressCallback(this.ProgressHandler);
                // 変換処理
                List<ConvertResult> results = manager.ConvertToTile();

                // 把握済みのエラーを画面出力
                this.ShowReport(results);
            }
            finally
            {
                this.SetProgress("完了", 100);
                // 進捗通知解除
                manager.RaiseProgress -= new DataManager.RaiseProgressCallback(this.ProgressHandler);
            }
        }

        #endregion

        #region メソッド（一括変換）

        /// <summary>
        /// Gis,Tileファイルを変換します。
        /// </summary>
        public void ConvertBatchAsync(object arg)
        {
            DataManager manager = arg as DataManager;
            ConvertBatch(manager);
        }

        /// <summary>
        /// Gis,Tileファイルを変換します。
        /// </summary>
        private void ConvertBatch(DataManager manager)
        {
            try
            {
                this.SetProgress("初期化中...", 0);

                this.Clear();

                // A new list is built so the shared static list is not changed; only the shape
                // extensions are checked before a batch conversion.
                List<string> targetExtension = new List<string>();
                targetExtension.AddRange(TargetExtensionShp);
                List<string> targetFiles = Util.GetTargetFiles(manager.FolderPath, targetExtension);
                if (this.HasLockedFile(targetFiles))
                {
                    return;
                }

                // 進捗通知
                manager.RaiseProgress += new DataManager.RaiseProgressCallback(this.ProgressHandler);
                // 変換処理
                List<ConvertResult> results = manager.ConvertBatch();

                // 把握済みのエラーを画面出力
                this.ShowReport(results);
            }
            finally
            {
                this.SetProgress("完了", 100);
                // 進捗通知解除
                manager.RaiseProgress -= new DataManager.RaiseProgressCallback(this.ProgressHandler);
            }
        }

        #endregion

        #region メソッド（結果表示）

        /// <summary>
        /// 把握済みのエラーを画面出力します。
        /// </summary>
        protected override void ShowReport(List<ConvertResult> results)
        {
            // エラー行番号を1ずらす
            results.ForEach(r => r.ErrorLine++);

            // The increment above changes the result objects themselves, so the caller's list
            // carries the shifted values too; an ErrorLine of 4 reaches the base display as 5.
            base.ShowReport(results);
        }

        #endregion
    }
}
