/*
 * Base panel that shows conversion results as text in a read-only box. Each result becomes one
 * line, followed by a summary line with OK and NG counts. Derived panels can change the wording by
 * overriding ReportSummaryFormat, CreateSummaryResult or the list version of ShowReport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;

namespace SinsuiCore.View.Control
{
    public partial class ucReportPanel : ucMainPanelBase
    {
        /// <summary>
        /// サマリーのフォーマットを取得します。
        /// </summary>
        protected virtual string ReportSummaryFormat { get { return "========== {0} (OK:{1} 件、NG: {2} 件) =========="; } }

        public ucReportPanel()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// レポートを表示します。
        /// </summary>
        /// <param name="report">レポート</param>
        protected void ShowReport(string report)
        {
            this.SelectControl(this.txtReport);
            this.SetText(this.txtReport, report);
            // After the text is set, the caret moves to the end and the box scrolls there, so the
            // summary at the bottom stays in view.
            this.SelectText(this.txtReport, this.txtReport.Text.Length, 0);
            this.ScrollToCaret(this.txtReport);
            // DoEvents lets the box repaint while the calling code is still running.
            Application.DoEvents();
        }

        /// <summary>
        /// レポートを生成します。
        /// </summary>
        /// <param name="summary">サマリ</param>
        /// <param name="detail">詳細</param>
        /// <returns>レポート</returns>
        protected string CreateReport(string summary, string detail)
        {
            string report = string.Empty;
            // Details come first and the summary last, so "A\r\nB" with summary S gives
            // "A\r\nB\r\nS". With empty details the report is the summary alone.
            if (!string.IsNullOrEmpty(detail))
            {
                report = detail + "\r\n";
            }

            report += summary;

            return report;
        }

        /// <summary>
        /// リポートを表示します。
        /// </summary>
        /// <param name="results">取込結果</param>
        protected virtual void ShowReport(List<ConvertResult> results)
        {
            var summary = this.CreateSummaryResult(results);
            var details = results.Select(r => r.ToString());
            var report = this.CreateReport(summary, string.Join("\r\n", details));

            this.ShowReport(report);
        }

        /// <summary>
        /// 取込サマリ結果を作成します。
        /// </summary>
        /// <param name="results">取込結果</param>
        protected virtual string CreateSummaryResult(List<ConvertResult> results)
        {
            // Any code other than OK counts as an error.
            var errorCount = results.Count(r => r.Result != ResultCode.OK);
            var okCount = results.Count(r => r.Result == ResultCode.OK);

            if (errorCount == 0)
            {
                // In the format, {0} is the message, {1} the OK count and {2} the NG count.
                return string.Format(this.ReportSummaryFormat, "データ変換が完了しました。", okCount, errorCount);
            }
            else
            {
                return string.Format(this.ReportSummaryFormat, "データ変換に失敗しました。", okCount, errorCount);
            }
        }

        /// <summary>
        /// レポートをクリアします。
        /// </summary>
        protected void Clear()
        {
            // Clearing writes an empty string through the same display path, which also resets the
            // caret and scroll position.
            this.ShowReport(string.Empty);
        }
    }
}
