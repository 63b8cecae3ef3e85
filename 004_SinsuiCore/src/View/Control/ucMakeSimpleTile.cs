/*
 * Runs DataManager.MakeSimpleTile for the report panel, forwarding progress while it runs, then
 * lists each result followed by an OK/NG summary.
 */
using SinsuiCore.Common;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.BuisinessLogic.Result;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace SinsuiCore.View.Control
{
    public partial class ucMakeSimpleTile : ucReportPanel
    {
        public ucMakeSimpleTile()
        {
            this.InitializeComponent();
        }

        public void MakeSimpleTileAsync(object arg)
        {
            // The argument is typed as object so the method can serve as a thread or task entry
            // point, and it is cast back with as.
            DataManager manager = arg as DataManager;
            this.MakeSimpleTile(manager);
        }

        private void MakeSimpleTile(DataManager manager)
        {
            try
            {
                this.Clear();

                this.SetProgress.Invoke("初期化中...", 0);

                // The handler is attached only for this run and removed in finally, so repeated
                // runs don't stack handlers.
                manager.RaiseProgress += this.ProgressHandler;

                var results = manager.MakeSimpleTile();

                this.SetReport(results.ToList());
            }
            finally
            {
                // Completion at 100 is shown even when tile creation throws.
                this.SetProgress.Invoke("完了", 100);

                manager.RaiseProgress -= this.ProgressHandler;
            }
        }

        private void SetReport(List<ConvertResult> results)
        {
            int errorCount = 0;
            int okCount = 0;

            var report = new StringBuilder();

            foreach (var result in results)
            {
                report.Append(result.ToString()).Append("\r\n");

                // Any result code other than OK is counted as NG.
                if (result.Result == ResultCode.OK)
                {
                    okCount++;
                }
                else
                {
                    errorCount++;
                }
            }

            // This panel writes its own summary wording rather than using the base class's
            // CreateSummaryResult.
            if (errorCount == 0)
            {
                report.Append(string.Format("========== 簡易タイル作成が完了しました。 (OK:{0} 件、NG: {1} 件) ==========", okCount, errorCount));
            }
            else
            {
                report.Append(string.Format("========== 簡易タイル作成に失敗しました。 (OK:{0} 件、NG: {1} 件) ==========", okCount, errorCount));
            }

            this.ShowReport(report.ToString());
        }
    }
}
