// Stand-in for the outside library Progress (not served by any registry):
// a small borderless "please wait" window shown during short blocking work.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Progress
{
    /// <summary>
    /// 処理中表示用の枠なしフォーム。
    /// </summary>
    public class WaitForm : Form
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WaitForm()
        {
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.ControlBox = false;
            this.ClientSize = new Size(320, 80);
            this.BackColor = SystemColors.Window;

            var label = new Label
            {
                Text = "処理中です。しばらくお待ちください。",
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Fill,
                BorderStyle = BorderStyle.FixedSingle,
            };
            this.Controls.Add(label);
        }

        /// <summary>
        /// 表示直後に同期処理が続いても文言が見えるよう、すぐに描画します。
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (this.Visible)
            {
                this.Refresh();
            }
        }
    }
}
