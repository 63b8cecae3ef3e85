using System;
using System.Windows.Forms;
using SinsuiCore.Config;
using SinsuiCore.Utility;
using SinsuiCore.View;

namespace SinsuiCore
{
    /// <summary>
    /// アプリケーションのエントリポイント
    /// </summary>
    static class Program
    {
        /// <summary>
        /// 設定を読み込み、二重起動でなければメイン画面を表示する
        /// </summary>
        [STAThread]
        static void Main()
        {
            SinsuiConfig.Load(Application.StartupPath, SinsuiMode.Kozui);
            if (Util.IsDuplicate())
            {
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmMain());
        }
    }
}
