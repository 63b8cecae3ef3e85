/*
 * Turns a list of mesh values into one indexed-colour PNG for each filled third-level mesh, plus a
 * dataList.js index that describes them. ConvertMeshSimpleTile runs three steps in a fixed order.
 * First, MakeMeshSimpleTileData packs each value's palette byte into a nested grid: first-level
 * cells offset from min, then an 8x8 level, a 10x10 level and a splitCount by splitCount cell
 * grid. Next, OutputMeshSimpleTile empties the output folder and draws every filled third-level
 * grid. Last, OutputDataList writes the bounding box, the tile list and the legend. The data list
 * has to be written after the images, because the image step deletes the whole output folder
 * first.
 */
using LegendLib;
using MeshLib;
using MeshLib.Entity;
using SinsuiCore.Common;
using SinsuiCore.Tile.Entity;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace SinsuiCore.Tile
{
    /// <summary>
    /// GetPaletteIndex, CreatePalette, ConfirmCancel and NotifyProgress come from TileConverter,
    /// and the constructor hands the cancellation source to it.
    /// </summary>
    public class Mesh2SimpleTile : TileConverter
    {
        /// <summary>
        /// 変換バージョン
        /// </summary>
        public const int ConvertVersion = 0;

        /// <summary>
        /// タイルのルートディレクトリ名
        /// </summary>
        public const string RootFolderName = "CHECK";

        /// <summary>
        /// タイル一覧ファイル名
        /// </summary>
        private const string DataListName = "dataList.js";

        /// <summary>
        /// 座標フォーマット
        /// </summary>
        private const string CoordinateFormat = "0.00000000";

        /// <summary>
        /// タイル一覧ファイルのエンコーディング
        /// </summary>
        private static readonly Encoding Enc = Encoding.GetEncoding(932);

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="cancel">キャンセルトークン</param>
        public Mesh2SimpleTile(CancellationTokenSource cancel) : base(cancel)
        {
        }

        /// <summary>
        /// タイルを作成します。
        /// </summary>
        /// <param name="min">最小メッシュ情報</param>
        /// <param name="max">最大メッシュ情報</param>
        /// <param name="info">作成情報</param>
        /// <returns>出力ファイルパスリスト</returns>
        public List<string> ConvertMeshSimpleTile(MeshCodeInfo min, MeshCodeInfo max, MeshTileInfo info)
        {
            // データを整形
            MeshSimpleTileDataEntity data = this.MakeMeshSimpleTileData(
                info.Type,
                min,
                max,
                info.Meshs,
                info.Legman);

            // タイルを出力し、タイルの情報を取得
            List<SimpleTileInfo> tileInfos = this.OutputMeshSimpleTile(info.OutputFolderPath, data, info.Legman.Legends);

            // タイル一覧ファイルを出力
            string dataListFilePath = this.OutputDataList(info.Type, info.OutputFolderPath, tileInfos, info.Legman.Legends);

            // 出力したファイルパスリストを返す
            List<string> outputFilePaths = new List<string>();
            // The returned paths list every PNG in the order it was drawn, with the data list file
            // last. Image names are joined with the same output folder the images were saved into.
            outputFilePaths.AddRange(tileInfos.Select(i => Path.Combine(info.OutputFolderPath, i.ImgName)).ToList());
            outputFilePaths.Add(dataListFilePath);
            return outputFilePaths;
        }

        /// <summary>
        /// タイルを作成するためのデータを作成します。
        /// </summary>
        /// <param name="type">出力種別</param>
        /// <param name="min">最小メッシュ情報</param>
        /// <param name="max">最大メッシュ情報</param>
        /// <param name="meshs">メッシュリスト</param>
        /// <param name="legman">凡例管理</param>
        /// <returns>作成データ</returns>
        private MeshSimpleTileDataEntity MakeMeshSimpleTileData(
            MeshTileType type,
            MeshCodeInfo min,
            MeshCodeInfo max,
            List<TileMeshEntity> meshs,
            LegendManager legman)
        {
            // Every cell grid uses min's split count. Rows and columns count first-level cells
            // inclusively, so min Y1 52 and max Y1 54 give 3 rows.
            int splitCount = min.SplitCount;
            int rowCount = max.Y1 - min.Y1 + 1;
            int colCount = max.X1 - min.X1 + 1;
            // The rank lookup is made with isContour false for every value.
            bool isContour = false;

            // データを初期化
            MeshSimpleTileDataEntity ret = new MeshSimpleTileDataEntity()
            {
                MinMeshCode = min,
                MaxMeshCode = max,
                Mesh1 = new SimpleTileMesh1[rowCount, colCount],
                SimpleTileCount = 0,
            };

            // データを格納
            foreach (TileMeshEntity mesh in meshs)
            {
                // Each value becomes a palette byte through its legend rank.
                byte c = this.GetPaletteIndex(legman.GetRank(mesh.Value, isContour));
                // Only the first-level indices are shifted by min. The lower levels are used as
                // absolute indices, so they must lie within 0–7, 0–9 and 0 to splitCount−1, or the
                // array access throws.
                int i1 = mesh.MeshCode.Y1 - min.Y1;
                int j1 = mesh.MeshCode.X1 - min.X1;
                int i2 = mesh.MeshCode.Y2;
                int j2 = mesh.MeshCode.X2;
                int i3 = mesh.MeshCode.Y3;
                int j3 = mesh.MeshCode.X3;
                int i4 = mesh.MeshCode.Y4;
                int j4 = mesh.MeshCode.X4;

                // タイルデータに値を格納
                if (ret.Mesh1[i1, j1] == null)
                {
                    // Levels are allocated only when a value first reaches them, so only areas
                    // that receive data take memory and are later drawn.
                    ret.Mesh1[i1, j1] = new SimpleTileMesh1()
                    {
                        Mesh2 = new SimpleTileMesh2[8, 8]
                    };
                }

                if (ret.Mesh1[i1, j1].Mesh2[i2, j2] == null)
                {
                    ret.Mesh1[i1, j1].Mesh2[i2, j2] = new SimpleTileMesh2()
                    {
                        Mesh3 = new SimpleTileMesh3[10, 10]
                    };
                }

                if (ret.Mesh1[i1, j1].Mesh2[i2, j2].Mesh3[i3, j3] == null)
                {
                    // A new byte grid starts all zero, so cells that no mesh fills are drawn with
                    // palette index 0.
                    ret.Mesh1[i1, j1].Mesh2[i2, j2].Mesh3[i3, j3] = new SimpleTileMesh3()
                    {
                        Mesh = new byte[splitCount, splitCount]
                    };
                    // The count rises only when a third-level grid is first created, so it equals
                    // the number of PNGs written later and sets the progress step.
                    ret.SimpleTileCount++;
                }

                // A repeated mesh code overwrites the earlier value, so the last one in the list
                // wins.
                ret.Mesh1[i1, j1].Mesh2[i2, j2].Mesh3[i3, j3].Mesh[i4, j4] = c;
            }

            return ret;
        }

        /// <summary>
        /// メッシュ簡易タイルを出力します。
        /// </summary>
        /// <param name="outputFolderPath">出力先フォルダパス</param>
        /// <param name="data">ECSブロックデータ</param>
        /// <param name="legends">凡例色リスト</param>
        /// <returns>タイルの情報</returns>
        private List<SimpleTileInfo> OutputMeshSimpleTile(string outputFolderPath, MeshSimpleTileDataEntity data, List<Legend> legends)
        {
            List<SimpleTileInfo> infos = new List<SimpleTileInfo>();

            int splitCount = data.SplitCount;
            // Each grid cell becomes a 5x5 pixel block, so a split count of 40 gives a 200x200
            // image.
            int size = splitCount * 5;

            // 進捗率計算
            double progress = 0.0;
            // The step is added after each report, so with 3 tiles the reported values are
            // Math.Ceiling of 0, 33.33 and 66.67, which gives 0, 34 and 67.
            double addProgress = 100.0 / data.SimpleTileCount;

            // The folder is deleted recursively, with anything else in it, and then recreated, so
            // each run starts from an empty folder.
            if (System.IO.Directory.Exists(outputFolderPath))
            {
                System.IO.Directory.Delete(outputFolderPath, true);
            }

            System.IO.Directory.CreateDirectory(outputFolderPath);

            // First-level cells are walked row by row and turned back into grid indices, and empty
            // branches are skipped at every level. This walk order fixes the order of the tile
            // list and of the data list.
            for (int ys = data.MinMeshCode.Y1; ys <= data.MaxMeshCode.Y1; ys++)
            {
                int yi = ys - data.MinMeshCode.Y1;

                for (int xs = data.MinMeshCode.X1; xs <= data.MaxMeshCode.X1; xs++)
                {
                    int xi = xs - data.MinMeshCode.X1;

                    if (data.Mesh1[yi, xi] == null)
                    {
                        continue;
                    }

                    for (int i = 0; i < 8; ++i)
                    {
                        for (int j = 0; j < 8; j++)
                        {
                            if (data.Mesh1[yi, xi].Mesh2[i, j] == null)
                                continue;

                            for (int k = 0; k < 10; ++k)
                            {
                                for (int m = 0; m < 10; m++)
                                {
                                    if (data.Mesh1[yi, xi].Mesh2[i, j].Mesh3[k, m] == null)
                                        continue;

                                    // ファイル名設定
                                    string meshcode = $"{ys:00}{xs:00}{i}{j}{k}{m}";
                                    // The name joins the two-digit first-level Y and X with the
                                    // four single-digit lower indices, so 53, 39, 4, 5, 2, 7 gives
                                    // 53394527.png.
                                    string imgName = $"{meshcode}.png";

                                    // 座標範囲設定
                                    TileUtility.GetMeshCode2MinMaxCoordinate(ys, xs, i, j, k, m,
                                        out CoordinateEntity minCoord, out CoordinateEntity maxCoord);
                                    // Width and Height record the pixel size for the data list.
                                    // The corner coordinates come from TileUtility for this
                                    // third-level cell.
                                    SimpleTileInfo info = new SimpleTileInfo()
                                    {
                                        MeshCode = meshcode,
                                        ImgName = imgName,
                                        MinCoordinate = minCoord,
                                        MaxCoordinate = maxCoord,
                                        Width = size,
                                        Height = size
                                    };
                                    infos.Add(info);

                                    // タイル画像出力先パス
                                    string imgPath = Path.Combine(outputFolderPath, imgName);

                                    // キャンセルチェック
                                    this.ConfirmCancel();
                                    // Cancellation is checked and progress reported once per tile,
                                    // before its image is drawn.
                                    this.NotifyProgress(imgPath, (int)Math.Ceiling(progress));

                                    // 進捗率更新
                                    progress += addProgress;

                                    // An 8-bit indexed bitmap stores one palette index per pixel,
                                    // so the legend palette set next maps each stored byte to its
                                    // colour.
                                    using (Bitmap bitmap = new Bitmap(size, size, PixelFormat.Format8bppIndexed))
                                    {
                                        // パレットカラーを設定
                                        bitmap.Palette = this.CreatePalette(bitmap, legends);

                                        // ビットマップデータを作成
                                        BitmapData bmpData = bitmap.LockBits(
                                            new Rectangle(0, 0, size, size),
                                            ImageLockMode.WriteOnly,
                                            PixelFormat.Format8bppIndexed);

                                        // マーシャリングは非常に低速なので配列に書き込んでから一度のマーシャリングで画像にする
                                        byte[] values = new byte[bmpData.Stride * size];

                                        // 値を格納
                                        for (int y = 0; y < splitCount; y++)
                                        {
                                            for (int x = 0; x < splitCount; x++)
                                            {
                                                // The cell value is read once and then written to
                                                // all 25 pixels of its block.
                                                byte c = data.Mesh1[yi, xi].Mesh2[i, j].Mesh3[k, m].Mesh[y, x];

                                                for (int yy = 0; yy < 5; yy++)
                                                {
                                                    for (int xx = 0; xx < 5; xx++)
                                                    {
                                                        // Rows are flipped so that grid row 0 lands at the
                                                        // bottom of the image. With splitCount 4, y 0 fills
                                                        // pixel rows 15 to 19 of a 20-pixel image, and y 3
                                                        // fills rows 0 to 4.
                                                        int py = (splitCount - 1 - y) * 5 + yy;
                                                        int px = x * 5 + xx;
                                                        // Rows are addressed through Stride, which can be
                                                        // wider than size because bitmap rows are padded.
                                                        // The padding bytes are left at zero.
                                                        values[py * bmpData.Stride + px] = c;
                                                    }
                                                }
                                            }
                                        }

                                        // バイト配列の画素データを BitmapData オブジェクトにコピー
                                        Marshal.Copy(values, 0, bmpData.Scan0, values.Length);

                                        // ロックを解除
                                        bitmap.UnlockBits(bmpData);

                                        // pngファイルの出力
                                        bitmap.Save(imgPath, ImageFormat.Png);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Tiles are returned in the order they were written.
            return infos;
        }

        /// <summary>
        /// タイル一覧ファイルを出力します。
        /// </summary>
        /// <param name="type">タイル種別</param>
        /// <param name="outputFolderPath">出力先フォルダパス</param>
        /// <param name="infos">タイルの情報</param>
        /// <param name="legends">凡例色リスト</param>
        /// <returns>出力したファイルパス</returns>
        private string OutputDataList(MeshTileType type, string outputFolderPath, List<SimpleTileInfo> infos, List<Legend> legends)
        {
            // 出力範囲を設定
            CoordinateEntity outputMinCoord = new CoordinateEntity(double.MaxValue, double.MaxValue);
            // Min starts at double.MaxValue and max at 0,0, so with no tiles the file records
            // those starting values.
            CoordinateEntity outputMaxCoord = new CoordinateEntity(0, 0);
            // The box grows to cover each tile's corners, with latitude and longitude taken
            // separately.
            foreach (SimpleTileInfo n in infos)
            {
                if (n.MinCoordinate.Lat < outputMinCoord.Lat)
                {
                    outputMinCoord.Lat = n.MinCoordinate.Lat;
                }
                if (n.MinCoordinate.Lon < outputMinCoord.Lon)
                {
                    outputMinCoord.Lon = n.MinCoordinate.Lon;
                }

                if (n.MaxCoordinate.Lat > outputMaxCoord.Lat)
                {
                    outputMaxCoord.Lat = n.MaxCoordinate.Lat;
                }
                if (n.MaxCoordinate.Lon > outputMaxCoord.Lon)
                {
                    outputMaxCoord.Lon = n.MaxCoordinate.Lon;
                }
            }

            // 出力先のパスを作成
            string filePath = Path.Combine(outputFolderPath, DataListName);

            // The file is overwritten, not appended to, using code page 932.
            using (StreamWriter sw = new StreamWriter(filePath, false, Enc))
            {
                // The variable name depends on the type: maxall for MaxAll, maxall_time
                // otherwise.
                if (type == MeshTileType.MaxAll)
                {
                    sw.WriteLine($"var maxall = {{");
                }
                else
                {
                    sw.WriteLine($"var maxall_time = {{");
                }

                // Doubled braces in the interpolated strings write single literal braces into the
                // JavaScript object.
                sw.WriteLine($"\tsouthWest: {{lat:{outputMinCoord.Lat}, lng:{outputMinCoord.Lon}}},");
                sw.WriteLine($"\tnorthEast: {{lat:{outputMaxCoord.Lat}, lng:{outputMaxCoord.Lon}}},");

                sw.WriteLine($"\tdataList: [");
                for (int i = 0; i < infos.Count; i++)
                {
                    // Each entry gives the image name, then min lon, min lat, max lon and max lat,
                    // then width and height. Longitude comes before latitude here, unlike in the
                    // southWest and northEast objects.
                    StringBuilder builder = new StringBuilder(
                        $"\t\t['{infos[i].ImgName}', {infos[i].MinCoordinate.Lon}, {infos[i].MinCoordinate.Lat}, " +
                        $"{infos[i].MaxCoordinate.Lon}, {infos[i].MaxCoordinate.Lat}, {infos[i].Width}, {infos[i].Height}]");

                    // A comma follows every entry except the last.
                    if (i < infos.Count - 1)
                    {
                        builder.Append(',');
                    }

                    sw.WriteLine(builder.ToString());
                }
                sw.WriteLine($"\t],");

                sw.WriteLine($"\tlegend: [");
                for (int i = 0; i < legends.Count; i++)
                {
                    // Each legend row is R, G, B, A and the legend value, in the legend list's
                    // order.
                    StringBuilder builder = new StringBuilder(
                        $"\t\t[{legends[i].LegendColor.R}, {legends[i].LegendColor.G}, {legends[i].LegendColor.B}, " +
                        $"{legends[i].LegendColor.A}, {legends[i].Value}]");

                    if (i < legends.Count - 1)
                    {
                        builder.Append(',');
                    }

                    sw.WriteLine(builder.ToString());
                }
                sw.WriteLine($"\t]");

                // This closes the object literal opened on the var line.
                sw.WriteLine($"}}");
            }

            // The caller adds this path after the image paths.
            return filePath;
        }
    }
}
