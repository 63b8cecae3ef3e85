/*
 * Main window that walks the user through one workflow: pick a folder, check its data format, then
 * run CSV/NetCDF conversion, the viewer, contour creation, or GIS, CAD, KML or batch conversion.
 * Each step has its own panel, and ChangeViewMode shows that panel and sets which left-side
 * buttons are enabled from a fixed table of flags. The folder panel's Decided event supplies the
 * DataManager that later steps share, and it starts the format check at once. Long-running steps
 * follow one pattern: a click handler confirms overwriting and blocks the UI, and an async helper
 * then runs a panel method on the thread pool behind a progress window with a cancellation source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.Utility;
using SinsuiCore.Common;
using System.Threading.Tasks;
using System.Threading;
using System.ComponentModel;
using SinsuiCore.Utility.FileSplitInfo;

namespace SinsuiCore.View
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// On and No only make the flag tables below readable; each table is laid out in a 9-column
        /// grid.
        /// </summary>
        const bool On = true;
        const bool No = false;
        /// <summary>
        /// Each table holds one Enabled flag per button, in the order of the buttons array built in
        /// Init: folder select, format check, CSV/NetCDF, viewer, contour, GIS, CAD, KML, batch.
        /// Every table has exactly 9 entries, and the loop in ChangeButton indexes them by that
        /// position. Adding a button means adding a column to every table. Initial state: only
        /// folder select is enabled.
        /// </summary>
        static readonly bool[] MapInitialState = { On, No, No, No, No, No, No, No, No };
        /// <summary>
        /// All buttons are disabled while the folder panel is open, so the user must finish or type
        /// a folder first.
        /// </summary>
        static readonly bool[] MapFolderSelect = { No, No, No, No, No, No, No, No, No };
        /// <summary>
        /// After a folder is chosen but the check has not passed, only re-selecting the folder and
        /// re-running the check are allowed.
        /// </summary>
        static readonly bool[] MapFormatUnchecked = { On, On, No, No, No, No, No, No, No };
        /// <summary>
        /// For NetCDF input that has passed the check, only the CSV/NetCDF conversion is added to
        /// the unchecked state.
        /// </summary>
        static readonly bool[] MapFormatCheckNc = { On, On, On, No, No, No, No, No, No };
        static readonly bool[] MapFormatCheckedKasen = { On, On, On, No, No, On, On, On, On };
        /// <summary>
        /// Example: breakpoint CSV after a passed check reads On,On,No,On,No,On,On,No,On. That
        /// enables the viewer (index 3), GIS, CAD and batch, but leaves CSV/NetCDF (2), contour (4)
        /// and KML (7) disabled.
        /// </summary>
        static readonly bool[] MapFormatCheckedBreakpoint = { On, On, No, On, No, On, On, No, On };
        static readonly bool[] MapFormatCheckedMaxAll = { On, On, No, On, On, On, On, On, On };
        static readonly bool[] MapFormatCheckedKensaku = { On, On, No, No, No, On, On, No, On };
        static readonly bool[] MapFormatCheckedDzone = { On, On, No, No, On, On, On, On, On };
        static readonly bool[] MapFormatCheckedHighestWl = { On, On, No, No, On, On, On, On, On };
        /// <summary>
        /// The timeline and wave-max tables match the unchecked table, so a passed check on these
        /// types adds no further steps.
        /// </summary>
        static readonly bool[] MapFormatCheckedTimeline = { On, On, No, No, No, No, No, No, No };
        static readonly bool[] MapFormatCheckedWavemax = { On, On, No, No, No, No, No, No, No };
        /// <summary>
        /// Used while the viewer is shown; compared with the post-check table, this one also turns
        /// off the viewer button itself (index 3).
        /// </summary>
        static readonly bool[] MapViewerBreakpoint = { On, On, No, No, No, On, On, No, On };
        static readonly bool[] MapViewerMaxAll = { On, On, No, No, On, On, On, On, On };
        /// <summary>
        /// In this table the viewer stays enabled after contour creation but KML does not. The
        /// NoView variant below is the reverse.
        /// </summary>
        static readonly bool[] MapMakeContour = { On, On, No, On, On, On, On, No, On };
        static readonly bool[] MapMakeContourNoView = { On, On, No, No, On, On, On, On, On };

        /// <summary>
        /// The buttons are kept in the same order as the columns of the flag tables.
        /// </summary>
        Button[] buttons;
        /// <summary>
        /// Maps each view mode to its panel. ViewMode.Initial has no entry, so switching to it
        /// hides every panel.
        /// </summary>
        Dictionary<ViewMode, Control.ucMainPanelBase> panels;
        /// <summary>
        /// Holds the selected folder and current view mode. It is handed to the DataManager before
        /// the check, CSV/NetCDF and contour workers.
        /// </summary>
        SelectedInfo info;
        /// <summary>
        /// Null until the folder panel raises a Decided event. Handlers that use it are reached
        /// only through buttons that the flag tables disable until then.
        /// </summary>
        DataManager manager;
        /// <summary>
        /// The progress window currently shown. It is not cleared on close, so SetProg can still
        /// reach a closed window.
        /// </summary>
        Progress.ProgressForm prog;
        /// <summary>
        /// Created anew for each long-running step and reset to null after its using block. It is
        /// also handed to the progress window so its cancel action can signal the worker.
        /// </summary>
        CancellationTokenSource cancelSource;
        Control.ucFolderSelect ucFolderSelect1;
        Control.ucFormatCheck ucFormatCheck1;
        Control.ucCsvNetCdfConvert ucCsvNetCdfConvert1;
        Control.ucViewer ucViewer1;
        Control.ucMakeContour ucMakeContour1;
        Control.ucConvertData ucConvertData1;

        public frmMain()
        {
            InitializeComponent();
            Init();
        }

        void Init()
        {
            try
            {
                this.Text = Constant.ApplicationName;
                this.Icon = Properties.Resources.sinsuitool16;

                // The array order must match the columns of the Map tables, because ChangeButton
                // copies map[i] onto buttons[i].
                this.buttons = new[] {
                    this.btnSelectFolder, this.btnCheckFormat, this.btnCsvNetCDF, this.btnView,
                    this.btnMakeContour, this.btnConvertGis, this.btnConvertCad, this.btnConvertKml,
                    this.btnBatchConversion
                };
                // With a null manager the caption shows both directions, because the input type is
                // not known yet.
                this.btnCsvNetCDF.Text = this.GetButtonCaptionCsvNetCDF(null);
                this.info = new SelectedInfo();
                this.InitMainPanel();
                // The mode is passed back from info so the first screen follows whatever
                // SelectedInfo starts with. DataType.None makes every non-initial branch fall back
                // to its default table.
                ChangeViewMode(this.info.TargetMode, DataType.None);        // 表示モードの設定
            }
            catch (Exception ex)
            {
                // The failure is logged at Fatal level and construction continues, so the form can
                // open with panels or buttons not set up.
                LogWriter.Log.Write(LoggerLib.LogLevel.Fatal, Util.GetCurrentMethodFullName(), ex);
            }
        }

        /// <summary>
        /// Creates one instance of each step panel, registers each by mode, and stacks them all
        /// inside pnlMain. ChangePanel then toggles their visibility instead of creating new ones.
        /// </summary>
        void InitMainPanel()
        {
            this.ucFolderSelect1 = new Control.ucFolderSelect();
            this.ucFormatCheck1 = new Control.ucFormatCheck();
            this.ucCsvNetCdfConvert1 = new Control.ucCsvNetCdfConvert();
            this.ucViewer1 = new Control.ucViewer();
            this.ucMakeContour1 = new Control.ucMakeContour();
            this.ucConvertData1 = new Control.ucConvertData();
            this.panels = new Dictionary<ViewMode, Control.ucMainPanelBase>()
            {
                { ViewMode.FolderSelect,      this.ucFolderSelect1 },
                { ViewMode.FormatCheck,       this.ucFormatCheck1 },
                { ViewMode.CsvNetCdfConvert,  this.ucCsvNetCdfConvert1 },
                { ViewMode.Viewer,            this.ucViewer1 },
                { ViewMode.MakeContour,       this.ucMakeContour1 },
                { ViewMode.DataConvert,       this.ucConvertData1 }
            };
            // Every panel is added to pnlMain and given the shared progress callback.
            this.panels.Values.ToList().ForEach(p => this.SetMainPanelCommonStyle(p));
            // Only the folder panel raises an event back to the form; the other panels are driven
            // by direct calls from the click helpers.
            this.ucFolderSelect1.FolderSelected += new Control.ucFolderSelect.FolderSelectedHandler(this.ucFolderSelect1_FolderSelected);
        }

        void SetMainPanelCommonStyle(Control.ucMainPanelBase panel)
        {
            this.pnlMain.Controls.Add(panel);
            panel.Dock = DockStyle.Fill;
            // Panels report progress through this delegate, which forwards to the progress window
            // and does nothing when no progress window exists.
            panel.SetProgress = new Action<string, int>(this.SetProg);
        }

        /// <summary>
        /// The panel is switched first and the buttons second, and the mode is recorded in info
        /// last. isChecked matters only to the format-check family of modes in ChangeButton.
        /// </summary>
        void ChangeViewMode(ViewMode mode, DataType type, bool isChecked = false)
        {
            this.ChangePanel(mode);
            this.ChangeButton(mode, type, isChecked);
            this.info.TargetMode = mode;
        }

        void ChangePanel(ViewMode mode)
        {
            foreach (var keyValue in this.panels)
            {
                if (keyValue.Key == mode)
                {
                    keyValue.Value.Visible = true;
                    // Select gives focus to the newly shown panel so keyboard input goes to it.
                    keyValue.Value.Select();
                }
                else
                {
                    keyValue.Value.Visible = false;
                }
            }
        }

        /// <summary>
        /// Chooses one flag table from the mode, data type and check result, then copies it onto
        /// the buttons. It starts from the initial table, so a mode or type that matches no case
        /// leaves only folder select enabled. For example, Viewer with a KasenCode type, or a
        /// passed check with DataType.None, both end up with the initial table.
        /// </summary>
        void ChangeButton(ViewMode mode, DataType type, bool isFormartCheckSuccess)
        {
            var map = frmMain.MapInitialState;
            if (mode == ViewMode.Initial)
            {
                map = frmMain.MapInitialState;
            }
            else if (mode == ViewMode.FolderSelect)
            {
                map = frmMain.MapFolderSelect;
            }
            else if (mode == ViewMode.FormatCheck || mode == ViewMode.CsvNetCdfConvert || mode == ViewMode.MakeContour || mode == ViewMode.DataConvert)
            {
                if (isFormartCheckSuccess)
                {
                    // フォーマットチェックをしている場合は、次の操作が可能な状態になっている
                    switch (type)
                    {
                        case DataType.CsvKasenCode: map = frmMain.MapFormatCheckedKasen; break;
                        case DataType.CsvBreakPoint: map = frmMain.MapFormatCheckedBreakpoint; break;
                        case DataType.CsvMaxAll: map = frmMain.MapFormatCheckedMaxAll; break;
                        case DataType.CsvKensaku: map = frmMain.MapFormatCheckedKensaku; break;
                        case DataType.CsvDzone: map = frmMain.MapFormatCheckedDzone; break;
                        case DataType.CsvHighestWl: map = frmMain.MapFormatCheckedHighestWl; break;
                        case DataType.CsvTimeline: map = frmMain.MapFormatCheckedTimeline; break;
                        case DataType.CsvWavemax: map = frmMain.MapFormatCheckedWavemax; break;

                        case DataType.NcKasenCode:
                        case DataType.NcBreakPoint:
                        // All three NetCDF types share one table, which only allows switching back
                        // to CSV.
                        case DataType.NcMaxAll: map = frmMain.MapFormatCheckNc; break;

                        default:
                            break;
                    }
                }
                else
                {
                    // A failed or not-yet-finished check allows only re-selecting the folder or
                    // re-running the check, whatever the data type.
                    map = frmMain.MapFormatUnchecked;
                }
            }
            else if (mode == ViewMode.Viewer)
            {
                // The viewer has tables only for breakpoint and max-all data. Any other type falls
                // back to the initial table.
                switch (type)
                {
                    case DataType.CsvBreakPoint: map = frmMain.MapViewerBreakpoint; break;
                    case DataType.CsvMaxAll: map = frmMain.MapViewerMaxAll; break;

                    default:
                        break;
                }
            }

            for (int i = 0; i < this.buttons.Length; i++)
            {
                this.buttons[i].Enabled = map[i];
            }
        }

        /// <summary>
        /// Blocks the left, top and main panels and shows the wait cursor during work. The status
        /// strip is not part of this. The cursor is set before disabling and restored after
        /// re-enabling.
        /// </summary>
        void SetProcessing(bool isProcessing)
        {
            if (isProcessing)
            {
                this.Cursor = Cursors.WaitCursor;
                this.SetActive(false);
            }
            else
            {
                this.SetActive(true);
                this.Cursor = Cursors.Default;
            }
        }

        void SetActive(bool isActive)
        {
            this.pnlLeft.Enabled = isActive;
            this.pnlTop.Enabled = isActive;
            this.pnlMain.Enabled = isActive;
        }

        /// <summary>
        /// Writes the message and exception text to standard output only. No dialog is shown to the
        /// user.
        /// </summary>
        void ShowErrorMessage(string msg, Exception ex)
        {
            Console.WriteLine(msg + " " + ex.ToString());
        }

        /// <summary>
        /// The textbox and info are kept in step. Setting Text raises TextChanged when the value
        /// differs, which passes the path back to the folder panel.
        /// </summary>
        void SetFolder(string folder)
        {
            this.txtSelectedFolder.Text = folder;
            this.info.TargetFolder = folder;
        }

        /// <summary>
        /// Runs the format check on the thread pool and sets the buttons from its bool result. The
        /// shared cancel source is disposed after the step and cleared afterwards.
        /// </summary>
        async Task CheckFormatAsync()
        {
            using (this.cancelSource = new CancellationTokenSource())
            {
                try
                {
                    this.ShowProg(string.Empty, "フォーマットチェック", this.cancelSource);

                    // 表示モードをフォーマットチェックに変更し、データ無効にすることで、
                    // フォーマットチェックが完了していないため、次の操作を行うことが出来ない
                    this.ChangeViewMode(ViewMode.FormatCheck, this.manager.SelectedDataType);

                    this.manager.SelInfo = this.info;
                    this.manager.CancelSource = this.cancelSource;

                    // The manager is passed as the task's state object. The token is also given to
                    // StartNew, so a task cancelled before it starts never runs CheckAsync.
                    var checkResult = await Task<bool>.Factory.StartNew(ucFormatCheck1.CheckAsync, this.manager, this.cancelSource.Token);
                    this.ChangeViewMode(ViewMode.FormatCheck, this.manager.SelectedDataType, checkResult);
                }
                finally
                {
                    this.CloseProg();

                    // This runs inside the using block, so the source is read before disposal. The
                    // message appears whether the step ended normally or threw after cancellation.
                    if (cancelSource.IsCancellationRequested)
                    {
                        MessageBox.Show("キャンセルしました。", Constant.ApplicationName);
                    }
                }
            }
            this.cancelSource = null;
        }

        /// <summary>
        /// Converts in whichever direction the manager's file type implies, the same direction the
        /// button caption shows. No button state changes afterwards.
        /// </summary>
        async Task ConvertCsvNcAsync()
        {
            using (this.cancelSource = new CancellationTokenSource())
            {
                try
                {
                    this.ShowProg(string.Empty, this.btnCsvNetCDF.Text, this.cancelSource);

                    this.manager.SelInfo = this.info;
                    this.manager.CancelSource = this.cancelSource;
                    await Task.Factory.StartNew(this.ucCsvNetCdfConvert1.ConvertAsync, this.manager, this.cancelSource.Token);
                }
                finally
                {
                    this.CloseProg();

                    if (cancelSource.IsCancellationRequested)
                    {
                        MessageBox.Show("キャンセルしました。", Constant.ApplicationName);
                    }
                }
            }
            this.cancelSource = null;
        }

        /// <summary>
        /// Creates contours with the output split chosen by the click handler, which is already
        /// stored on the manager.
        /// </summary>
        async Task MakeContourAsync()
        {
            using (this.cancelSource = new CancellationTokenSource())
            {
                try
                {
                    this.ShowProg(string.Empty, this.btnMakeContour.Text, this.cancelSource);

                    this.manager.SelInfo = this.info;
                    this.manager.CancelSource = this.cancelSource;
                    await Task.Factory.StartNew(this.ucMakeContour1.MakeContourAsync, this.manager, this.cancelSource.Token);
                }
                finally
                {
                    this.CloseProg();

                    if (cancelSource.IsCancellationRequested)
                    {
                        MessageBox.Show("キャンセルしました。", Constant.ApplicationName);
                    }
                }
            }
            this.cancelSource = null;
        }

        /// <summary>
        /// Unlike the check, CSV/NetCDF and contour helpers, the four conversion helpers do not
        /// assign SelInfo. They rely on the value stored by the earlier format check that enabled
        /// their buttons.
        /// </summary>
        async Task ConvertGisAsync()
        {
            using (this.cancelSource = new CancellationTokenSource())
            {
                try
                {
                    this.ShowProg(string.Empty, "GISデータ変換", this.cancelSource);

                    this.manager.CancelSource = this.cancelSource;

                    await Task.Factory.StartNew(this.ucConvertData1.ConvertGisAsync, this.manager, this.cancelSource.Token);
                }
                finally
                {
                    this.CloseProg();

                    if (cancelSource.IsCancellationRequested)
                    {
                        MessageBox.Show("キャンセルしました。", Constant.ApplicationName);
                    }
                }
            }
            this.cancelSource = null;
        }

        async Task ConvertCadAsync()
        {
            using (this.cancelSource = new CancellationTokenSource())
            {
                try
                {
                    this.ShowProg(string.Empty, "CADデータ変換", this.cancelSource);

                    this.manager.CancelSource = this.cancelSource;
                    await Task.Factory.StartNew(this.ucConvertData1.ConvertCadAsync, this.manager, this.cancelSource.Token);
                }
                finally
                {
                    this.CloseProg();

                    if (cancelSource.IsCancellationRequested)
                    {
                        MessageBox.Show("キャンセルしました。", Constant.ApplicationName);
                    }
                }
            }
            this.cancelSource = null;
        }

        async Task ConvertKmlAsync()
        {
            using (this.cancelSource = new CancellationTokenSource())
            {
                try
                {
                    this.ShowProg(string.Empty, "KMLデータ変換", this.cancelSource);

                    this.manager.CancelSource = this.cancelSource;
                    await Task.Factory.StartNew(this.ucConvertData1.ConvertKmlAsync, this.manager, this.cancelSource.Token);
                }
                finally
                {
                    this.CloseProg();

                    if (cancelSource.IsCancellationRequested)
                    {
                        MessageBox.Show("キャンセルしました。", Constant.ApplicationName);
                    }
                }
            }
            this.cancelSource = null;
        }

        async Task ConvertBatchAsync()
        {
            using (this.cancelSource = new CancellationTokenSource())
            {
                try
                {
                    this.ShowProg(string.Empty, "一括変換", this.cancelSource);

                    this.manager.CancelSource = this.cancelSource;
                    await Task.Factory.StartNew(this.ucConvertData1.ConvertBatchAsync, this.manager, this.cancelSource.Token);
                }
                finally
                {
                    this.CloseProg();

                    if (cancelSource.IsCancellationRequested)
                    {
                        MessageBox.Show("キャンセルしました。", Constant.ApplicationName);
                    }
                }
            }
            this.cancelSource = null;
        }

        /// <summary>
        /// A CSV manager gives CSV⇒NetCDF and a NetCDF manager gives NetCDF⇒CSV. A null manager or
        /// any other file type gives the two-way caption.
        /// </summary>
        string GetButtonCaptionCsvNetCDF(DataManager manager)
        {
            if (manager != null)
            {
                if (manager.TargetFileType == FileType.CSV)
                {
                    return "CSV⇒NetCDF変換";
                }
                else if (manager.TargetFileType == FileType.NetCDF)
                {
                    return "NetCDF⇒CSV変換";
                }
            }
            return "CSV⇔NetCDF変換";
        }

        /// <summary>
        /// Every output step calls this first. Only Yes continues; No or closing the box ends the
        /// handler.
        /// </summary>
        DialogResult ConfirmOverwrite()
        {
            return MessageBox.Show("ファイルが存在する場合は上書きされます。\n続行しますか？", Constant.ApplicationName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        #region 画面イベント

        void Form_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Re-opens folder selection. It resets the caption, unlocks the textbox so a path can be
        /// typed, redraws the folder panel from the current text, and disables every left button
        /// until a folder is decided.
        /// </summary>
        void btnSelectFolder_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetProcessing(true);

                this.btnCsvNetCDF.Text = this.GetButtonCaptionCsvNetCDF(null);
                this.txtSelectedFolder.ReadOnly = false;
                this.ucFolderSelect1.Redraw(this.txtSelectedFolder.Text);
                this.ChangeViewMode(ViewMode.FolderSelect, DataType.None);
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Fatal, Util.GetCurrentMethodFullName(), ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
            finally
            {
                this.SetProcessing(false);
            }
        }

        /// <summary>
        /// Re-runs the check on the folder that is already decided. Any exception, including one
        /// from cancellation, ends up in the catch here.
        /// </summary>
        async void btnCheckFormat_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetProcessing(true);
                await this.CheckFormatAsync();
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Fatal, Util.GetCurrentMethodFullName(), ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
            finally
            {
                this.SetProcessing(false);
            }
        }

        /// <summary>
        /// After the user confirms, the mode switches with isChecked true, so the post-check button
        /// table stays in place during the conversion.
        /// </summary>
        async void btnCsvNetCDF_Click(object sender, EventArgs e)
        {
            try
            {
                // 確認
                if (this.ConfirmOverwrite() != DialogResult.Yes)
                {
                    // Returning inside try still runs finally, so SetProcessing(false) runs even
                    // though processing was never turned on. That only re-enables the panels.
                    return;
                }

                this.SetProcessing(true);
                this.ChangeViewMode(ViewMode.CsvNetCdfConvert, this.manager.SelectedDataType, true);

                await this.ConvertCsvNcAsync();
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Fatal, Util.GetCurrentMethodFullName(), ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
            finally
            {
                this.SetProcessing(false);
            }
        }

        void btnView_Click(object sender, EventArgs e)
        {
            try
            {
                // The viewer runs synchronously on the UI thread with no progress window. Only the
                // wait cursor and the disabled panels show that it is busy.
                this.SetProcessing(true);

                // 表示
                this.ucViewer1.View(this.info, this.manager as CsvDataManager);

                // 表示モードをビューワに変更
                this.ChangeViewMode(ViewMode.Viewer, manager.SelectedDataType, true);
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Fatal, Util.GetCurrentMethodFullName(), ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
            finally
            {
                this.SetProcessing(false);
            }
        }

        async void btnMakeContour_Click(object sender, EventArgs e)
        {
            try
            {
                // 確認
                if (this.ConfirmOverwrite() != DialogResult.Yes)
                {
                    return;
                }

                // The split mode is asked for before the UI is blocked, because GetOutputMode may
                // open a modal dialog. The CAD handler does not ask and uses whatever OutputMode
                // the manager already holds.
                this.manager.OutputMode = this.GetOutputMode();

                this.SetProcessing(true);
                this.ChangeViewMode(ViewMode.MakeContour, this.manager.SelectedDataType, true);

                // コンター作成
                await this.MakeContourAsync();
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Fatal, Util.GetCurrentMethodFullName(), ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
            finally
            {
                this.SetProcessing(false);
            }
        }

        async void btnConvertGis_Click(object sender, EventArgs e)
        {
            try
            {
                // 確認
                if (this.ConfirmOverwrite() != DialogResult.Yes)
                {
                    return;
                }

                this.manager.OutputMode = this.GetOutputMode();

                this.SetProcessing(true);
                this.ChangeViewMode(ViewMode.DataConvert, manager.SelectedDataType, true);
                await this.ConvertGisAsync();
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Fatal, Util.GetCurrentMethodFullName(), ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
            finally
            {
                this.SetProcessing(false);
            }
        }

        async void btnConvertCad_Click(object sender, EventArgs e)
        {
            try
            {
                // 確認
                if (this.ConfirmOverwrite() != DialogResult.Yes)
                {
                    return;
                }

                this.SetProcessing(true);
                this.ChangeViewMode(ViewMode.DataConvert, manager.SelectedDataType, true);
                await this.ConvertCadAsync();
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Fatal, Util.GetCurrentMethodFullName(), ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
            finally
            {
                this.SetProcessing(false);
            }
        }

        async void btnConvertKml_Click(object sender, EventArgs e)
        {
            try
            {
                // 確認
                if (this.ConfirmOverwrite() != DialogResult.Yes)
                {
                    return;
                }

                this.manager.OutputMode = this.GetOutputMode();

                this.SetProcessing(true);
                this.ChangeViewMode(ViewMode.DataConvert, this.manager.SelectedDataType, true);

                await this.ConvertKmlAsync();
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Fatal, Util.GetCurrentMethodFullName(), ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
            finally
            {
                this.SetProcessing(false);
            }
        }

        async void btnBatchConversion_Click(object sender, EventArgs e)
        {
            try
            {
                // 確認
                if (this.ConfirmOverwrite() != DialogResult.Yes)
                {
                    return;
                }

                this.manager.OutputMode = this.GetOutputMode();

                this.SetProcessing(true);
                this.ChangeViewMode(ViewMode.DataConvert, this.manager.SelectedDataType, true);
                await this.ConvertBatchAsync();
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Fatal, Util.GetCurrentMethodFullName(), ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
            finally
            {
                this.SetProcessing(false);
            }
        }

        /// <summary>
        /// While the textbox is editable, each keystroke passes the typed path to the folder panel.
        /// The folder panel decides when a folder counts as decided.
        /// </summary>
        void txtSelectedFolder_TextChanged(object sender, EventArgs e)
        {
            try
            {
                this.ucFolderSelect1.SelectPath(this.txtSelectedFolder.Text);
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Fatal, Util.GetCurrentMethodFullName(), ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
        }

        /// <summary>
        /// A split dialog is shown only when GlobalValue reports a second mesh level. Otherwise
        /// Mesh3 is returned. The dialog's OutputMode is returned whatever button closes it.
        /// </summary>
        protected FileSplit GetOutputMode()
        {
            if (GlobalValue.HasMesh2())
            {
                SelectSplitDialog dialog = new SelectSplitDialog();
                dialog.ShowDialog();

                return dialog.OutputMode;
            }
            else
            {
                return FileSplit.Mesh3;
            }
        }

        #endregion

        #region 進捗制御

        /// <summary>
        /// Disables the whole form and shows a modeless progress window owned by it, centred over
        /// it. The width is MinimumSize.Width minus 100, which is 700. Example: with Left 100 and
        /// Width 973, the window's Left is 100 + (973 - 700) / 2 = 236.
        /// </summary>
        private void ShowProg(string message, string title, CancellationTokenSource cancel)
        {
            this.Enabled = false;

            this.prog = new Progress.ProgressForm(title + "...", cancel);
            this.prog.Width = this.MinimumSize.Width - 100;
            this.prog.StartPosition = FormStartPosition.Manual;
            this.prog.Left = this.Left + (this.Width - this.prog.Width) / 2;
            this.prog.Top = this.Top + (this.Height - this.prog.Height) / 2;
            // Init and the zero-progress call run before Show, so the window opens already reset
            // with the step title.
            this.prog.Init();
            this.prog.SetProgress(message, 0);
            this.prog.Show(this);
        }

        private void Prog_Canceled(object sender)
        {
        }

        private void SetIsCanceled(bool canceled)
        {
        }

        protected delegate void SetProgressCallback(int value, string message);
        protected delegate void ShowProgressCallback(IWin32Window owner, string message);

        /// <summary>
        /// Called by panels through their SetProgress delegate. It does nothing before the first
        /// progress window exists.
        /// </summary>
        private void SetProg(string msg, int val)
        {
            if (this.prog == null)
            {
                return;
            }

            this.prog.SetProgress(msg, val);
        }

        /// <summary>
        /// Closes the progress window if one exists, then re-enables the form. Activate returns
        /// focus to the main window after the owned window closes.
        /// </summary>
        private void CloseProg()
        {
            if (this.prog != null)
            {
                this.prog.Close();
            }

            this.Enabled = true;
            this.Activate();
        }

        /// <summary>
        /// Handles both typing and deciding in the folder panel. The textbox always follows the
        /// chosen folder, but only a Decided event adopts the panel's manager, locks the textbox
        /// and starts the format check.
        /// </summary>
        private async void ucFolderSelect1_FolderSelected(object sender, Event.FolderSelectArgs e)
        {
            try
            {
                this.SetProcessing(true);

                this.SetFolder(e.SelectedFolder);

                if (e.Type == Event.FolderSelectType.Decided)
                {
                    this.manager = e.Manager;
                    this.btnCsvNetCDF.Text = this.GetButtonCaptionCsvNetCDF(this.manager);
                    this.txtSelectedFolder.ReadOnly = true;
                    // Awaiting here keeps SetProcessing(false) in finally from running until the
                    // check and its button update have finished.
                    await this.CheckFormatAsync();
                }
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Fatal, Util.GetCurrentMethodFullName(), ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
            finally
            {
                this.SetProcessing(false);
            }
        }
        #endregion
    }
}
