/*
 * Lets the user pick a processing folder from a folder tree, checks whether its structure is
 * supported, and reports choices through the FolderSelected event. Selecting a tree node raises
 * FolderSelected with type Select. ValidateFolderStructure is called from outside: it builds a
 * DataManager for the path, validates it on a worker thread and shows the verdict and file list.
 * Only a passing validation enables the decide button, which raises Decided with the manager kept
 * from the last validation. SelectPath moves the selection without a Select notification.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ExtendTreeView.Folder;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Config;
using SinsuiCore.Event;
using SinsuiCore.Utility;
using System.Threading.Tasks;
using Progress;

namespace SinsuiCore.View.Control
{
    /// <summary>
    /// 処理対象フォルダを選択します。
    /// </summary>
    public partial class ucFolderSelect : ucMainPanelBase
    {
        #region メンバ変数

        /// <summary>ツリー</summary>
        private FolderTreeView tree;

        /// <summary>パス管理</summary>
        private DataManager manager;

        #endregion

        #region デリゲート

        /// <summary>フォルダ選択イベントハンドラ</summary>
        public delegate void FolderSelectedHandler(object sender, FolderSelectArgs e);

        /// <summary>フォルダ選択イベント通知</summary>
        public event FolderSelectedHandler FolderSelected;

        #endregion


        /// <summary>フォルダリスト通知有効フラグ</summary>
        private bool IsNotifyFolderSelect = true;

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ucFolderSelect()
        {
            InitializeComponent();
            this.Init();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Init()
        {
            // Errors while building the tree are logged and shown in a message, so they do not
            // escape the constructor.
            try
            {
                this.CreateFolderTree();
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, Util.GetCurrentMethodFullName(), ex);
                ShowErrorMessage("エラーが発生しました。", ex);
            }
        }

        /// <summary>
        /// フォルダ情報のツリーを作成します。
        /// </summary>
        private void CreateFolderTree()
        {
            this.tree = new FolderTreeView()
            {
                TabIndex = 0,
                TabStop = true,
                Dock = DockStyle.Fill
            };

            this.tree.NodeSelected +=
                new FolderTreeView.FolderTreeViewHandler(FolderTreeView_NodeSelected);

            this.pnlFolderTree.Controls.Add(this.tree);
            this.tree.Select();
        }

        /// <summary>
        /// 画面を再描画します。
        /// </summary>
        public void Redraw(string path)
        {
            // Reloads the tree and reselects the path; unlike SelectPath, notification stays on,
            // so any NodeSelected the tree raises is passed on as a Select event.
            this.tree.Init();
            this.tree.SelectNode(path);
        }

        /// <summary>
        /// ツリー選択を行います。
        /// </summary>
        public void SelectPath(string path)
        {
            // While false, FolderTreeView_NodeSelected returns early, so a NodeSelected raised
            // during this programmatic SelectNode is not reported to FolderSelected subscribers.
            this.IsNotifyFolderSelect = false;
            this.tree.SelectNode(path);
            this.IsNotifyFolderSelect = true;
        }

        /// <summary>
        /// 結果を出力します。
        /// </summary>
        /// <param name="msg">メッセージ</param>
        /// <param name="isOk">ステータス</param>
        /// <param name="fileList">ファイルリスト</param>
        private void ShowResult(string msg, bool isOk, List<string> fileList)
        {
            this.txtMessage.Text = msg;
            // Blue marks a supported structure and thistle an unsupported one.
            this.txtMessage.BackColor = isOk ? Color.LightBlue : Color.Thistle;
            this.txtFileList.Text = fileList == null ? string.Empty : string.Join("\r\n", fileList);
            // The decide button follows the verdict, so a folder can be decided only after a
            // validation that did not report Corrupt.
            this.btnDecideFolder.Enabled = isOk;
        }

        #endregion

        #region イベント

        /// <summary>
        /// フォルダ決定イベントを処理します。
        /// </summary>
        private void BtnDecideFolder_Click(object sender, EventArgs e)
        {
            try
            {
                // SelectedFolder falls back to an empty string when no node is selected; Manager
                // is whatever the last ValidateFolderStructure call stored.
                FolderSelectArgs args = new FolderSelectArgs()
                {
                    Manager = this.manager,
                    Type = FolderSelectType.Decided,
                    SelectedFolder = this.tree.SelectedNode == null ? string.Empty : this.tree.SelectedNode.FullFolderPath
                };

                // Expects a FolderSelected subscriber; with none, the invocation throws and is
                // reported through the catch below.
                this.FolderSelected(this, args); 
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, Util.GetCurrentMethodFullName(), ex);
                ShowErrorMessage("エラーが発生しました。", ex);
            }
        }

        /// <summary>
        /// フォルダノード選択イベントを処理します。
        /// </summary>
        private void FolderTreeView_NodeSelected(object sender, FolderTreeViewArgs e)
        {
            try
            {
                if (!this.IsNotifyFolderSelect)
                {
                    return;
                }

                // Select notifications carry only the path and leave Manager unset.
                FolderSelectArgs args = new FolderSelectArgs()
                {
                    Type = FolderSelectType.Select,
                    SelectedFolder = e.SelectedNode.FullFolderPath
                };

                this.FolderSelected(this, args);
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, Util.GetCurrentMethodFullName(), ex);
                ShowErrorMessage("エラーが発生しました。", ex);
            }
        }

        /// <summary>
        /// フォルダ構造を検証します。
        /// </summary>
        /// <param name="selectedPath">選択中パス</param>
        public async Task ValidateFolderStructure(string selectedPath)
        {
            // A null or empty path returns before the UI is locked or the manager is replaced.
            if (string.IsNullOrEmpty(selectedPath))
            {
                return;
            }

            WaitForm wait = new WaitForm();
            try
            {
                // 操作ロック
                this.Enabled = false;
                wait.StartPosition = FormStartPosition.Manual;
                // Places the wait form over the grandparent control, centred across and two fifths
                // down the free height. With a grandparent at Left 100, Top 50, sized 1000 by 800,
                // and a 300 by 200 form, Left = 100 + 350 = 450 and Top = 50 + 600 * 2 / 5 = 290.
                wait.Left = this.Parent.Parent.Left + (this.Parent.Parent.Width - wait.Width) / 2;
                wait.Top = this.Parent.Parent.Top + (this.Parent.Parent.Height - wait.Height) * 2 / 5;
                wait.Show(this.Parent.Parent);

                LogWriter.Log.Write(LoggerLib.LogLevel.Info, string.Format("{0} FolderSelect[{1}]", "START", selectedPath));

                this.txtFileList.Text = string.Empty;

                // 解析管理を生成
                this.manager = DataManagerFactory.Factory(selectedPath, SinsuiConfig.Instance.Options.Mode);
                // The factory result replaces the previous manager even when null; ShowResult then
                // disables the decide button.
                if (this.manager == null)
                {
                    this.ShowResult("対応していないファイル／フォルダ構成です。", false, null);
                }
                else
                {
                    // 構造チェックを行います。
                    FolderStructureResult result = await Task.Run(() => { return this.manager.ValidateFolderStructure(); });
                    // Validation runs on a worker thread through Task.Run; when called from the UI
                    // thread, execution resumes there after the await, so controls are updated
                    // directly. Any result code other than Corrupt counts as supported.
                    if (result.Result == FolderStructureResult.ResultCode.Corrupt)
                    {
                        this.ShowResult("対応していないファイル／フォルダ構成です。\r\n" + result.ErrorMessage, false, null);
                    }
                    else
                    {
                        LogWriter.Log.Write(LoggerLib.LogLevel.Info, string.Format("{0} FolderSelect [file={1}, manager={2}]", "SELECT", selectedPath, this.manager.ToString()));

                        this.ShowResult("対応しているファイル／フォルダ構成です。", true, result.Files);
                    }
                }

                LogWriter.Log.Write(LoggerLib.LogLevel.Info, string.Format("{0} FolderSelect[{1}]", "END", selectedPath));
            }
            finally
            {
                // Runs on success and on an exception; the exception is not caught here and
                // reaches the caller after the form closes and the control is re-enabled.
                wait.Close();
                this.Enabled = true;
                this.Focus();
            }
        }

        #endregion
    }
}
