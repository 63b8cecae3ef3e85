/*
 * Adapts the shape conversion to one case layout. It supplies the breakpoint case definition file
 * name and the reader types the base class asks for, and writes the breakpoint as a single-point
 * shapefile before ConvertShape processes the cases.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SinsuiCore.Utility;
using static SinsuiCore.Utility.FileSplitInfo;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Entities;
using MeshLib.Entity;

namespace SinsuiCore.Converter.Mesh
{
    /// <summary>
    /// メッシュ変換（小水理計算）
    /// </summary>
    class Mesh2ShapeKozui : Mesh2Shape
    {
        #region constructor

        public Mesh2ShapeKozui(CancellationTokenSource cancel)
            : base(cancel)
        { }

        #endregion

        #region Breakpoint

        /// <summary>
        /// 破堤点を変換する
        /// </summary>
        /// <param name="folder">データ区分 (破堤点)</param>
        /// <param name="header">ケース定義の情報が含まれるインスタンス</param>
        /// <param name="folderPath">出力フォルダ</param>
        /// <returns>0: エラーなし, -1: エラー発生</returns>
        public override int ConvertBreakpointShape(FolderEntity folder, CaseDefineHeaderEntity header, string folderPath)
        {
            // as gives null for any other header type, and the Coordinate access below then
            // throws, so the header passed in must be a CaseDefineHeaderKozuiEntity.
            CaseDefineHeaderKozuiEntity caseDefHdr = header as CaseDefineHeaderKozuiEntity;

            string shapeFolder = Path.Combine(folderPath, this.GetShapeFolderName(folder.Name));
            if (!Directory.Exists(shapeFolder))
            {
                // フォルダ作成
                Directory.CreateDirectory(shapeFolder);
            }

            // shape ファイルの準備
            ShapefileWriter shpWriter = new ShapefileWriter(
                Path.Combine(shapeFolder, folder.Name + "_BREAKPOINT"),
                ShapeTypes.Point);

            // The finally closes the writer whether writing succeeds, returns -1 or throws.
            try
            {
                shpWriter.ShapeFileOpen();

                // shpデータ作成
                ShapePoint shp = new ShapePoint()
                {
                    Point = this.Coordinate2Point(caseDefHdr.Coordinate),
                    Attr = new List<string>() { ((int)caseDefHdr.SymbolMarkNo).ToString(), folder.Description }
                };

                // shpデータ書き込み
                shpWriter.WriteShpData(shp);

                // shp ヘッダ作成
                shpWriter.WriteShpHeader();

                // shxデータ書き込み
                if (-1 == shpWriter.WriteShxData())
                {
                    this.WriteError = shpWriter.ErrorMessage;
                    return -1;
                }

                // shx ヘッダ作成
                shpWriter.WriteShxHeader();

                // dbfデータ作成
                dbfSetting ds = new dbfSetting();
                // The two fields line up with the point's two attributes: SymbolMarkNo as a
                // one-digit number and the folder description as text of up to 50 characters.
                ds.AddField("マーク", 1, 0, 'N');
                ds.AddField("破堤点名称", 50, 0, 'C');

                // dbfデータ書き込み
                if (-1 == shpWriter.WriteDbfHed<ShapeObject>(ds, new ShapeObject[] { shp }))
                {
                    this.WriteError = shpWriter.ErrorMessage;
                    return -1;
                }

                // prj 書き込み
                shpWriter.WritePrj();

                // 出力ファイル一覧に shpWriter で出力したファイルをすべて追加する
                this.ShapeFiles.AddRange(shpWriter.GetShapeFiles());

            }
            finally
            {
                // ライターを閉じる
                shpWriter.ShapeFileClose();
            }

            return 0;
        }

        protected override CsvMetadataFile GetMetadataFileInstance(string filePath)
        {
            return new CsvMetadataKozuiFile(filePath);
        }

        protected override string GetCaseDefFileName()
        {
            // The base ConvertShape looks for this name under breakPointPath to find the case
            // definition.
            return "BREAK_POINT.CSV";
        }

        protected override CsvCaseDefineFile GetCaseDefineFileInstance(string filePath)
        {
            return new CsvCaseDefineBreakpointFile(filePath);
        }

        protected override CsvWlStationFile GetWlStationFileInstance(string filePath)
        {
            return new CsvWlStationKozuiFile(filePath);
        }
        #endregion

    }
}
