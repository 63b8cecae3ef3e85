/*
 * Shows flood simulation results as a map image in one of three views: a mesh for one case file,
 * the maximum-envelope mesh, or the maximum-envelope contour. View stores the SelectedInfo and
 * CsvDataManager, then Init loads the case definition, fills the file list, builds a mode-specific
 * MeshsDrawer and a ContourDrawer, and draws the first view. After that, the radio buttons, the
 * file list, the magnification spinner and resize events all lead to DrawView, DrawMaxAll,
 * DrawContour, ChangeDrawData, ChangeScale or ChangeSize. Those methods share currentView, which
 * decides which drawer reacts, and Header, which SetFileInfo reads to build the info text. Init
 * reads manager, so it must not run before View has set that field.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LegendLib;
using MeshLib;
using MeshLib.Entity;
using SinsuiCore.Attribute;
using SinsuiCore.BuisinessLogic;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.Common;
using SinsuiCore.Config;
using SinsuiCore.Graphic;
using SinsuiCore.Utility;

namespace SinsuiCore.View.Control
{
    /// <summary>
    /// 結果確認コントロールクラスです。
    /// </summary>
    public partial class ucViewer : ucMainPanelBase
    {
        /// <summary>選択中アイテム</summary>
        private SelectedInfo inf;
        /// <summary>メッシュマネージャ</summary>
        private CsvDataManager manager;
        /// <summary>メッシュ描画オブジェクト</summary>
        private DrawerBase meshsDrawer;
        /// <summary>コンター描画オブジェクト</summary>
        private DrawerBase contourDrawer;
        /// <summary>現在の表示モード</summary>
        private ViewMode currentView;
        /// <summary>ケースエンティティ</summary>
        private CaseDefineEntity caseDef;
        /// <summary>ケース記号型情報</summary>
        private CaseDefineHeaderEntity Header;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ucViewer()
        {
            // Builds the designer layout. No drawer or manager exists until View is called, so
            // handlers raised before then find meshsDrawer null.
            InitializeComponent();
        }

        /// <summary>
        /// 結果確認表示
        /// </summary>
        /// <param name="info">選択中アイテム</param>
        /// <param name="mng">メッシュマネージャ</param>
        public void View(SelectedInfo info, CsvDataManager mng)
        {
            // Empties the target file list so a second View call does not append the new case
            // files after the old ones.
            Clear();

            // These fields are shared by every later handler: inf is passed on by the file-list
            // and mode handlers, and manager supplies paths, coordinates and metadata.
            inf = info;
            manager = mng;

            // Init uses the manager field set just above.
            Init(inf);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="info">選択中アイテム</param>
        public void Init(SelectedInfo info)
        {
            // ケース定義ファイルを取得
            var caseDef = manager.CreateCsvCaseDefineFileInstanceByFolderPath(info.TargetFolder);
            // When no case-definition file object is returned, an empty CaseDefineEntity is used
            // instead, so the code below still has Cases and Header to read.
            if (caseDef != null)
            {
                // ケース定義ファイルがある場合
                caseDef.CheckFormat();
                // Reached only after CheckFormat has run on the loaded file.
                this.caseDef = caseDef.Entity;
            }
            else
            {
                // An empty entity keeps the rest of Init working with no case files to list.
                this.caseDef = new CaseDefineEntity();
            }

            // The info panel starts visible, and the button text is looked up with the same key
            // (true) so the two agree.
            pnlMapInfo.Visible = true;
            // MapInfoButtonProp maps panel visibility to the button caption; true gives the
            // caption for hiding the panel.
            btnMapInfo.Text = MapInfoButtonProp[true];

            // ファイル一覧取得
            var files = this.caseDef.Cases.Select(f => Path.GetFileName(f.FileName)).ToList();
            // ファイル一覧設定
            this.SetTargetFiles(files);

            // Stores the case header; SetFileInfo reads it to write the case-specific lines when a
            // case file is drawn.
            this.SetSymbolInfo(this.caseDef.Header);

            // パネル初期化
            InitPanel();

            // サイズ取得
            var size = this.GetCanvasSize();

            // メッシュドロワ生成
            var mode = SinsuiConfig.Instance.Options.Mode;
            // Starts on flood depth, matching rdoViewTypeDepth, which InitPanel has just checked.
            var value = MeshsDrawer.ValueType.FloodDepth;
            // The drawer is created with no meshes (null); meshes are passed later through
            // ChangeDatas. Its class depends on the configured mode, and it gets the full legend
            // list from GetLegends, not the trimmed list used by the legend panel.
            this.meshsDrawer = this.MeshsDrawerFactory(mode, manager.LeftLower, manager.RightUpper, size, GetLegends(), null, value, this.caseDef.Header);

            // メッシュ描画準備
            PrepareMaxAll();

            // コンター描画準備
            PrepareContour(size);

            // 結果描画
            if (manager.SelectedDataType == DataType.CsvMaxAll)
            {
                // 最大包絡
                this.rdoMaxAllMesh.Checked = true;
                // Setting Checked raises rdoMaxAllMesh_CheckedChanged only when the value actually
                // changes; this call draws in either case.
                DrawMaxAll();
            }
            else
            {
                // 破堤点別
                this.rdoBreakpointMesh.Checked = true;
                // Draws the file now selected in the list. SetTargetFiles selected index 0
                // earlier, but if meshsDrawer did not exist yet, that selection event's DrawView
                // returned without drawing.
                this.SelectedTargetFile(inf);
            }

            // Resize handling for the canvas panel is attached here, after the first image has
            // been drawn.
            this.pnlCanvas.SizeChanged += new EventHandler(this.ucViewer_SizeChanged);
        }

        /// <summary>
        /// 画面を初期化します。
        /// </summary>
        private void InitPanel()
        {
            // 描画範囲：浸水、表示種別：浸水深
            this.rdoScaleLocal.Checked = true;
            // Checking these buttons can raise rdoScale_CheckedChanged and
            // rdoViewType_CheckedChanged, which use whatever drawers exist at this point.
            this.rdoViewTypeDepth.Checked = true;

            // 最大包絡選択時は破堤点メッシュは非表示
            if (manager.SelectedDataType == DataType.CsvMaxAll)
            {
                // The breakpoint-mesh view needs per-case files, so its mode button is hidden when
                // the manager's selected data is the max-all CSV.
                this.rdoBreakpointMesh.Visible = false;
            }
            else
            {
                this.rdoBreakpointMesh.Visible = true;
            }

            // The legend title comes from the depth radio button's own text, so the caption and
            // the legend box stay in step.
            this.SetLegends(this.rdoViewTypeDepth.Text);
        }

        /// <summary>
        /// 最大包絡メッシュ描画準備をします。
        /// </summary>
        private void PrepareMaxAll()
        {
            // Only the existence of the max-all file is checked here; DrawMaxAll loads and
            // validates it each time it draws.
            var file = this.manager.GetMaxAllFilePath();
            
            var isFileExists = File.Exists(file);

            if (!isFileExists)
            {
                // Greys out the max-all mesh mode button so that view cannot be chosen without its
                // file.
                this.rdoMaxAllMesh.Enabled = false;
                return;
            }

            this.rdoMaxAllMesh.Enabled = true;
        }

        /// <summary>
        /// コンター描画準備を行います。
        /// </summary>
        private void PrepareContour(Size canvasSize)
        {
            // Unlike PrepareMaxAll, the contour file is loaded once here, and its entities go into
            // a ContourDrawer that keeps them.
            var file = this.manager.GetContourFilePath();

            var isFileExists = File.Exists(file);
            if (!isFileExists)
            {
                // With no contour file, the contour mode button is disabled so DrawContour is not
                // reached through it.
                this.rdoMaxAllContour.Enabled = false;
                return;
            }

            this.rdoMaxAllContour.Enabled = true;
            
            var entities = CsvContourFile.Load(file);

            if (entities != null)
            {
                // The contour drawer spans the whole metadata area and always uses the depth
                // legends, whichever view type is selected.
                this.contourDrawer = new ContourDrawer(this.manager.Meta.LeftLowerCoordinate, this.manager.Meta.RightUpperCoordinate, this.GetCanvasSize(),SinsuiConfig.Instance.Legends[LegendType.Depth] , entities);
            }
        }

        /// <summary>
        /// モードのインスタンスを取得します。
        /// </summary>
        /// <param name="mode">モード</param>
        /// <param name="leftLower">左下座標</param>
        /// <param name="rightUpper">右上座標</param>
        /// <param name="canvasSize">キャンバスサイズ</param>
        /// <param name="legends">凡例</param>
        /// <param name="meshs">メッシュ一覧</param>
        /// <param name="valueType">表示種別</param>
        /// <param name="header">ヘッダー情報</param>
        /// <returns></returns>
        private MeshsDrawer MeshsDrawerFactory(SinsuiMode mode, CoordinateEntity leftLower, CoordinateEntity rightUpper, Size canvasSize, List<Legend> legends, List<DepthMeshEntity> meshs, MeshsDrawer.ValueType valueType, CaseDefineHeaderEntity header)
        {
            // Picks the drawer subclass for the configured SinsuiMode; all four get the same
            // arguments.
            if (mode == SinsuiMode.Kozui)
            {
                return new MeshsDrawerKozui(leftLower, rightUpper, canvasSize, legends, meshs, valueType, header);
            }
            else if (mode == SinsuiMode.Takashio)
            {
                return new MeshsDrawerTakashio(leftLower, rightUpper, canvasSize, legends, meshs, valueType, header);
            }
            else if (mode == SinsuiMode.Tsunami)
            {
                return new MeshsDrawerTsunami(leftLower, rightUpper, canvasSize, legends, meshs, valueType, header);
            }
            else if (mode == SinsuiMode.Naisui)
            {
                return new MeshsDrawerNaisui(leftLower, rightUpper, canvasSize, legends, meshs, valueType, header);
            }
            // For any other mode, no drawer is built; DrawView and ChangeDrawData then return
            // early because meshsDrawer is null.
            return null;
        }

        /// <summary>
        /// 破堤別メッシュ表示を行います。
        /// </summary>
        /// <param name="info">選択中ファイル情報</param>
        /// <param name="file">対象ファイル</param>
        private void DrawView(SelectedInfo info, string file)
        {
            // Guards against a mode for which MeshsDrawerFactory returned null, or a call made
            // before Init has built the drawer.
            if (this.meshsDrawer == null)
            {
                return;
            }

            // Switching to BpMesh enables every control group before the coordinate labels are
            // refreshed for the current scale choice.
            this.SetViewMode(ViewMode.BpMesh);
            this.ShowCanvasCoordinate();

            // アイテム情報をセット
            this.SetSymbolInfo(this.caseDef.Header);
            // Single throws if no case, or more than one case, has exactly this file name; the
            // exception is caught by the calling event handler.
            var cs = this.caseDef.Cases.Single(f => f.FileName == file);

            // メッシュ描画
            // CSV深さファイル読み込み
            var f1 = new CsvCaseDepthFile(Path.Combine(Path.Combine(this.manager.FolderPath, DataManager.GetCsvFolderName(this.manager.FolderPath)), file));
            // Validates the CSV before MeshEntities is read for the info text and for drawing.
            f1.CheckFormat();

            // The info text shows the case name, its layer name and the flood area computed from
            // the loaded meshes.
            SetFileInfo(cs.Name, cs.LayerName, f1.MeshEntities);
            // Replaces the drawer's meshes, header and legends in one call and returns the new
            // image, drawn with the drawer's current value type and scale.
            var img = this.meshsDrawer.ChangeDatas(f1.MeshEntities, this.caseDef.Header, this.GetLegends());
            // Assigning the image shows it; the PictureBox is sized by ChangeSize, not by this
            // image.
            this.pictureMap.Image = img;
        }

        /// <summary>
        /// 最大包絡表示を行います。
        /// </summary>
        private void DrawMaxAll()
        {
            // SetViewMode with MaxAllMesh checks rdoScaleGlobal, so this view is shown over the
            // whole target area with the scale group disabled.
            this.SetViewMode(ViewMode.MaxAllMesh);

            // Updates the longitude and latitude labels after SetViewMode, so they show the range
            // chosen there.
            this.ShowCanvasCoordinate();
            
            // 表示パネル初期化
            this.SetSymbolInfo(null);
            // 最大包絡CSVファイル読み込み

            this.SetDisplayDataName(this.rdoMaxAllMesh.Text);
            // The max-all file is read and checked on every draw, so changes to it on disk show up
            // the next time this view is chosen.
            var maxallFile = new CsvMaxAllFile(manager.GetMaxAllFilePath());
            maxallFile.CheckFormat();
            // Fixed name and layer label this view in the info text; Header was set to null just
            // before, so no case lines are written.
            SetFileInfo("最大包絡", "MAXALL", maxallFile.MeshEntities);

            // Passes a null header, so the drawer gets no case symbol information for the
            // envelope.
            var img = this.meshsDrawer.ChangeDatas(maxallFile.MeshEntities, null, GetLegends());

            // 描画
            this.pictureMap.Image = img;
        }

        /// <summary>
        /// コンターを描画します。
        /// </summary>
        private void DrawContour()
        {
            // SetViewMode with Contour forces depth values and the global range, and disables
            // every group except the info button.
            this.SetViewMode(ViewMode.Contour);

            // Labels show the metadata corners, since SetViewMode has just checked rdoScaleGlobal.
            this.ShowCanvasCoordinate();

            // 表示パネル初期化
            this.SetSymbolInfo(null);
            // Empty title and layer plus null meshes leave the info text empty for this view.
            SetFileInfo(string.Empty, string.Empty, null);
            this.SetDisplayDataName(this.rdoMaxAllContour.Text);

            // メッシュ生成
            var img = this.contourDrawer.GetImage();

            // 描画
            this.pictureMap.Image = img;
        }

        /// <summary>
        /// 表示種別変更を行います。
        /// </summary>
        private void ChangeDrawData()
        {
            // With no mesh drawer, neither the legend panel nor the image is updated.
            if (this.meshsDrawer == null)
            {
                return;
            }

            // 表示種別変更
            var type = this.rdoViewTypeDepth.Checked ? this.rdoViewTypeDepth.Text : this.rdoViewTypeSpeed.Text;
            // The legend box is rebuilt in every view mode, even though only the mesh views redraw
            // below.
            this.SetLegends(type);

            // In Contour mode the image is left unchanged, since the contour drawer has no value
            // type to switch.
            if (this.IsMeshMode(this.currentView))
            {
                // メッシュ描画
                var value = this.rdoViewTypeDepth.Checked ? MeshsDrawer.ValueType.FloodDepth : MeshsDrawer.ValueType.FloodSpeed;
                // The cast is needed because meshsDrawer is held as DrawerBase; it is assigned
                // only in Init, from MeshsDrawerFactory, whose result is a MeshsDrawer.
                var img = ((MeshsDrawer)this.meshsDrawer).ChangeType(value, this.GetLegends());
                this.pictureMap.Image = img;
            }
        }

        /// <summary>
        /// 描画範囲を切り替えます。
        /// </summary>
        private void ChangeScale()
        {
            // Updates the coordinate labels before the drawers are re-scaled.
            this.ShowCanvasCoordinate();
            CoordinateEntity leftLower, rightUpper;
            // Global scale uses the metadata corners and local scale uses the manager's corners,
            // as chosen in GetCanvasCoordinate.
            this.GetCanvasCoordinate(this.manager.Meta, manager.LeftLower, manager.RightUpper, out leftLower, out rightUpper);

            // The argument here is the constant BpMesh, not currentView, so this branch runs in
            // any view whenever meshsDrawer exists.
            if (this.IsMeshMode(ViewMode.BpMesh))
            {
                // Without a mesh drawer the method ends here, so the contour branch below is not
                // reached either.
                if (meshsDrawer == null)
                {
                    return;
                }

                // The drawer keeps the new corners, and later redraws such as ChangeSize's
                // GetImage use them.
                var img = this.meshsDrawer.ChangeScale(leftLower, rightUpper);
                this.pictureMap.Image = img;
            }
            else if(this.currentView == ViewMode.Contour)
            {
                if (contourDrawer == null)
                {
                    return;
                }
                
                // Rescales the contour image to the same corners shown in the labels.
                var img = this.contourDrawer.ChangeScale(leftLower, rightUpper);
                this.pictureMap.Image = img;
            }
        }

        /// <summary>
        /// サイズ変更を行います。
        /// </summary>
        private void ChangeSize()
        {
            // The picture is the panel size times the spinner value, truncated to whole pixels: a
            // 573 by 540 panel at 1.5 gives 859 by 810 (859.5 truncated).
            this.pictureMap.Width = (int)(this.pnlCanvas.Width * this.nudMagnific.Value);
            this.pictureMap.Height = (int)(this.pnlCanvas.Height * this.nudMagnific.Value);
            // Scrollbars are needed only when the picture is larger than the panel, which happens
            // for any value above 1.
            this.pnlCanvas.AutoScroll = (this.nudMagnific.Value > 1);

            // Both drawers are resized even though only one is shown, so switching views later
            // draws at the current size.
            this.SetCanvasSize(this.GetCanvasSize());

            // Mesh views redraw with the mesh drawer at its new size; in Contour mode the contour
            // drawer redraws instead.
            if (this.IsMeshMode(this.currentView))
            {
                if (meshsDrawer == null)
                {
                    return;
                }

                var img = this.meshsDrawer.GetImage();
                this.pictureMap.Image = img;
            }
            else if (this.currentView == ViewMode.Contour)
            {
                if (contourDrawer == null)
                {
                    return;
                }

                var img = this.contourDrawer.GetImage();
                this.pictureMap.Image = img;
            }
        }

        /// <summary>
        /// キャンバスサイズをセットします。
        /// </summary>
        /// <param name="size">キャンバスサイズ</param>
        private void SetCanvasSize(Size size)
        {
            // Either drawer may still be null, for example before Init or when there is no contour
            // file.
            if (this.meshsDrawer != null)
            {
                this.meshsDrawer.ResizeImage(size);
            }

            if (this.contourDrawer != null)
            {
                this.contourDrawer.ResizeImage(size);
            }
        }

        /// <summary>
        /// 表示データ名を表示します。
        /// </summary>
        /// <param name="name">表示データ名</param>
        private void SetDisplayDataName(string name)
        {
            // The format only converts the name to text; a null name becomes an empty box.
            this.txtFileLabel.Text = string.Format("{0}", name);
        }

        /// <summary>
        /// キャンバスサイズを取得します。
        /// </summary>
        /// <returns></returns>
        private Size GetCanvasSize()
        {
            // The drawing size is the PictureBox size, which ChangeSize sets from the panel size
            // and magnification, not the panel size itself.
            return new Size(this.pictureMap.Size.Width, this.pictureMap.Height);
        }

        /// <summary>
        /// キャンバス座標を表示します。
        /// </summary>
        private void ShowCanvasCoordinate()
        {
            CoordinateEntity leftLower, rightUpper;
            // Uses the same range choice as ChangeScale, so the labels match what the drawers
            // show.
            this.GetCanvasCoordinate(this.manager.Meta, manager.LeftLower, manager.RightUpper, out leftLower, out rightUpper);
                
            // Eight decimal places, for example 139.12345678 - 139.98765432.
            this.lblLonRange.Text = string.Format("経度:{0:0.00000000} - {1:0.00000000}", leftLower.Lon, rightUpper.Lon);
            this.lblLatRange.Text = string.Format("緯度:{0:0.00000000} - {1:0.00000000}", leftLower.Lat, rightUpper.Lat);
        }

        /// <summary>
        /// キャンバス座標を取得します。
        /// </summary>
        /// <param name="meta">メタ情報</param>
        /// <param name="ll">領域左下</param>
        /// <param name="ru">領域右上</param>
        /// <param name="leftLow">左下</param>
        /// <param name="rightUp">右上</param>
        private void GetCanvasCoordinate(MetadataEntity meta, CoordinateEntity ll, CoordinateEntity ru, out CoordinateEntity leftLow, out CoordinateEntity rightUp)
        {
            // Only rdoScaleGlobal is checked; when it is not checked (rdoScaleLocal selected) the
            // manager's own corners are used.
            if (this.rdoScaleGlobal.Checked)
            {
                // The metadata corners describe the whole target area; they are used for the
                // global choice.
                leftLow = meta.LeftLowerCoordinate;
                rightUp = meta.RightUpperCoordinate;
            }
            else
            {
                // The manager's corners passed in by the caller are used for the local choice.
                leftLow = ll;
                rightUp = ru;
            }
        }

        /// <summary>
        /// 操作パネルの有効無効をセットします。
        /// </summary>
        /// <param name="mode">表示モード</param>
        private void SetControlPanel(ViewMode mode)
        {
            // The index of each control here must match the same index in every isEnabled array
            // below.
            System.Windows.Forms.Control[] controls = new System.Windows.Forms.Control[] { this.grpScale, this.grpViewType, this.grpTargetFiles, this.grpLegend , this.btnMapInfo};
            bool[] isEnabled;

            switch (mode)
            {
                case ViewMode.BpMesh:
                    // In the breakpoint-mesh view every group and the info button are enabled.
                    isEnabled = new bool[] { true, true ,true, true,true};
                    break;
                case ViewMode.MaxAllMesh:
                    // Max-all mesh keeps only the view-type group and the info button enabled.
                    isEnabled = new bool[] { false, true , false, false,true};
                    // Checking this raises rdoScale_CheckedChanged if it was not already checked;
                    // the labels and drawers then switch to the global range.
                    this.rdoScaleGlobal.Checked = true;
                    break;
                case ViewMode.Contour:
                default:
                    // Contour mode, and any unknown mode, leave only the info button enabled.
                    isEnabled = new bool[] { false, false, false, false,true };
                    // Checking these can raise rdoViewType_CheckedChanged and
                    // rdoScale_CheckedChanged; because SetViewMode set currentView first, those
                    // handlers already see Contour.
                    this.rdoViewTypeDepth.Checked = true;
                    this.rdoScaleGlobal.Checked = true;
                    break;
            }
            // Applies the flags in array order, pairing each control with its flag.
            for (int i = 0; i < controls.Length; i++)
            {
                controls[i].Enabled = isEnabled[i];
            }
        }

        /// <summary>
        /// ファイル情報を表示します。
        /// </summary>
        /// <param name="title">名称</param>
        /// <param name="layer">レイヤ名</param>
        /// <param name="meshs">メッシュ一覧</param>
        private void SetFileInfo(string title, string layer, List<DepthMeshEntity> meshs)
        {
            // The text is rebuilt from scratch on each call, so lines from the previous view do
            // not remain.
            this.txtMapInfo.Text = string.Empty;

            // Header is null for max-all and contour views, so no case-specific lines are written
            // for them.
            if(this.Header != null)
            {
                // The header's runtime type picks which fields are printed: flood, storm surge,
                // tsunami and inland flooding each have their own.
                if(this.Header is CaseDefineHeaderKozuiEntity)
                {
                    var header = this.Header as CaseDefineHeaderKozuiEntity;
                    // Coordinates are printed longitude first, with eight decimal places.
                    this.txtMapInfo.Text += string.Format("破堤位置 ： {0:f8}, {1:f8}\r\n" , header.Coordinate.Lon, header.Coordinate.Lat) ;
                    this.txtMapInfo.Text += string.Format("シンボル ： {0}\r\n" ,header.SymbolMarkNo.GetLabel());
                }
                else if (this.Header is CaseDefineHeaderTakashioEntity)
                {
                    // The typed header is needed to reach the storm surge fields.
                    var header = this.Header as CaseDefineHeaderTakashioEntity;
                    this.txtMapInfo.Text += string.Format("コース名称 ： {0}\r\n", header.CourseName);
                    this.txtMapInfo.Text += string.Format("コースマーク ： {0}\r\n", header.CourseMark);
                    this.txtMapInfo.Text += string.Format("属性 ： {0}\r\n" , header.Attribute.GetLabel());
                    this.txtMapInfo.Text += string.Format("台風中心上陸時座標 ： {0:f8}, {1:f8}\r\n", header.LandingCoordinate.Lon, header.LandingCoordinate.Lat);
                    // Times are printed as twelve digits, year through minute, with no separators.
                    this.txtMapInfo.Text += string.Format("台風中心上陸時時刻 ： {0:yyyyMMddHHmm}\r\n", header.LandingTime);
                }
                else if (this.Header is CaseDefineHeaderTsunamiEntity)
                {
                    var header = this.Header as CaseDefineHeaderTsunamiEntity;
                   // One position line and one time line are written for each tsunami source, in
                   // list order.
                   foreach(var s in header.TsunamiSources)
                   {
                       this.txtMapInfo.Text += string.Format("津波波源位置 ： {0:f8}, {1:f8}\r\n" , s.Coordinate.Lon , s.Coordinate.Lat);
                       this.txtMapInfo.Text += string.Format("津波波源時刻 ： {0:yyyyMMddHHmm}\r\n" , s.Time);
                   }
                    // The remaining tsunami fields are written once, after all source lines.
                    this.txtMapInfo.Text += string.Format("断層パラメータ ： {0}\r\n" , header.FaultParameter);
                   this.txtMapInfo.Text += string.Format("津波波源名称 ： {0}\r\n" , header.TsunamiSourceName);
                   this.txtMapInfo.Text += string.Format("津波波源属性 ： {0}\r\n" , header.Attribute.GetLabel());
                }
                else if (this.Header is CaseDefineHeaderNaisuiEntity)
                {
                    var header = this.Header as CaseDefineHeaderNaisuiEntity;
                    // Inland flooding headers print the two corners of their area.
                    this.txtMapInfo.Text += string.Format("左下座標 ： {0:f8}, {1:f8}\r\n", header.LeftDownCoordinate.Lon, header.LeftDownCoordinate.Lat);
                    this.txtMapInfo.Text += string.Format("右上座標 ： {0:f8}, {1:f8}\r\n", header.RightUpCoordinate.Lon, header.RightUpCoordinate.Lat);
                }
            }

            // An empty or null title or layer leaves out that line instead of printing an empty
            // label.
            if(!string.IsNullOrEmpty(title) )
            this.txtMapInfo.Text += string.Format("タイトル ： {0}\r\n" , title);

            if(!string.IsNullOrEmpty(layer))
            this.txtMapInfo.Text += string.Format("レイヤ名 ： {0}\r\n" , layer);

            // The area line is added only when meshes are given, and it is the last line, with no
            // line break after it.
            if (meshs != null)
            {
                // MeshUtility.CalcArea gets the whole mesh list; the result is printed with two
                // decimal places.
                var area = MeshUtility.CalcArea(meshs);
                this.txtMapInfo.Text += string.Format("浸水面積 ： {0:f2}m",area);
            }
        }

        /// <summary>
        /// ヘッダー記号を設定します。
        /// </summary>
        /// <param name="header">ヘッダー情報</param>
        private void SetSymbolInfo(CaseDefineHeaderEntity header)
        {
            // Only stores the header; it is read by SetFileInfo, so this must run before
            // SetFileInfo is called.
            this.Header = header;
        }

        /// <summary>
        /// ヘッダー記号を設定します。
        /// </summary>
        private void SetSymbolInfo()
        {
            // Stores Header back into itself through the one-argument overload.
            this.SetSymbolInfo(this.Header);
        }

        /// <summary>
        /// 結果表示モードをセットします。
        /// </summary>
        /// <param name="mode">表示モード</param>
        private void SetViewMode(ViewMode mode)
        {
            // currentView is set before SetControlPanel, so the CheckedChanged handlers it can
            // raise already see the new mode.
            this.currentView = mode;
            this.SetControlPanel(mode);
        }

        /// <summary>
        /// 対象ファイル一覧をセットします。
        /// </summary>
        /// <param name="files">対象ファイル名一覧(パス無し)</param>
        private void SetTargetFiles(List<string> files)
        {
            // 表示
            this.listTargetFiles.Items.AddRange(files.Select(f => Path.GetFileName(f)).ToArray());
            // Selecting the first item raises listTargetFiles_SelectedIndexChanged, which tries to
            // draw that file; an empty list leaves nothing selected.
            if (this.listTargetFiles.Items.Count > 0)
            {
                this.listTargetFiles.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 対象ファイルを選択表示します。
        /// </summary>
        /// <param name="info">対象ファイル情報</param>
        private void SelectedTargetFile(SelectedInfo info)
        {
            // 初期化
            var file = GetSelectedFile();

            // An empty result means no item is selected, for example after Clear or with an empty
            // case list.
            if (string.IsNullOrEmpty(file))
            {
                return;
            }

            // DrawView sets the label from the mode button's state, and the line after it replaces
            // that with the file name.
            DrawView(info, file);
            this.SetDisplayDataName(Path.GetFileName(file));
        }

        /// <summary>
        /// 選択ファイル名を取得します。
        /// </summary>
        /// <returns>選択ファイル名(フォルダパス設定無し)</returns>
        private string GetSelectedFile()
        {
            // SelectedItem is null when nothing is selected; that is mapped to an empty string,
            // which the caller checks for.
            if (this.listTargetFiles.SelectedItem == null)
            {
                return string.Empty;
            }

            // Items were added as file name strings in SetTargetFiles, so ToString returns that
            // name.
            return this.listTargetFiles.SelectedItem.ToString();
        }

        /// <summary>
        /// 凡例を取得します。
        /// </summary>
        private List<Legend> GetLegends()
        {
            // The drawers get the full legend list from the configuration, while SetLegends shows
            // the list from GetLegendsWithoutEnds.
            if (this.rdoViewTypeDepth.Checked)
            {
                return SinsuiConfig.Instance.Legends[LegendType.Depth];
            }
            else if (this.rdoViewTypeSpeed.Checked)
            {
                return SinsuiConfig.Instance.Legends[LegendType.Speed];
            }
            else
            {
                // If neither view-type button is checked, an empty list is returned.
                return new List<Legend>();
            }
        }

        /// <summary>
        /// 凡例を画面にセットします。
        /// </summary>
        /// <param name="legendName">凡例タイトル</param>
        private void SetLegends(string legendName)
        {
            // The caption follows the view-type button text, for example the depth radio text.
            this.grpLegend.Text = string.Format("凡例 ： {0}", legendName);

            var legends = new List<Legend>();

            // If neither button is checked the legend list stays empty.
            if (this.rdoViewTypeDepth.Checked)
            {
                legends = SinsuiConfig.Instance.GetLegendsWithoutEnds(LegendType.Depth);
            }
            else if (this.rdoViewTypeSpeed.Checked)
            {
                legends = SinsuiConfig.Instance.GetLegendsWithoutEnds(LegendType.Speed);
            }
            // Calls the list overload, which builds a colour box and a value box for each legend
            // entry.
            SetLegends(legends);
        }

        /// <summary>
        /// レンジ表示フォーマットを取得します。
        /// </summary>
        /// <returns></returns>
        private string GetRangeFormat()
        {
            // With the depth view the decimal format is 0.0, so this returns {0:0.0} - {1:0.0};
            // speed uses 0.00.
            var dec = GetDecimalFormat();
            // The doubled braces come out as single braces, so the result can be used as a format
            // string later.
            return string.Format("{{0:{0}}} - {{1:{0}}}", dec);
        }

        /// <summary>
        /// 以上表示フォーマットを取得します。
        /// </summary>
        /// <returns></returns>
        private string GetOverFormat()
        {
            var dec = this.GetDecimalFormat();
            // The open-ended format for the last legend row, for example 3.0 followed by the "以上"
            // suffix.
            return string.Format("{{0:{0}}} 以上", dec);
        }

        /// <summary>
        /// 小数点フォーマットを取得します。
        /// </summary>
        /// <returns>小数点フォーマット</returns>
        private string GetDecimalFormat()
        {
            int intLen, decLen;
            GetDecimalLength(out intLen, out decLen);

            // PadRight on an empty string repeats the zero digit: intLen 1 and decLen 2 give 0.00.
            return string.Format("{0}.{1}", string.Empty.PadRight(intLen, '0'), string.Empty.PadRight(decLen, '0'));
        }

        /// <summary>
        /// 小数点長さ取得します。
        /// </summary>
        /// <param name="intLen">整数長さ</param>
        /// <param name="decLen">小数点長さ</param>
        private void GetDecimalLength(out int intLen, out int decLen)
        {
            // Speed values get two decimal places; depth and any other case get one.
            if (this.rdoViewTypeSpeed.Checked)
            {
                intLen = 1;
                decLen = 2;
            }
            else
            {
                intLen = 1;
                decLen = 1;
            }
        }


        /// <summary>
        /// 凡例を画面にセットします。
        /// </summary>
        /// <param name="legends">凡例</param>
        private void SetLegends(List<Legend> legends)
        {
            // The formats are read once here, using the current view-type buttons.
            var range = GetRangeFormat();
            var over = GetOverFormat();
            // 初期化
            this.grpLegend.Controls.Clear();

            TextBox textBox = null;

            for (int i = 0; i < legends.Count(); i++)
            {
                // 凡例色描画
                PictureBox picLeg = new PictureBox();
                picLeg.Name = string.Format("pbLegend{0}", i);
                picLeg.Width = 82;
                picLeg.Height = 19;
                picLeg.Left = 10;
                // Rows are 24 pixels apart from a top of 20, so row 2 sits at 68.
                picLeg.Top = 20 + 24 * i;
                picLeg.BackColor = legends[i].LegendColor;

                this.grpLegend.Controls.Add(picLeg);

                // 値描画
                string val = "";
                // Each row shows the range from its value to the next value; the last row has no
                // next value and uses the open-ended format.
                if (i < legends.Count() - 1)
                {
                    // With depth values 0.5 and 1.0 this gives 0.5 - 1.0.
                    val = string.Format(range, legends[i].Value, legends[i + 1].Value);
                }
                else
                {
                    val = string.Format(over, legends[i].Value);
                }

                TextBox text = new TextBox();
                text.Name = string.Format("txtLegend{0}", i);
                text.Width = 90;
                text.Height = 19;
                text.Left = 98;
                text.Top = 20 + 24 * i;
                text.Text = val;
                text.ReadOnly = true;
                text.TabStop = false;

                this.grpLegend.Controls.Add(text);

                // Keeps the last text box so the panel height can be computed from it after the
                // loop.
                textBox = text;
            }

            // The panel is resized to fit the rows: with five rows the last box is at Top 116, and
            // a 19-pixel box gives a height of 116 + 19 + 30 = 165.
            this.pnlLegend.Height = textBox.Top + textBox.Height + 20 + 10;
        }

        /// <summary>
        /// 最大包絡を描画します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMaxMesh_Click(object sender, EventArgs e)
        {
            // Like the other handlers here, errors are logged and shown to the user, not rethrown
            // to the event loop.
            try
            {
                DrawMaxAll();
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, "draw maxall mesh error.", ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
        }

        /// <summary>
        /// 最大包絡コンターを描画します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMaxContour_Click(object sender, EventArgs e)
        {
            // Draws the contour view, with the same log-and-show error handling.
            try
            {
                DrawContour();
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, "draw maxall contour error.", ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
        }

        /// <summary>
        /// 描画範囲選択時の処理です。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rdoScale_CheckedChanged(object sender, EventArgs e)
        {
            // Both scale radio buttons use this handler, so one change can run ChangeScale twice,
            // once for the button turning off and once for the one turning on.
            try
            {
                this.ChangeScale();
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, "draw change scale error.", ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
        }

        /// <summary>
        /// 表示種別変更時の処理です。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rdoViewType_CheckedChanged(object sender, EventArgs e)
        {
            // Both view-type buttons use this handler; ChangeDrawData reads the depth button's
            // state, not the sender.
            try
            {
                this.ChangeDrawData();
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, "draw change datatype error.", ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
        }

        /// <summary>
        /// ファイル選択時の処理です。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void listTargetFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Passes the stored SelectedInfo, which DrawView receives along with the newly
                // selected file.
                this.SelectedTargetFile(this.inf);
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, "draw fileselect error.", ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
        }

        /// <summary>
        /// ユーザーコントロール大きさ変更時の処理です。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ucViewer_SizeChanged(object sender, EventArgs e)
        {
            // 呼ばれ過ぎて止まるので、制御


            if (this.isSizeChanging)
            {
                // Returns at once while another size change is in progress, so nested resize
                // events do not run ChangeSize again.
                return;
            }

            try
            {
                // The flag is set before any layout work and cleared in finally, so it is reset
                // even when ChangeSize throws.
                this.isSizeChanging = true;

                // Layout is suspended while the picture size and scroll setting change, then
                // resumed in finally.
                this.SuspendLayout();

                this.ChangeSize();// キャンバスサイズ
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, "draw change size error.", ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
            finally
            {
                // Layout resumes before the flag is cleared, so a SizeChanged raised during
                // ResumeLayout still returns early.
                this.ResumeLayout();
                this.isSizeChanging = false;
            }
        }

        /// <summary>
        /// 結果確認サイズ変更時の処理です。
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベント</param>
        private void pnlCanvas_SizeChanged(object sender, EventArgs e)
        {
            // Same steps as ucViewer_SizeChanged but without the isSizeChanging check.
            try
            {
                // Layout is suspended around ChangeSize, then resumed in finally.
                this.SuspendLayout();

                this.ChangeSize();// キャンバスサイズ

            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, "draw change size error.", ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
            finally
            {
                // Always resumes layout, even after an error.
                this.ResumeLayout();
            }

        }

        /// <summary>
        /// 結果確認モード切り替え時の処理です。
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベント</param>
        private void rdoMaxAllMesh_CheckedChanged(object sender, EventArgs e)
        {
            // All three mode buttons share this handler, which picks the view from their current
            // Checked states.
            try
            {
                if (rdoMaxAllMesh.Checked)
                {
                    DrawMaxAll();
                }
                else if(rdoMaxAllContour.Checked)
                {
                    DrawContour();
                }
                else
                {
                    // Neither max-all button is checked, so the breakpoint-mesh view is drawn from
                    // the selected file.
                    this.SelectedTargetFile(this.inf);
                }
                // Runs after every mode switch to rebuild the legend and, in mesh views, redraw
                // with the selected depth or speed.
                this.ChangeDrawData();
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, "draw mode change error.", ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
        }

        /// <summary>
        /// 背景色変更ボタン押下時の処理です。
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベント</param>
        private void btnBackColor_Click(object sender, EventArgs e)
        {
            try
            {
                // The colour is applied only when the dialog returns OK; cancelling leaves the
                // background as it was.
                if (DialogResult.OK == this.colorDialog1.ShowDialog())
                {
                    // Only the PictureBox background changes; the drawn image is placed on top of
                    // it.
                    this.pictureMap.BackColor = this.colorDialog1.Color;
                }
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, "change back color error.", ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
        }

        /// <summary>
        /// シンボル選択時の処理です。
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベント</param>
        private void cbSymbolSelect_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Stores the current Header again; errors are logged and shown like in the other
            // handlers.
            try
            {
                this.SetSymbolInfo();
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, "symbol info select error.", ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
        }

        /// <summary>
        /// Set while a size change is running; ucViewer_SizeChanged checks it to skip re-entry.
        /// </summary>
        private bool isSizeChanging;

        /// <summary>
        /// 倍率選択時の処理です。
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベント</param>
        private void nudMagnific_ValueChanged(object sender, EventArgs e)
        {
            // The spinner ranges from 1 to 20; every value change resizes and redraws the picture.
            try
            {
                // Sets the flag so canvas SizeChanged events raised during this resize return
                // early.
                this.isSizeChanging = true;
                
                this.SuspendLayout();
                this.ChangeSize();// キャンバスサイズ
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, "draw change size error.", ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
            finally
            {
                // Resumes layout and clears the flag in finally so later resizes are not blocked.
                this.ResumeLayout();
                this.isSizeChanging = false;
            }
        }

        /// <summary>
        /// 表示変更時の処理です。
        /// </summary>
        /// <param name="sender">呼び出し元</param>
        /// <param name="e">イベント</param>
        private void ucViewer_VisibleChanged(object sender, EventArgs e)
        {
            try
            {
                // Redraws only when the control becomes visible, using the panel size at that
                // moment.
                if (this.Visible)
                {
                    // キャンバスサイズ変更
                    this.ChangeSize();
                }
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, "draw change size error.", ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
        }

        /// <summary>
        /// 情報表示切替ボタン押下時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMapInfo_Click(object sender, EventArgs e)
        {
            try
            {
                // パネルの表示切替
                this.pnlMapInfo.Visible = !this.pnlMapInfo.Visible;
                // Updates the caption to match the new visibility, using the same dictionary as
                // Init.
                this.SetMapInfoButton();
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, "mapinfo error.", ex);
                this.ShowErrorMessage("エラーが発生しました。", ex);
            }
        }
        
        /// <summary>
        /// Keyed by pnlMapInfo.Visible: true gives the caption for hiding the panel, false the
        /// caption for showing it.
        /// </summary>
        private Dictionary<bool, string> MapInfoButtonProp = new Dictionary<bool, string>() { { true, ">> 情報非表示" }, { false, "<< 情報表示" } };

        private void SetMapInfoButton()
        {
            // The lookup uses the panel's current visibility, so this must be called after it is
            // changed.
            this.btnMapInfo.Text = this.MapInfoButtonProp[this.pnlMapInfo.Visible];
        }

        /// <summary>
        /// クリアします。
        /// </summary>
        private void Clear()
        {
            // Only the list is cleared here; drawers, caseDef and Header are replaced when Init
            // runs next.
            this.listTargetFiles.Items.Clear();
        }

        /// <summary>
        /// メッシュモードを判定します。
        /// </summary>
        /// <param name="mode">モード</param>
        /// <returns>メッシュモード判定結果</returns>
        private bool IsMeshMode(ViewMode mode)
        {
            // Both mesh views count as mesh mode; Contour does not.
            if (mode == ViewMode.BpMesh)
            {
                return true;
            }
            else if (mode == ViewMode.MaxAllMesh)
            {
                return true;
            }
            else
            {
                // Contour, and any other value, is treated as not a mesh view.
                return false;   
            }
        }

        /// <summary>表示モード</summary>
        enum ViewMode
        {
            /// <summary>破堤点別メッシュ</summary>
            BpMesh = 0,
            /// <summary>最大包絡メッシュ</summary>
            MaxAllMesh = 1,
            /// <summary>最大包絡コンター</summary>
            Contour = 2,
        }  
    }
}
