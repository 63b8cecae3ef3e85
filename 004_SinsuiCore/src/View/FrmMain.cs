/*
 * Main window of the tool, which walks the user through choosing a folder, checking its format and
 * then running simple-tile, contour, GIS, tile or batch conversion. Five user-control panels share
 * pnlMain, and exactly one of them is visible for the current ViewMode; the left-hand buttons are
 * enabled from bool tables read in the same order as the buttons array. Each long operation
 * follows the same sequence: confirmation dialogs, SetProcessing(true), a new
 * CancellationTokenSource stored in a field and handed to the DataManager, a modeless progress
 * form, the panel's work run through Task.Factory.StartNew with the manager as state, then closing
 * the progress form and reporting cancellation. The DataManager arrives with the folder panel's
 * Decided event, and panels report progress back through the SetProg delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Progress;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.Common;
using SinsuiCore.Event;
using SinsuiCore.Properties;
using SinsuiCore.Utility;
using SinsuiCore.View.Control;

namespace SinsuiCore.View
{
    public partial class FrmMain : Form
    {
        /// <summary>
        /// MSG_ERROR is placed before the exception message in ShowErrorMessage. MSG_CANCEL is
        /// shown after any operation whose token was cancelled.
        /// </summary>
        private const string MSG_ERROR = "エラーが発生しました。";
        private const string MSG_CANCEL = "キャンセルしました。";

        /// <summary>
        /// The order must match the columns of the Map tables, because ChangeButton reads both with
        /// the same index.
        /// </summary>
        Button[] buttons;
        /// <summary>
        /// ViewMode.None has no entry, so ChangePanel(ViewMode.None) hides every panel.
        /// </summary>
        Dictionary<ViewMode, ucMainPanelBase> panels;

        /// <summary>
        /// Created by ShowProg and closed by CloseProg; SetProg does nothing while this is null.
        /// </summary>
        private ProgressForm prog = null;
        /// <summary>
        /// Holds the token source for the running operation only; each operation method sets it
        /// back to null once its using block has disposed it.
        /// </summary>
        private CancellationTokenSource cancelSource = null;
        /// <summary>
        /// Null until a folder is decided. ChangeButton reads it only after a successful check of a
        /// non-CSV data type.
        /// </summary>
        private DataManager manager = null;

        /// <summary>
        /// These panels are created in InitMainPanel rather than in the designer file.
        /// </summary>
        private ucFolderSelect ucFolderSelect1;
        private ucFormatCheck ucFormatCheck1;
        private ucMakeSimpleTile ucMakeSimpleTile1;
        private ucMakeContour ucMakeContour1;
        private ucConvertData ucConvertData1;

        /// <summary>
        /// A single permit, so only one folder validation runs at a time and later text changes
        /// wait their turn.
        /// </summary>
        private readonly SemaphoreSlim validateLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Short aliases so the tables below line up as a grid.
        /// </summary>
        private const bool On = true;
        private const bool No = false;
        /// <summary>
        /// One entry per button in buttons order: folder, format check, simple tile, contour, GIS,
        /// tile, batch. At start only folder selection is enabled.
        /// </summary>
        private static readonly bool[] MapInitialState = new bool[]
        {
           // フォルダ   フォーマット  簡易    コンター  データ変換
            On     , No    , No    , No    , No    , No    , No
        };
        /// <summary>
        /// Every button is off while the folder panel is shown; a decided folder leads to the
        /// format check, which sets them again.
        /// </summary>
        private static readonly bool[] MapFolderSelect = new bool[]
        {
           // フォルダ   フォーマット  簡易    コンター  データ変換
            No     , No    , No    , No    , No    , No    , No
        };
        /// <summary>
        /// After a failed check, or while a check is running, only folder selection and a new
        /// format check are allowed.
        /// </summary>
        private static readonly bool[] MapFormatCheckError = new bool[]
        {
           // フォルダ   フォーマット  簡易    コンター  データ変換
            On     , On    , No    , No    , No    , No    , No
        };
        /// <summary>
        /// After a check passes without a simple-tile target, only GIS conversion (index 4) is
        /// added to folder and format check.
        /// </summary>
        private static readonly bool[] MapFormatCheckOkDefault = new bool[]
        {
           // フォルダ   フォーマット  簡易    コンター  データ変換
            On     , On    , No    , No    , On    , No    , No
        };

        /// <summary>
        /// A passing check on a simple-tile target enables all seven buttons.
        /// </summary>
        private static readonly bool[] MapFormatCheckOkMaxAllOfficial = new bool[]
        {
           // フォルダ   フォーマット  簡易    コンター  データ変換
            On     , On    , On    , On    , On    , On    , On
        };

        protected delegate void ShowProgressCallback(IWin32Window owner, string message);
        protected delegate void SetProgressCallback(int value, string message);
        public FrmMain()
        {
            // The designer controls must exist before Init puts them into the buttons array.
            InitializeComponent();
            Init();
        }

        /// <summary>
        /// Overrides the designer's title and icon, builds the buttons array and sets the initial
        /// state. An exception is only logged, so the form still opens.
        /// </summary>
        private void Init()
        {
            try
            {
                TestLog.Debug("*** 起動 ***");
                this.Text = Constant.ApplicationName;
                this.Icon = Resources.sinsuitool16;
                buttons = new Button[]
                {
                    btnSelectFolder,
                    btnCheckFormat,
                    btnMakeSimpleTile,
                    btnMakeContour,
                    btnConvertGis,
                    btnConvertTile,
                    btnBatchConversion
                };

                // This must run before ChangeViewMode, because ChangePanel iterates the panels
                // dictionary.
                InitMainPanel();
                //初期は全面非活性化
                ChangeViewMode(ViewMode.None, DataType.None, false);
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, Util.GetCurrentMethodFullName(), ex);
            }
        }



        /// <summary>
        /// Builds the five panels, keys them by ViewMode, adds each to pnlMain and subscribes to
        /// folder-selection events.
        /// </summary>
        private void InitMainPanel()
        {
            //ここで初期化しないとコンストラクタで実体が無い扱いになってしまう。
            this.ucFolderSelect1 = new ucFolderSelect();
            // Each panel sets its own initial Visible value; ChangePanel is what changes it
            // afterwards.
            this.ucFormatCheck1 = new ucFormatCheck();
            this.ucMakeSimpleTile1 = new ucMakeSimpleTile();
            this.ucMakeContour1 = new ucMakeContour();
            this.ucConvertData1 = new ucConvertData();

            panels = new Dictionary<ViewMode, ucMainPanelBase>()
            {
                { ViewMode.FolderSelect, this.ucFolderSelect1 },
                { ViewMode.FormatCheck, this.ucFormatCheck1 },
                { ViewMode.MakeSimpleTile, this.ucMakeSimpleTile1 },
                { ViewMode.MakeContour, this.ucMakeContour1 },
                { ViewMode.DataConvert, this.ucConvertData1 },
            };
            // Every panel gets the same container, docking and progress callback.
            panels.Values.ToList().ForEach(
                p =>
                {
                    this.SetMainPanelCommonStyle(p);
                });
            //Visibleの初期化は自身が持っている。

            this.ucFolderSelect1.FolderSelected += this.UcFolderSelect1_FolderSelected;
        }

        /// <summary>
        /// All panels fill pnlMain on top of each other, so Visible alone decides which one is
        /// seen. SetProgress is pointed at SetProg so a panel can update the progress form.
        /// </summary>
        private void SetMainPanelCommonStyle(ucMainPanelBase panel)
        {
            this.pnlMain.Controls.Add(panel);
            panel.Dock = DockStyle.Fill;
            panel.SetProgress = this.SetProg;
        }

        /// <summary>
        /// The panel is switched before the buttons. The buttons depend on mode, data type and the
        /// check result, not on the panel.
        /// </summary>
        private void ChangeViewMode(ViewMode mode, DataType type, bool isFormatCheckSuccess)
        {
            ChangePanel(mode);
            ChangeButton(mode, type, isFormatCheckSuccess);
        }

        /// <summary>
        /// The target panel is shown and selected before the others are hidden. DoEvents pumps
        /// pending messages after each pass.
        /// </summary>
        private void ChangePanel(ViewMode mode)
        {
            // パネルを選択して表示
            foreach (var item in panels)
            {
                // Matching stops at the first key because dictionary keys are unique.
                if (item.Key == mode)
                {
                    item.Value.Visible = true;
                    item.Value.Select();
                    break;
                }
            }
            Application.DoEvents();

            // 他のパネル非表示
            foreach (var item in panels)
            {
                if (item.Key != mode)
                {
                    item.Value.Visible = false;
                }
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Picks one table and copies it onto the buttons. For example, a successful check of
        /// DataType.CsvKensaku picks MapFormatCheckOkDefault, so folder, format check and GIS are
        /// enabled. For a non-CSV type, manager.IsSimpleTileTarget chooses between the default
        /// table and the all-on table.
        /// </summary>
        private void ChangeButton(ViewMode mode, DataType type, bool isFormartCheckSuccess)
        {
            bool[] enables;
            if (mode == ViewMode.None)
            {
                enables = MapInitialState;
            }
            else if (mode == ViewMode.FolderSelect)
            {
                enables = MapFolderSelect;
            }
            else if (isFormartCheckSuccess)
            {
                // CSV break-point and search types always use the default table, and for them the
                // manager is not consulted.
                if (type == DataType.CsvBreakPoint || type == DataType.CsvKensaku)
                {
                    enables = MapFormatCheckOkDefault;
                }
                else if (this.manager.IsSimpleTileTarget())
                {
                    enables = MapFormatCheckOkMaxAllOfficial;
                }
                else
                {
                    enables = MapFormatCheckOkDefault;
                }
            }
            else
            {
                enables = MapFormatCheckError;
            }

            // Indexed by buttons.Length, so every table needs at least one entry per button.
            for (int i = 0; i < buttons.Length; i++)
            {
                buttons[i].Enabled = enables[i];
            }
        }

        /// <summary>
        /// Shows the wait cursor and disables the three layout panels while work runs. Leaving
        /// reverses this in the opposite order.
        /// </summary>
        private void SetProcessing(bool isProcessing)
        {
            if (isProcessing)
            {
                this.Cursor = Cursors.WaitCursor;
                SetActive(false);
            }
            else
            {
                SetActive(true);
                this.Cursor = Cursors.Default;
            }
        }

        private void SetActive(bool isActive)
        {
            pnlLeft.Enabled = isActive;
            pnlTop.Enabled = isActive;
            pnlMain.Enabled = isActive;
        }

        /// <summary>
        /// The caption is this.Name, which the designer sets to "frmMain". The console line gets
        /// the full exception text, including the stack trace.
        /// </summary>
        private void ShowErrorMessage(string msg, Exception ex)
        {
            MessageBox.Show(this, msg + "\r\n" + ex.Message, this.Name);
            Console.WriteLine(msg + " " + ex.ToString());
        }

        /// <summary>
        /// Callers continue only on DialogResult.Yes; No returns before any work starts.
        /// </summary>
        private DialogResult ConfirmOverwrite()
        {
            return MessageBox.Show(
                "ファイルが存在する場合は上書きされます。\n続行しますか？", Constant.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        /// <summary>
        /// ロード時の処理です。
        /// </summary>
        private void Form_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// 表示前の処理です。
        /// </summary>
        private void FrmMain_Shown(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// フォルダ選択ボタンクリック時の処理です。
        /// </summary>
        private void BtnSelectFolder_Click(object sender, EventArgs e)
        {
            // Makes the path box editable and switches to folder-selection mode, which disables
            // every button until a folder is decided.
            try
            {
                SetProcessing(true);

                // 自信で指定させる
                txtSelectedFolder.ReadOnly = false;

                // The folder panel is redrawn only when the box is empty; a path already typed or
                // chosen is kept.
                if (this.txtSelectedFolder.Text.Length == 0)
                {
                    ucFolderSelect1.Redraw(this.txtSelectedFolder.Text);
                }
                ChangeViewMode(ViewMode.FolderSelect, DataType.None, false);
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, Util.GetCurrentMethodFullName(), ex);
                ShowErrorMessage(MSG_ERROR, ex);
            }
            finally
            {
                SetProcessing(false);
                // Focus goes back to the form after the panels have been re-enabled.
                this.Focus();
            }
        }

        /// <summary>
        /// フォルダ選択時の処理です。
        /// </summary>
        private async void UcFolderSelect1_FolderSelected(object sender, FolderSelectArgs e)
        {
            // Decided stores the manager, locks the box and runs the format check. Any other event
            // type only copies the path into the box.
            try
            {
                SetProcessing(true);

                if (e.Type == FolderSelectType.Decided)
                {
                    TestLog.Debug($"フォルダ決定: {e.SelectedFolder}");
                    this.manager = e.Manager;
                    // テキストボックスには選択しない
                    txtSelectedFolder.ReadOnly = true;
                    // The return inside try still runs the finally block, so processing is cleared
                    // after the check as well.
                    await this.CheckFormatAsync();
                    return;
                }

                // Setting the text raises TextChanged, which validates the folder.
                this.SetFolder(e.SelectedFolder);
            }
            catch (Exception ex)
            {
                TestLog.Error("フォルダ決定", ex);
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, Util.GetCurrentMethodFullName(), ex);
                ShowErrorMessage(MSG_ERROR, ex);
            }
            finally
            {
                SetProcessing(false);
            }
        }

        private void SetFolder(string folder)
        {
            this.txtSelectedFolder.Text = folder;
        }

        /// <summary>
        /// 選択フォルダテキストボックス入力時の処理
        /// 選択フォルダ階層直下にあるフォルダを子ノードに追加する。
        /// </summary>
        private async void TxtSelectedFolder_TextChanged(object sender, EventArgs e)
        {
            // The check moves the focus to the folder panel, so a box being typed in gets it back.
            bool typing = txtSelectedFolder.Focused;
            // A handler for every change queues on the lock. Because the text is read only after
            // the lock is taken, a queued handler validates what the box holds then, not the edit
            // that raised it.
            try
            {
                // Validations run one at a time, so edits cannot start
                // overlapping validations of a different path.
                await validateLock.WaitAsync();
                var path = txtSelectedFolder.Text;
                // The path is selected in the folder panel before its structure is validated.
                this.ucFolderSelect1.SelectPath(path);
                await this.ucFolderSelect1.ValidateFolderStructure(txtSelectedFolder.Text);
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, Util.GetCurrentMethodFullName(), ex);
                ShowErrorMessage(MSG_ERROR, ex);
            }
            finally
            {
                // Released in finally, so an exception from validation does not block later edits.
                validateLock.Release();
                if (typing) txtSelectedFolder.Focus();
            }
        }

        /// <summary>
        /// フォーマットチェック時の処理です。
        /// </summary>
        private async void BtnCheckFormat_Click(object sender, EventArgs e)
        {
            try
            {
                SetProcessing(true);

                // The same check also runs automatically after a folder is decided.
                await CheckFormatAsync();
            }
            catch (Exception ex)
            {
                TestLog.Error("フォーマットチェック", ex);
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, Util.GetCurrentMethodFullName(), ex);
                ShowErrorMessage(MSG_ERROR, ex);
            }
            finally
            {
                SetProcessing(false);
            }
        }
        
        /// <summary>
        /// While the check runs, the view is switched with false, so the error table leaves only
        /// folder and format check enabled. Afterwards the task's bool result chooses the final
        /// table.
        /// </summary>
        private async Task CheckFormatAsync()
        {
            using (this.cancelSource = new CancellationTokenSource())
            {
                try
                {
                    TestLog.Debug("フォーマットチェック START");
                    ShowProg(string.Empty, btnCheckFormat.Text, cancelSource);
                    ChangeViewMode(ViewMode.FormatCheck, manager.SelectedDataType, false);

                    manager.CancelSource = cancelSource;
                    manager.InitProgInfo();
                    // CheckAsync runs with the manager as its state argument. The token only stops
                    // the task if it is cancelled before the task starts; cancellation during the
                    // run goes through manager.CancelSource.
                    var task = Task<bool>.Factory.StartNew(ucFormatCheck1.CheckAsync, manager, cancelSource.Token);
                    var result = await task;

                    ChangeViewMode(ViewMode.FormatCheck, manager.SelectedDataType, result);

                    TestLog.Debug("フォーマットチェック END");
                }
                finally
                {
                    CloseProg();

                    // The cancel message also appears if the work threw after cancellation; the
                    // exception then reaches the click handler, which shows the error as well.
                    if (cancelSource.IsCancellationRequested)
                    {
                        MessageBox.Show(MSG_CANCEL, Constant.ApplicationName);
                    }
                }
            }
            // The source was disposed at the end of using, so the field is cleared.
            cancelSource = null;
        }

        /// <summary>
        /// 簡易タイル作成時の処理です。
        /// </summary>
        private async void BtnMakeSimpleTile_Click(object sender, EventArgs e)
        {
            try
            {
                // The overwrite question comes first; the legend dialog's result is not checked.
                if (ConfirmOverwrite() != DialogResult.Yes) return;
                new SelectLegendDialog().ShowDialog();
                SetProcessing(true);

                await MakeSimpleTileAsync();
            }
            catch (Exception ex)
            {
                TestLog.Error("簡易タイル作成", ex);
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, Util.GetCurrentMethodFullName(), ex);
                ShowErrorMessage(MSG_ERROR, ex);
            }
            finally
            {
                SetProcessing(false);
            }
        }

        private async Task MakeSimpleTileAsync()
        {
            using (this.cancelSource = new CancellationTokenSource())
            {
                try
                {
                    TestLog.Debug("簡易タイル作成 START");

                    // 簡易タイル表示
                    ShowProg(string.Empty, btnMakeSimpleTile.Text, cancelSource);
                    // true is passed, so the button table is chosen as after a successful check.
                    ChangeViewMode(ViewMode.MakeSimpleTile, manager.SelectedDataType, true);

                    // キャンセル制御、進捗初期化
                    this.manager.CancelSource = this.cancelSource;
                    this.manager.InitProgInfo();

                    // 簡易タイル作成
                    var task = Task.Factory.StartNew(this.ucMakeSimpleTile1.MakeSimpleTileAsync, this.manager, this.cancelSource.Token);
                    await task;

                    TestLog.Debug("簡易タイル作成 END");
                }
                finally
                {
                    CloseProg();

                    if (cancelSource.IsCancellationRequested)
                    {
                        MessageBox.Show(MSG_CANCEL, Constant.ApplicationName);
                    }
                }
            }
            cancelSource = null;
        }

        /// <summary>
        /// コンター作成時の処理です。
        /// </summary>
        private async void BtnMakeContour_Click(object sender, EventArgs e)
        {
            try
            {
                // The legend and output-mode dialogs open before SetProcessing, so the form is
                // still enabled while they are shown.
                if (ConfirmOverwrite() != DialogResult.Yes) return;
                new SelectLegendDialog().ShowDialog();

                // 出力形式を問う（種別3専用）
                manager.OutputMode = this.GetOutputMode(this.manager.GetContourCsvTypes());
                SetProcessing(true);

                await MakeContourAsync();
            }
            catch (Exception ex)
            {
                TestLog.Error("コンター作成", ex);
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, Util.GetCurrentMethodFullName(), ex);
                ShowErrorMessage(MSG_ERROR, ex);
            }
            finally
            {
                SetProcessing(false);
            }
        }

        private async Task MakeContourAsync()
        {
            using (this.cancelSource = new CancellationTokenSource())
            {
                try
                {
                    TestLog.Debug("コンター作成 START");
                    ShowProg(string.Empty, btnMakeContour.Text, cancelSource);
                    ChangeViewMode(ViewMode.MakeContour, manager.SelectedDataType, true);

                    manager.CancelSource = cancelSource;
                    manager.InitProgInfo();
                    // Contour creation runs on a task just like the other operations.
                    var task = Task.Factory.StartNew(ucMakeContour1.MakeContourAsync, manager, cancelSource.Token);
                    await task;

                    TestLog.Debug("コンター作成 END");
                }
                finally
                {
                    CloseProg();

                    if (cancelSource.IsCancellationRequested)
                    {
                        MessageBox.Show(MSG_CANCEL, Constant.ApplicationName);
                    }
                }
            }
            cancelSource = null;
        }


        /// <summary>
        /// GISデータ変換時の処理です。
        /// </summary>
        private async void BtnConvertGis_Click(object sender, EventArgs e)
        {
            try
            {
                if (ConfirmOverwrite() != DialogResult.Yes) return;
                // The legend dialog is shown only when the manager reports that shapes use the
                // depth legend.
                if (this.manager.IsShapeUseDepthLegend())
                {
                    new SelectLegendDialog().ShowDialog();
                }

                // 出力形式を問う（種別3専用）
                manager.OutputMode = this.GetOutputMode(this.manager.GetShapeCsvTypes());
                SetProcessing(true);

                await ConvertGisAsync();
            }
            catch (Exception ex)
            {
                TestLog.Error("GISデータ変換", ex);
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, Util.GetCurrentMethodFullName(), ex);
                ShowErrorMessage(MSG_ERROR, ex);
            }
            finally
            {
                SetProcessing(false);
            }
        }

        private async Task ConvertGisAsync()
        {
            using (this.cancelSource = new CancellationTokenSource())
            {
                try
                {
                    TestLog.Debug("GISデータ変換 START");
                    // The progress title is the button text followed by "変換".
                    ShowProg(string.Empty, btnConvertGis.Text + "変換", cancelSource);
                    ChangeViewMode(ViewMode.DataConvert, manager.SelectedDataType, true);

                    manager.CancelSource = cancelSource;
                    manager.InitProgInfo();
                    var task = Task.Factory.StartNew(ucConvertData1.ConvertGisAsync, manager, cancelSource.Token);
                    await task;

                    TestLog.Debug("GISデータ変換 END");
                }
                finally
                {
                    CloseProg();

                    if (cancelSource.IsCancellationRequested)
                    {
                        MessageBox.Show(MSG_CANCEL, Constant.ApplicationName);
                    }
                }
            }
            cancelSource = null;
        }

        /// <summary>
        /// タイルデータ変換時の処理です。
        /// </summary>
        private async void BtnConvertTile_Click(object sender, EventArgs e)
        {
            try
            {
                if (ConfirmOverwrite() != DialogResult.Yes) return;
                // Tile conversion asks for a legend but sets no output mode.
                new SelectLegendDialog().ShowDialog();
                SetProcessing(true);

                await ConvertTileAsync();
            }
            catch (Exception ex)
            {
                TestLog.Error("タイルデータ変換", ex);
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, Util.GetCurrentMethodFullName(), ex);
                ShowErrorMessage(MSG_ERROR, ex);
            }
            finally
            {
                SetProcessing(false);
            }
        }

        private async Task ConvertTileAsync()
        {
            using (this.cancelSource = new CancellationTokenSource())
            {
                try
                {
                    TestLog.Debug("タイルデータ変換 START");
                    ShowProg(string.Empty, btnConvertTile.Text + "変換", cancelSource);
                    ChangeViewMode(ViewMode.DataConvert, manager.SelectedDataType, true);

                    manager.CancelSource = cancelSource;
                    manager.InitProgInfo();
                    var task = Task.Factory.StartNew(ucConvertData1.ConvertTileAsync, manager, cancelSource.Token);
                    await task;

                    TestLog.Debug("タイルデータ変換 END");
                }
                finally
                {
                    CloseProg();

                    if (cancelSource.IsCancellationRequested)
                    {
                        MessageBox.Show(MSG_CANCEL, Constant.ApplicationName);
                    }
                }
            }
            cancelSource = null;
        }

        /// <summary>
        /// 一括変換時の処理です。
        /// </summary>
        private async void BtnBatchConversion_Click(object sender, EventArgs e)
        {
            try
            {
                if (ConfirmOverwrite() != DialogResult.Yes) return;
                new SelectLegendDialog().ShowDialog();

                // 出力形式を問う（種別3専用）
                manager.OutputMode = this.GetOutputMode(this.manager.GetContourCsvTypes());
                SetProcessing(true);

                await ConvertBatchAsync();
            }
            catch (Exception ex)
            {
                TestLog.Error("一括変換", ex);
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, Util.GetCurrentMethodFullName(), ex);
                ShowErrorMessage(MSG_ERROR, ex);
            }
            finally
            {
                SetProcessing(false);
            }
        }

        private async Task ConvertBatchAsync()
        {
            using (this.cancelSource = new CancellationTokenSource())
            {
                try
                {
                    TestLog.Debug("一括変換 START");
                    ShowProg(string.Empty, btnBatchConversion.Text, cancelSource);
                    ChangeViewMode(ViewMode.DataConvert, manager.SelectedDataType, true);

                    manager.CancelSource = cancelSource;
                    manager.InitProgInfo();
                    // All three conversions share the DataConvert panel and differ only in the
                    // method started.
                    var task = Task.Factory.StartNew(ucConvertData1.ConvertBatchAsync, manager, cancelSource.Token);
                    await task;

                    TestLog.Debug("一括変換 END");
                }
                finally
                {
                    CloseProg();

                    if (cancelSource.IsCancellationRequested)
                    {
                        MessageBox.Show(MSG_CANCEL, Constant.ApplicationName);
                    }
                }
            }
            cancelSource = null;
        }

        /// <summary>
        /// 種別3および6のファイル形式について取得する。
        /// </summary>
        protected FileSplitInfo.FileSplit GetOutputMode(GlobalValue.CsvTypes[] types)
        {
            // The dialog is shown only when GlobalValue.HasMesh2 reports a mesh-2 type; otherwise
            // Mesh3 is returned without asking. The dialog's result is not checked, and whatever
            // OutputMode it holds is used.
            if (GlobalValue.HasMesh2(types))
            {
                var dlg = new SelectSplitDialog();
                dlg.ShowDialog();
                return dlg.OutputMode;
            }
            else
            {
                return FileSplitInfo.FileSplit.Mesh3;
            }
        }

        private void ShowProg(string message, string title, CancellationTokenSource cancel)
        {
            // Disables the whole main window until CloseProg.
            this.Enabled = false;
            // 進捗ダイアログを開く
            prog = new ProgressForm(title + "...", cancel)
            {
                // サイズ、位置
                Width = this.MinimumSize.Width - 100,
                StartPosition = FormStartPosition.Manual
            };
            // Centres the progress form over the main window. For example, with MinimumSize.Width
            // 800 the width is 700; at Left 100 and Width 973, Left becomes 100 + (973 - 700) / 2
            // = 236.
            prog.Left = this.Left + (this.Width - prog.Width) / 2;
            prog.Top = this.Top + (this.Height - prog.Height) / 2;

            // 初期化
            prog.Init();
            // Starts at 0 with an empty message.
            prog.SetProgress(message, 0);

            // Shown modeless and owned by this window, so the caller goes on to start and await
            // the task.
            prog.Show(this);
        }

        /// <summary>
        /// 進捗表示バーを更新します。
        /// </summary>
        /// <param name="val">100段階</param>
        private void SetProg(string msg, int val)
        {
            // Panels call this through their SetProgress delegate; while no progress form has been
            // shown, the call does nothing.
            if (prog == null) return;
            prog.SetProgress(msg, val);
        }

        private void CloseProg()
        {
            if (prog != null) prog.Close();
            // Enables the form again and activates it, bringing it forward once the progress form
            // is closed.
            this.Enabled = true;
            this.Activate();
        }

    }
}
