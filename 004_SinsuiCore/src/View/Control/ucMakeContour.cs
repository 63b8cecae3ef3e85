/*
 * Runs contour creation through a DataManager from the calling thread, forwarding its progress to
 * SetProgress, then turns the results into a text report passed to ShowReport. The progress
 * handler is attached only for the run and removed in the finally block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.BuisinessLogic.Result;

namespace SinsuiCore.View.Control
{
	public partial class ucMakeContour : ucReportPanel
	{
		public ucMakeContour()
		{
			this.InitializeComponent();
		}


		/// <summary>
		/// コンター作成を行う
		/// </summary>
		/// <param name="arg"></param>
		public void MakeContourAsync(object arg)
		{
			var manager = arg as DataManager;
			this.MakeContour(manager);
		}

		/// <summary>
		/// コンター作成を行う
		/// </summary>
		/// <param name="manager"></param>
		private void MakeContour(DataManager manager)
		{
			try
			{				
				this.Clear();
				this.SetProgress("初期化中...", 0);
				manager.RaiseProgress += this.ProgressHandler;

				//生成
				var results = manager.MakeContour();

				//レポート作成
				this.SetReport(results.ToList());
			}
			finally
			{
				this.SetProgress("完了", 100);
				manager.RaiseProgress -= this.ProgressHandler;
			}
		}

		/// <summary>
		/// レポート文字列作成
		/// </summary>
		/// <param name="results"></param>
		private void SetReport(List<ConvertResult> results)
		{
			// Writes one line per result's ToString, then a summary whose wording depends only on
			// the NG count. With results OK, NG, OK the counts read OK:2, NG:1 and the failure
			// message is used. An empty list gives the completion message with 0 and 0.
			var ngCount = 0;
			var okCount = 0;
			var sb = new StringBuilder();
			
			foreach (var result in results)
			{
				sb.Append(result.ToString()).Append("\r\n");
				if (result.Result == ResultCode.OK)
				{
					okCount++;

				}
				else
				{
					ngCount++;

				}
			}
			
			if (ngCount == 0)
			{
				sb.Append(string.Format("========== コンターファイル作成が完了しました。 (OK:{0} 件、NG: {1} 件) ==========", okCount, ngCount));
			}
			else
			{
				sb.Append(string.Format("========== コンターファイル作成に失敗しました。 (OK:{0} 件、NG: {1} 件) ==========", okCount, ngCount));
			}

			this.ShowReport(sb.ToString());
		}
	}
}
