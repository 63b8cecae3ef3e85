/*
 * Asks how output files are split and exposes the answer as OutputMode, which the caller reads
 * after the dialog closes.
 */
using SinsuiCore.Utility;
using static SinsuiCore.Utility.FileSplitInfo;
using System;
using System.Windows.Forms;
using static SinsuiCore.Utility.FileSplitInfo.FileSplit;

namespace SinsuiCore.View
{
    public partial class SelectSplitDialog : Form
    {
        public FileSplit OutputMode { get; set; }

        public SelectSplitDialog()
        {
            InitializeComponent();

            // Whole is preselected, so pressing OK without changes yields FileSplit.Whole.
            this.rdoWhole.Checked = true;
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.rdoWhole.Checked)
                {
                    this.OutputMode = FileSplit.Whole;
                }
                else if (this.rdoMesh.Checked)
                {
                    this.OutputMode = FileSplit.Mesh2;
                }
                else
                {
                    // Reached whenever neither Whole nor Mesh is checked.
                    this.OutputMode = FileSplit.Both;
                }
            }
            catch (Exception ex)
            {
                LogWriter.Log.Write(LoggerLib.LogLevel.Error, Util.GetCurrentMethodFullName(), ex);
            }
            // The dialog closes even if an exception was logged, leaving OutputMode at its
            // previous value.
            this.Close();
        }
    }
}
