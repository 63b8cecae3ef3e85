/*
 * Base class for worker panels. It supplies a replaceable progress callback, error and locked-file
 * messages, and helpers that update controls from any thread. Each helper checks InvokeRequired
 * and, off the UI thread, calls itself again through Invoke with a matching delegate. That second
 * call runs on the UI thread and performs the update, and Invoke waits until it finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SinsuiCore.Common;
using SinsuiCore.Utility;


namespace SinsuiCore.View.Control
{
	/// <summary>
	/// 各worker用コントロール基底クラス
	/// </summary>
	public partial class ucMainPanelBase : UserControl
	{
		/// <summary>
		/// This is a public field so the hosting code can replace it; until then progress is only
		/// written to the console. ProgressHandler forwards each DataManager progress event here.
		/// </summary>
		public Action<string, int> SetProgress = new Action<string, int>( (msg, value) => {
			Console.WriteLine("{0}:{1}", value, msg);
		});

		/// <summary>
		/// There is one delegate per helper, matching its parameters, so Invoke can re-enter the
		/// same method on the UI thread.
		/// </summary>
		protected delegate void AddItemsCallback(ListView lst, ListViewItem[] items);
		protected delegate void ClearListCallback(ListView lst);
		protected delegate void EnsureVisibleCallback(ListView lst, ListViewItem item);
		protected delegate void ScrollToCaretCallback(TextBox txt);
		protected delegate void SelectControlCallback(System.Windows.Forms.Control ctrl);
		protected delegate void SelectTextCallback(TextBox txt, int start, int length);
		protected delegate void SetTextCallback(System.Windows.Forms.Control ctrl, string text);

		/// <summary>
		/// 各worker用コントロール
		/// </summary>
		public ucMainPanelBase()
		{
			this.InitializeComponent();
		}


		/// <summary>
		/// Only writes the message and exception to the console; no dialog is shown.
		/// </summary>
		protected void ShowErrorMessage(string msg, Exception ex)
		{
			Console.WriteLine(msg + " " + ex.ToString());
		}

		/// <summary>
		/// Stops at the first path that Util.IsWritable rejects, shows the warning for that path
		/// and returns true. An empty list returns false.
		/// </summary>
		protected bool HasLockedFile(List<string> filePaths)
		{
			foreach(var path in filePaths)
			{
				if (!Util.IsWritable(path))
				{
					this.ShowFileLockedMessage(path);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 進捗状況イベントハンドラ
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="val"></param>
		protected void ProgressHandler(string msg, int val)
		{
			this.SetProgress(msg, val);
		}

		protected void ShowFileLockedMessage(string filePath)
		{
			MessageBox.Show(string.Format("'{0}' にアクセスできません。\r\nファイルを閉じてください。", filePath), Constant.ApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		protected void SelectControl(System.Windows.Forms.Control ctrl)
		{
			if (ctrl.InvokeRequired)
			{
				this.Invoke(new SelectControlCallback(this.SelectControl), ctrl);
			}
			else
			{
				ctrl.Select();
			}
		}

		protected void SetText(System.Windows.Forms.Control ctrl, string value)
		{
			if (ctrl.InvokeRequired)
			{
				this.Invoke(new SetTextCallback(this.SetText), ctrl, value);
			}
			else
			{
				ctrl.Text = value;
			}
		}

		protected void SelectText(TextBox txt, int start, int length)
		{
			if (txt.InvokeRequired)
			{
				this.Invoke(new SelectTextCallback(this.SelectText), txt, start, length);
			}
			else
			{
				txt.Select(start, length);
			}
		}

		protected void ScrollToCaret(TextBox txt)
		{
			if (txt.InvokeRequired)
			{
				this.Invoke(new ScrollToCaretCallback(this.ScrollToCaret), txt);
			}
			else
			{
				txt.ScrollToCaret();
			}
		}

		protected void AddItems(ListView lst, ListViewItem[] items)
		{
			if (lst.InvokeRequired)
			{
				this.Invoke(new AddItemsCallback(this.AddItems), lst, items);
			}
			else
			{
				lst.Items.AddRange(items);
			}
		}

		protected void EnsureVisible(ListView lst, ListViewItem item)
		{
			if (lst.InvokeRequired)
			{
				this.Invoke(new EnsureVisibleCallback(this.EnsureVisible), lst, item);
			}
			else
			{
				item.EnsureVisible();
			}
		}

		protected void ClearList(ListView lst)
		{
			if (lst.InvokeRequired)
			{
				this.Invoke(new ClearListCallback(this.ClearList), lst);
			}
			else
			{
				lst.Items.Clear();
			}
		}
	}
}
