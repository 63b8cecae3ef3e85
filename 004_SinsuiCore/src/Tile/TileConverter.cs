/*
 * Base for tile converters, holding the shared cancellation source, the progress event and the
 * palette helpers. Subclasses call ConfirmCancel and NotifyProgress inside their loops.
 * GetPaletteIndex and CreatePalette share one layout: entry 0 is transparent, and legend i sits at
 * entry i + 1.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;

namespace SinsuiCore.Tile
{
    /// <summary>
    /// タイルコンバーター基底
    /// </summary>
    public class TileConverter
    {
        // 拡張子
        public const string PngFolderSuffix = "_PNG";
        public const string Extention = ".png";

        /// <summary>
        /// キャンセルのハンドルを持つ
        /// </summary>
        public CancellationTokenSource CancelSource { get; set; }

        public event RaiseProgressCallback RaiseProgress;
        public TileConverter(CancellationTokenSource cancel)
        {
            this.CancelSource = cancel;
        }
        /// <summary>
        /// Without a source this never cancels; otherwise a requested cancel throws
        /// OperationCanceledException.
        /// </summary>
        protected void ConfirmCancel()
        {
            if (this.CancelSource != null)
            {
                this.CancelSource.Token.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// ファイル作成通知を元に進捗を通知する
        /// </summary>
        /// <param name="msg">進捗時の文言</param>
        /// <param name="val">進捗</param>
        protected void NotifyProgress(String msg, int val)
        {
            if (this.RaiseProgress == null)
            {
                return;
            }
            this.RaiseProgress(msg, val);
        }

        protected void ProgressHandler(String msg, int val)
        {
            this.NotifyProgress(msg, val);
        }

        /// <summary>
        /// Rank 0 maps to index 1. Ranks above 254 wrap around in the default unchecked context.
        /// </summary>
        protected byte GetPaletteIndex(int rank)
        {
            return (byte)(rank + 1);
        }

        /// <summary>
        /// Image.Palette returns a copy, so the caller must assign the result back, as Mesh2Tile
        /// does. Entries after the last legend keep their original colors.
        /// </summary>
        protected ColorPalette CreatePalette(Image img, System.Collections.Generic.List<LegendLib.Legend> legends)
        {
            var result = img.Palette;
            int index = 0;
            // パレットを作る
            result.Entries[index++] = Color.FromArgb(0, 255, 255, 255);
            for (int indexL = 0; indexL < legends.Count; indexL++)
            {
                result.Entries[index++] = legends[indexL].LegendColor;
            }
            return result;
        }

        public delegate void RaiseProgressCallback(string msg, int val);
    }
}
