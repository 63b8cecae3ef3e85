/*
 * Shows per-folder check results in one shared, non-modal list window, plus an optional message
 * box. SetFolderResults must be called first. It rewrites each result's path relative to the
 * selected folder and stores the results and message in static fields. ShowFolderResults then
 * reads those fields and builds the window. It splits each path into one column per segment and
 * blanks segments repeated from the row above, so the list reads like a tree. The static Instance
 * field holds the current window, and CloseFolderResults closes it before a new one is shown and
 * when the close button is clicked.
 */
using SinsuiCore.BuisinessLogic.Result;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SinsuiCore.View
{
    /// <summary>
    /// 
    /// <para>[解  説] フォルダ結果表示ダイアログクラスを定義します。</para>
    /// 
    /// </summary>
    public class FolderResultDialog : Form
    {
        /// <summary>
        /// インスタンス
        /// </summary>
        private static FolderResultDialog Instance = null;

        /// <summary>
        /// 結果リスト
        /// </summary>
        private static List<FolderResultInfo> Results = new List<FolderResultInfo>();

        /// <summary>
        /// 表示メッセージ
        /// </summary>
        private static string Msg = null;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private FolderResultDialog()
        {
            // The constructor is private, so windows are created only inside ShowFolderResults.
            InitializeComponent();
            Icon = Properties.Resources.sinsuitool16;
        }

        /// <summary>
        /// 結果を設定します。
        /// </summary>
        /// <param name="selectFolderPath">選択フォルダパス</param>
        /// <param name="results">結果</param>
        public static void SetFolderResults(string selectFolderPath, List<FolderResultInfo> results)
        {
            // The null message means ShowFolderResults shows only the list and no message box.
            SetFolderResults(selectFolderPath, results, (string)null);
        }

        /// <summary>
        /// 結果を設定します。
        /// </summary>
        /// <param name="selectFolderPath">選択フォルダパス</param>
        /// <param name="results">結果</param>
        /// <param name="msg">メッセージ</param>
        public static void SetFolderResults(string selectFolderPath, List<FolderResultInfo> results, string msg)
        {
            // The static list is emptied on each call, so only the latest batch is shown.
            Results.Clear();
            // Trailing separators are trimmed so that the length plus one skips exactly the
            // separator after the selected folder. For example, "C:\work\data\" trims to
            // "C:\work\data" (length 12). A result "C:\work\data\A\B" then becomes Substring(13) =
            // "A\B", shown as "data\A\B". Every other result path is expected to lie under the
            // selected folder; a shorter path would make Substring throw.
            string trimmedFolderPath = selectFolderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            int selectFolderPathLength = trimmedFolderPath.Length + 1;
            string selectFolderName = Path.GetFileName(trimmedFolderPath);
            // For a drive root such as "C:\", the trimmed "C:" has no file name, so the untrimmed
            // path is used as the display name.
            if (string.IsNullOrEmpty(selectFolderName))
            {
                selectFolderName = selectFolderPath;
            }
            foreach (FolderResultInfo result in results)
            {
                // The selected folder itself is compared both with and without the trailing
                // separator, and it is shown as just its own name.
                if (result.FolderPath.Equals(selectFolderPath) || result.FolderPath.Equals(trimmedFolderPath))
                {
                    Results.Add(new FolderResultInfo(selectFolderName, result.Result, result.HasNG, result.HasInfo));
                }
                else
                {
                    Results.Add(new FolderResultInfo(Path.Combine(selectFolderName, result.FolderPath.Substring(selectFolderPathLength)), result.Result, result.HasNG, result.HasInfo));
                }
            }
            Msg = msg;
        }

        /// <summary>
        /// フォルダ結果ダイアログを閉じます。
        /// </summary>
        public static void CloseFolderResults()
        {
            if (Instance != null && !Instance.IsDisposed)
            {
                Instance.Close();
            }
        }

        /// <summary>
        /// フォルダ結果ダイアログを表示します。
        /// </summary>
        /// <param name="parent">親フォーム</param>
        public static void ShowFolderResults(Form parent)
        {
            CloseFolderResults();
            // With one result or none, no list is built and only the message, if any, is shown.
            if (Results.Count <= 1)
            {
                if (!string.IsNullOrEmpty(Msg))
                {
                    MessageBox.Show(Msg);
                }
                return;
            }
            Instance = new FolderResultDialog();
            Instance.SuspendLayout();
            int rowCount = Results.Count;
            int colCount = 0;
            string[][] folderPaths = new string[rowCount][];
            bool isInfo = false;
            // The first pass finds the deepest path, which sets the number of path columns, and
            // notes whether any row needs the extra note column.
            for (int r = 0; r < rowCount; r++)
            {
                FolderResultInfo r1 = Results[r];
                folderPaths[r] = r1.FolderPath.Split(Path.DirectorySeparatorChar);
                int colLength = folderPaths[r].Length;
                if (colCount < colLength)
                {
                    colCount = colLength;
                }
                if (r1.HasNG || r1.HasInfo)
                {
                    isInfo = true;
                }
            }
            // The extra column lies past the deepest segment, so the NG or info note at
            // item[colCount] never overwrites a path segment.
            if (isInfo)
            {
                colCount++;
            }
            Instance.listView.Columns.Add(new ColumnHeader() { Text = "結果", Width = 40 });
            for (int c = 0; c < colCount; c++)
            {
                Instance.listView.Columns.Add(new ColumnHeader() { Text = (c == 0 ? "パス" : string.Empty), Width = -1 });
            }
            // Holds the segment last shown in each column; it is used to blank repeats.
            string[] prevFolderPaths = new string[colCount];
            for (int c = 0; c < colCount; c++)
            {
                prevFolderPaths[c] = string.Empty;
            }
            int okCount = 0;
            int ngCount = 0;
            int infoCount = 0;
            for (int r = 0; r < rowCount; r++)
            {
                FolderResultInfo r1 = Results[r];
                string[] item = new string[colCount + 1];
                item[0] = (r1.Result == ResultCode.OK ? "OK" : "NG");
                for (int c = 1; c <= colCount; c++)
                {
                    item[c] = string.Empty;
                }
                int colLength = folderPaths[r].Length;
                // A segment is shown only when it differs from the row above. Showing it resets
                // that column and every deeper one, so deeper names reappear under a new branch.
                // For example, rows data, data\A, data\A\B, data\C show "data", then "A", then
                // "B", then "C" each alone on its row.
                for (int c = 0; c < colLength; c++)
                {
                    if (!prevFolderPaths[c].Equals(folderPaths[r][c]))
                    {
                        for (int i = c; i < colCount; i++)
                        {
                            prevFolderPaths[i] = string.Empty;
                        }
                        prevFolderPaths[c] = folderPaths[r][c];
                        item[c + 1] = folderPaths[r][c];
                    }
                }
                // The note is written to the last column and records the NG and info flags
                // independently of the OK or NG result.
                if (r1.HasNG && r1.HasInfo)
                {
                    item[colCount] = "NG、情報 があります。";
                }
                else if (r1.HasNG)
                {
                    item[colCount] = "NG があります。";
                }
                else if (r1.HasInfo)
                {
                    item[colCount] = "情報 があります。";
                }
                ListViewItem listViewItem = new ListViewItem(item);
                // NG rows are red and counted as NG. Other rows count as OK and turn blue only if
                // they carry info, so infoCount counts OK rows only.
                if (r1.Result == ResultCode.NG)
                {
                    listViewItem.ForeColor = Color.Red;
                    ngCount++;
                }
                else
                {
                    okCount++;
                    if (r1.HasInfo)
                    {
                        listViewItem.ForeColor = Color.Blue;
                        infoCount++;
                    }
                }
                Instance.listView.Items.Add(listViewItem);
            }
            // The summary line is red when any row is NG. Otherwise it keeps its default color, or
            // turns blue when info rows exist.
            if (ngCount > 0)
            {
                Instance.label.Text = string.Format("========== エラー (OK: {0} 件、NG: {1} 件){2} ==========", okCount, ngCount, (infoCount > 0 ? string.Format(" ※ 情報: {0} 件", infoCount) : string.Empty));
                Instance.label.ForeColor = Color.Red;
            }
            else
            {
                Instance.label.Text = string.Format("========== 正常 (OK: {0} 件、NG: {1} 件){2} ==========", okCount, ngCount, (infoCount > 0 ? string.Format(" ※ 情報: {0} 件", infoCount) : string.Empty));
                if (infoCount > 0)
                {
                    Instance.label.ForeColor = Color.Blue;
                }
            }
            Instance.ResumeLayout(false);
            // Manual placement centres the window on the parent's bounds; for example, a parent at
            // X 100 and width 800 with a window 600 wide gives X = 100 + 100 = 200.
            Instance.StartPosition = FormStartPosition.Manual;
            Instance.Location = new Point()
            {
                X = parent.Location.X + (parent.Width - Instance.Width) / 2,
                Y = parent.Location.Y + (parent.Height - Instance.Height) / 2
            };
            Instance.Show();
            // The message box opens after Show, so it appears over the already visible list.
            if (!string.IsNullOrEmpty(Msg))
            {
                MessageBox.Show(Msg);
            }
        }

        /// <summary>
        /// 閉じるボタンのイベントハンドメソッドです。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Closes whichever window Instance currently refers to; this is the same static path
            // that ShowFolderResults uses.
            CloseFolderResults();
        }

        #region フォーム設計変数
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer disposal: only the components container, when created, is disposed before
            // the base Form cleanup.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.listView = new System.Windows.Forms.ListView();
            this.btnClose = new System.Windows.Forms.Button();
            this.label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // listView
            // 
            this.listView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listView.FullRowSelect = true;
            this.listView.GridLines = true;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView.HideSelection = false;
            this.listView.Location = new System.Drawing.Point(12, 12);
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(560, 350);
            this.listView.TabIndex = 0;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(486, 368);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(86, 31);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "閉じる";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // label
            // 
            this.label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label.AutoSize = true;
            this.label.Location = new System.Drawing.Point(12, 377);
            this.label.Name = "label";
            this.label.Size = new System.Drawing.Size(35, 12);
            this.label.TabIndex = 2;
            this.label.Text = "label1";
            // 
            // FolderResultDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 411);
            this.Controls.Add(this.label);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.listView);
            this.MinimumSize = new System.Drawing.Size(600, 450);
            this.Name = "FolderResultDialog";
            this.Text = "結果一覧";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        private ListView listView;
        private Button btnClose;
        private Label label;
        #endregion
    }
}
