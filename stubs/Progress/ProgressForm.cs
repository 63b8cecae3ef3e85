// Stand-in for the outside library Progress (not served by any registry):
// a modeless progress dialog with a message, a progress bar and a cancel button.
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace Progress
{
    /// <summary>
    /// 進捗ダイアログ。SetProgress はワーカースレッドからも呼び出せます。
    /// </summary>
    public class ProgressForm : Form
    {
        private readonly CancellationTokenSource cancel;

        private readonly Label lblMessage;

        private readonly ProgressBar progressBar;

        private readonly Button btnCancel;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="cancel">キャンセルボタンで Cancel するトークンソース（null 可）</param>
        public ProgressForm(string title, CancellationTokenSource cancel)
        {
            this.cancel = cancel;

            this.Text = title;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(500, 110);

            this.lblMessage = new Label
            {
                AutoEllipsis = true,
                Location = new Point(12, 12),
                Size = new Size(476, 20),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
            };
            this.progressBar = new ProgressBar
            {
                Minimum = 0,
                Maximum = 100,
                Location = new Point(12, 38),
                Size = new Size(476, 23),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
            };
            this.btnCancel = new Button
            {
                Text = "キャンセル",
                Location = new Point(388, 72),
                Size = new Size(100, 28),
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
            };
            this.btnCancel.Click += this.BtnCancel_Click;

            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnCancel);
            this.CancelButton = this.btnCancel;
        }

        /// <summary>
        /// 表示を初期状態（メッセージ空、進捗 0、キャンセル可）に戻します。
        /// </summary>
        public void Init()
        {
            this.lblMessage.Text = string.Empty;
            this.progressBar.Value = 0;
            this.btnCancel.Enabled = true;
        }

        /// <summary>
        /// 進捗を表示します。別スレッドからの呼び出しは UI スレッドへ転送します。
        /// 閉じた後の呼び出しは無視します。
        /// </summary>
        /// <param name="msg">メッセージ（null なら変更しない）</param>
        /// <param name="value">進捗（0～100、範囲外は丸める）</param>
        public void SetProgress(string msg, int value)
        {
            if (this.IsDisposed || this.Disposing)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                try
                {
                    this.BeginInvoke(new Action<string, int>(this.SetProgress), msg, value);
                }
                catch (InvalidOperationException)
                {
                    // ハンドル破棄と競合した場合は無視
                }
                return;
            }

            if (msg != null)
            {
                this.lblMessage.Text = msg;
            }
            this.progressBar.Value = Math.Max(this.progressBar.Minimum, Math.Min(this.progressBar.Maximum, value));
        }

        /// <summary>
        /// キャンセルを要求します。
        /// </summary>
        private void BtnCancel_Click(object sender, EventArgs e)
        {
            this.btnCancel.Enabled = false;
            this.lblMessage.Text = "キャンセルしています...";
            try
            {
                if (this.cancel != null)
                {
                    this.cancel.Cancel();
                }
            }
            catch (ObjectDisposedException)
            {
                // 処理が既に終了している
            }
        }
    }
}
