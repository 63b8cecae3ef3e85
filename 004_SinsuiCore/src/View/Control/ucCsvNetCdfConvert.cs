/*
 * Converts the files in a DataManager's folder between CSV and NetCDF and shows the per-file
 * results as a report. Convert chooses the direction from TargetFileType, forwards the manager's
 * progress events to this panel, and stops early if HasLockedFile reports any file of the output
 * type. The CSV direction also needs a Yes to the mesh-size confirmation. The finally block sets
 * progress to 完了 at 100 on every exit, including early returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Utility;

namespace SinsuiCore.View.Control
{
    public partial class ucCsvNetCdfConvert : SinsuiCore.View.Control.ucReportPanel
    {
        #region Constracter
        public ucCsvNetCdfConvert()
        {
            InitializeComponent();
        }
        #endregion // Constracter

        #region Methods
        public void ConvertAsync(object arg)
        {
            // Any argument that is not a DataManager gives null here.
            var actionParam = arg as DataManager;
            this.Convert(actionParam);
        }

        public void Convert(DataManager manager)
        {
            try
            {
                SetProgress("初期化中...", 0);
                // From here the manager's progress reports reach this panel through
                // ProgressHandler.
                manager.RaiseProgress += ProgressHandler;

                // convert
                if (manager.TargetFileType == FileType.CSV)
                {
                    // In the CSV direction the output type is .nc, so the existing .nc files in
                    // the folder are the ones checked.
                    var lockedFiles = Util.GetTargetFiles(manager.FolderPath, new List<string>() { ".nc" });
                    if (HasLockedFile(lockedFiles))
                    {
                        return;
                    }

                    // ファイルがあれば出力をするか判定
                    if (manager.ConfirmMeshSize4Nc() != DialogResult.Yes)
                    {
                        // Any answer other than Yes cancels without converting.
                        return;
                    }
                    this.CsvToNc(manager);
                }
                else if (manager.TargetFileType == FileType.NetCDF)
                {
                    var lockedFiles = Util.GetTargetFiles(manager.FolderPath, new List<string>() { ".csv" });
                    if (HasLockedFile(lockedFiles))
                    {
                        return;
                    }

                    NcToCsv(manager);
                }
            }
            finally
            {
                // 完了
                SetProgress("完了", 100);
            }
        }

        private void CsvToNc(DataManager manager)
        {
            this.Clear();

            List<ConvertResult> result = manager.ConvertToNetCdf();

            // 結果表示
            this.ShowReport(result);
        }

        private void NcToCsv(DataManager manager)
        {
            this.Clear();
            List<ConvertResult> result = manager.ConvertToCsv();

            // 結果表示
            this.ShowReport(result);
        }

        /// <summary>
        /// Success means no result is in a state other than Success. An empty list counts as
        /// success, while one Failed among ten gives the failure message.
        /// </summary>
        protected override string CreateSummaryResult(List<ConvertResult> results)
        {
            // エラー無し
            if (results.Count(r => r.Result != ConvertResultState.Success) == 0)
            {
                return string.Format(this.ReportSummaryFormat, "データ変換が完了しました。");
            }
            else
            {
                return string.Format(this.ReportSummaryFormat, "データ変換に失敗しました。");
            }
        }
        #endregion // Methods
    
        #region Property
        /// <summary>
        /// Each message is wrapped between the ten-equals-sign bars.
        /// </summary>
        protected override string ReportSummaryFormat => "========== {0} ==========";
        #endregion // Property
    }
}
