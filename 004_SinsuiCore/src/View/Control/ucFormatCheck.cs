/*
 * Runs a format check through a DataManager, lists every result in a ListView followed by a
 * summary row, and lets the user open a listed CSV file in an embedded editor and save it back.
 * CheckAsync is meant to run off the UI thread, so list and text updates go through the base
 * class's Invoke helpers. Double-click or Enter on a single row calls ShowEditor, which loads the
 * file and hands the row's line number to MoveToLine. The editor stays disabled until a CSV row is
 * opened.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using LoggerLib;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Utility;
using System.IO;


namespace SinsuiCore.View.Control
{
	/// <summary>
	/// MenuItem用コントロール
	/// </summary>
	public partial class ucFormatCheck : ucMainPanelBase
	{
		/// <summary>
		/// ShowEditor and SaveEditor share this, so a file is written back with the same code page
		/// 932 it was read with.
		/// </summary>
		private static readonly Encoding EditorEnc = Encoding.GetEncoding(932);

		/// <summary>
		/// Sub-item indexes into a report row. They must match the column order set in Init, where
		/// the file is the third column and the line the fourth.
		/// </summary>
		private class ColNo
		{
			public const int FilePath = 2;
			public const int LineNo = 3;
		}

		/// <summary>
		/// フォーマットチェック用コントロール
		/// </summary>
		public ucFormatCheck()
		{
			this.InitializeComponent();
			this.Init();
		}

		/// <summary>
		/// 初期化
		/// </summary>
		private void Init()
		{
			var columns = new[]{
				new ColumnHeader(){ Text = "結果", Width = 38},
				new ColumnHeader(){ Text = "結果詳細", Width = 440},
				new ColumnHeader(){ Text = "ファイル", Width = 200},
				new ColumnHeader(){ Text = "行", Width = 50},
				new ColumnHeader(){ Text = "列", Width = 35},
			};
			this.lstReport.Columns.AddRange(columns);
		}

		/// <summary>
		/// 非同期実行
		/// </summary>
		/// <param name="arg"></param>
		/// <returns></returns>
		public bool CheckAsync(object arg)
		{
			var manager = arg as DataManager;
			return this.Check(manager);
		}

		/// <summary>
		/// フォーマットチェック
		/// </summary>
		/// <param name="manager"></param>
		/// <returns></returns>
		private bool Check(DataManager manager)
		{
			try
			{
				// Progress is reset before old results are cleared. The handler is attached before
				// CheckFormat so its progress reaches SetProgress, and the finally block detaches
				// it so a later run does not add a second subscription.
				this.SetProgress("初期化中...", 0);
				//結果クリア
				this.Clear();
				GlobalValue.ClearRepresentMeshcode();
				//イベントハンドラ追加
				manager.RaiseProgress += this.ProgressHandler;

				//実行
				var results = manager.CheckFormat();
				//結果表示
				this.ShowResult(results);
				// After a cancel this returns false even if every shown result is OK. Otherwise it
				// returns true only when no result differs from OK, and an empty list also returns
				// true.
				if (manager.CancelSource.IsCancellationRequested)
				{
					return false;
				}
				else
				{
					return !results.Any(r => r.Result != ResultCode.OK);
				}
			}
			finally
			{
				this.SetProgress("完了", 100);
				manager.RaiseProgress -= this.ProgressHandler;
			}
		}

		/// <summary>
		/// 表示クリア
		/// </summary>
		private void Clear()
		{
			this.ClearList(this.lstReport);
			this.ClearEditor();
		}

		/// <summary>
		/// エディタクリア
		/// </summary>
		private void ClearEditor()
		{
			this.SetText(this.txtEditorPath, string.Empty);
			this.SetText(this.txtEditor, string.Empty);
			this.grpEditor.Enabled = false;
		}

		/// <summary>
		/// 結果表示
		/// </summary>
		/// <param name="result"></param>
		private void ShowResult(List<FormatCheckResult> result)
		{
			if (result == null)
			{
				return;
			}

			var items = result.Select(r => this.CreateReportItem(r)).ToList();

			// Any code other than OK counts as NG, and one or more NG results turn the summary row
			// red.
			var ngCount = result.Count(r => r.Result != ResultCode.OK);
			var okCount = result.Count() - ngCount;

			var exClosedFileMsg = string.Empty;

			var summary = new ListViewItem(new string[] { string.Empty, string.Format("\r\n========== フォーマットチェック (OK: {0} 件、NG: {1} 件{2}) ==========", okCount, ngCount, exClosedFileMsg), string.Empty, string.Empty, string.Empty });
			if (ngCount > 0)
			{
				this.SetErrorRow(summary);
			}

			items.Add(summary);
			this.AddItems(this.lstReport, items.ToArray());
			this.EnsureVisible(this.lstReport, summary);
		}

		/// <summary>
		/// リストアイテム作成
		/// </summary>
		/// <param name="result"></param>
		/// <returns></returns>
		private ListViewItem CreateReportItem(FormatCheckResult result)
		{
			// Line and column numbers are stored zero-based and shown one-based, so LineNo 4
			// appears as 5. A negative number leaves the cell blank.
			var item = new ListViewItem(new string[] { result.Result.ToString(), result.Message, result.FilePath, result.LineNo >= 0 ? (result.LineNo + 1).ToString() : string.Empty, result.ColNo >= 0 ? (result.ColNo + 1).ToString() : string.Empty, });

			if (result.Result != ResultCode.OK)
			{
				this.SetErrorRow(item);
			}

			return item;
		}

		/// <summary>
		/// エラー表示設定
		/// </summary>
		/// <param name="item"></param>
		private void SetErrorRow(ListViewItem item)
		{
			item.ForeColor = System.Drawing.Color.Red;
		}

		/// <summary>
		/// 表示状態変更イベント(フォーマットチェック)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ucFormatCheck_VisibleChanged(object sender, EventArgs e)
		{
			try
			{
				if (!this.Visible)
				{
					this.Clear();
				}
			}
			catch (Exception ex)
			{
				LogWriter.Log.Write(LogLevel.Error, "formatcheck visible change error.", ex);
				this.ShowErrorMessage("エラーが発生しました。", ex);
			}
		}

		private void lstReport_DoubleClick(object sender, EventArgs e)
		{
			try
			{
				this.ShowEditor();
			}
			catch (Exception ex)
			{
				LogWriter.Log.Write(LogLevel.Error, "show report error.", ex);
				this.ShowErrorMessage("エラーが発生しました。", ex);
			}
		}

		private void lstReport_KeyDown(object sender, KeyEventArgs e)
		{
			try
			{
				if (e.KeyCode != Keys.Return)
				{
					return;
				}

				this.ShowEditor();
			}
			catch (Exception ex)
			{
				LogWriter.Log.Write(LogLevel.Error, "show report error.", ex);
				this.ShowErrorMessage("エラーが発生しました。", ex);
			}
		}

		private void ShowEditor()
		{
			// If zero or several rows are selected, only a prompt is shown and the editor keeps
			// its current contents.
			if (this.lstReport.SelectedItems.Count != 1)
			{
				MessageBox.Show("1行選択してください。");
				return;
			}

			// Clearing first leaves the editor disabled and empty when the row has no path,
			// including the summary row, or when the path is not a .csv file (compared
			// case-insensitively).
			this.ClearEditor();

			var item = this.lstReport.SelectedItems[0];
			var path = item.SubItems[ColNo.FilePath].Text;
			if (string.IsNullOrEmpty(path))
			{
				return;
			}

			if (!Path.GetExtension(path).ToUpper().Equals(".CSV"))
			{
				return;
			}

			this.EnableEditor();

			this.txtEditorPath.Text = path;

			// A missing file still enables the editor with its path, so saving would create the
			// file and its directory.
			if (!File.Exists(path))
			{
				return;
			}

			this.txtEditor.Text = File.ReadAllText(path, EditorEnc);

			int lineNo;
			if (int.TryParse(item.SubItems[ColNo.LineNo].Text, out lineNo))
			{
				// The displayed one-based number is turned back into a zero-based index, so a row
				// showing 5 selects the fifth line.
				this.MoveToLine(lineNo - 1);
			}
		}

		private void EnableEditor()
		{
			this.grpEditor.Enabled = true;
			this.txtEditor.Select();
		}

		/// <summary>
		/// Counts '\n' characters to find the line. Characters before the target line advance
		/// firstIndex, and characters on it up to its '\n' add to selectLen. For "a\nbc\nd" and
		/// lineNo 1 this gives Select(2, 2), which selects "bc". A line past the end leaves the
		/// caret at the end of the text.
		/// </summary>
		private void MoveToLine(int lineNo)
		{
			var nowLineNo = 0;

			var firstIndex = 0;
			var selectLen = 0;

			var chars = this.txtEditor.Text.ToCharArray();
			for (var i = 0;i < chars.Length;i++)
			{
				var c = chars[i];

				if (nowLineNo > lineNo)
				{
					break;
				}

				if (nowLineNo == lineNo && c != '\n')
				{
					selectLen++;
				}
				else if (nowLineNo < lineNo)
				{
					firstIndex++;
				}

				if (c == '\n')
				{
					nowLineNo++;
				}
			}

			this.txtEditor.Select(firstIndex,selectLen);
			this.txtEditor.ScrollToCaret();
		}

		private void btnSave_Click(object sender,EventArgs e)
		{
			try
			{
				this.SaveEditor();
			}
			catch (Exception ex)
			{
				LogWriter.Log.Write(LogLevel.Error, "save csv error.", ex);
				this.ShowErrorMessage("エラーが発生しました。", ex);
			}
		}

		private void SaveEditor()
		{
			// An unwritable path shows the locked-file warning and nothing is written.
			if (this.HasLockedFile(new List<string> { this.txtEditorPath.Text }))
			{
				return;
			}

			var dir = Path.GetDirectoryName(this.txtEditorPath.Text);
			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}

			// RichTextBox text has "\n" or (under Mono) "\r\n" line breaks; both are saved as "\r\n".
			var data = string.Join("\r\n",this.txtEditor.Text.Replace("\r\n","\n").Split('\n'));
			File.WriteAllText(this.txtEditorPath.Text,data,EditorEnc);
		}
	}
}
