/*
 * Lets the user choose between the standard and detailed flood depth legends, previewing both and
 * storing the choice in the shared SinsuiConfig instance when OK is pressed.
 */
using SinsuiCore.Config;
using System;
using System.Windows.Forms;

namespace SinsuiCore.View
{
    public partial class SelectLegendDialog : Form
    {
        public SelectLegendDialog()
        {
            InitializeComponent();
        }

        #region 画面初期化

        private void SelectLegendDialog_Load(object sender, EventArgs e)
        {
            // 初期描画

            if (SinsuiConfig.Instance.FloodDepthLegendType == LegendLib.LegendType.FloodDepth1)
            {
                // Any stored type other than FloodDepth1 selects the detailed option.
                this.rdoStandard.Checked = true;
            }
            else
            {
                this.rdoDetail.Checked = true;
            }

            // Both previews are filled from the Legends dictionary, keyed by the two legend types.
            this.ucLegendStandard.SetLegend(SinsuiConfig.Instance.Legends[LegendLib.LegendType.FloodDepth1]);
            this.ucLegendDetail.SetLegend(SinsuiConfig.Instance.Legends[LegendLib.LegendType.FloodDepth2]);
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            // 凡例設定を保持

            if (this.rdoStandard.Checked)
            {
                // Any state other than standard checked stores FloodDepth2.
                SinsuiConfig.Instance.FloodDepthLegendType = LegendLib.LegendType.FloodDepth1;
            }
            else
            {
                SinsuiConfig.Instance.FloodDepthLegendType = LegendLib.LegendType.FloodDepth2;
            }

            this.Close();
        }

        #endregion 画面初期化
    }
}
