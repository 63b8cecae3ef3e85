/*
 * Static helpers used across the application. They cover a named-mutex check that stops a second
 * instance, and Shift_JIS byte counts that tell half-width text from full-width text. They also
 * include an exclusive-open test for locked files and a recursive extension filter. Two grouping
 * methods follow FileSplitInfo's rules to choose how meshes are split into output files. The mutex
 * is kept in a static field, so it stays referenced after the check.
 */
using ExtendTreeView;
using LegendLib;
using LoggerLib;
using Hnx8.ReadJEnc;
using MeshLib;
using MeshLib.Entity;
using SinsuiCore.Common;
using SinsuiCore.Tile;
using SinsuiCore.Tile.Entity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace SinsuiCore.Utility
{
    public class Util
    {
        /// <summary>
        /// 全角・半角判定に使用するエンコーディング
        /// </summary>
        private static readonly Encoding WideNarrowEnc = Encoding.GetEncoding(932);

        /// <summary>
        /// 多重起動判定に使用するmutex
        /// </summary>
        private static Mutex HeldMutex;

        /// <summary>
        /// シンスイEXコアと同じ名前のmutexが存在する場合、
        /// 起動中であると判断させる場合は
        /// <c>true</c> 重複して起動している
        /// </summary>
        public static bool IsDuplicate()
        {
            // The mutex name is the executable's file name, so only processes started from the
            // same file name block each other.
            string filename = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location);
            if (IsDuplicate(filename))
            {
                // The message box is shown here, so callers only need to stop when this returns
                // true.
                MessageBox.Show(Constant.ApplicationName + " は既に起動しています。", Constant.ApplicationName);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 指定した名前のmutexが存在する場合、起動中であると判断します。
        /// <see href=" http://dobon.net/vb/dotnet/process/checkprevinstance.html">多重起動を防止する方法</see>
        /// </summary>
        /// <param name="name">mutex名</param>
        /// <returns><c>true</c> 重複して起動している</returns>
        public static bool IsDuplicate(string name)
        {
            // The mutex is created without ownership, and WaitOne(0) then tries to take it without
            // waiting. If another process holds it, the call fails at once and a duplicate is
            // reported.
            Mutex mtx = new Mutex(false, name);
            // 参照を保持し、プロセス終了までハンドルを開いたままにする
            HeldMutex = mtx;

            //すでに起動しているか、ミューテックスの所有権を要求
            if (!mtx.WaitOne(0, false))
            {
                //すでに起動していると判断して終了
                return true;
            }

            // On success this thread keeps ownership, and HeldMutex keeps the mutex referenced.
            return false;
        }

        /// <summary>
        /// プロパティ変更イベントでよく使用される無限ループを抑制する処理で使用する
        /// 現在実行しているメソッドの名前を返す
        /// </summary>
        /// <returns>呼び出し元メソッドの完全名</returns>
        public static string GetCurrentMethodFullName()
        {
            // Frame 0 is this method and frame 1 is its caller, so the caller's name is returned.
            // A null DeclaringType leaves just "." plus the method name.
            StackFrame stackFrame = new StackTrace().GetFrame(1);
            return stackFrame.GetMethod().DeclaringType?.ToString() + "." + stackFrame.GetMethod().Name;
        }

        /// <summary>
        /// 半角の文字列かどうかを判断します
        /// </summary>
        /// <param name="value">判断する文字列</param>
        /// <returns>true: 指定した文字列は半角, false: 指定した文字列は全角</returns>
        public static bool IsNarrow(String value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // Null and empty strings count as both narrow and wide.
                return true;
            }

            int charCount = value.Length;
            // In code page 932 a half-width character takes one byte and a full-width one takes
            // two. So "abc" gives 3 characters and 3 bytes, which is narrow, while "aあ" gives 2
            // characters and 3 bytes, which is neither narrow nor wide.
            int byteCount = WideNarrowEnc.GetByteCount(value);

            if (charCount == byteCount)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 全角の文字列かどうかを判断します
        /// </summary>
        /// <param name="value">判断する文字列</param>
        /// <returns>true: 指定した文字列は全角, false: 指定した文字列は半角</returns>
        public static bool IsWide(String value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return true;
            }

            int charCount = value.Length;
            int byteCount = WideNarrowEnc.GetByteCount(value);

            // Text is wide only when every character takes two bytes, so "あい" gives 2 characters
            // and 4 bytes.
            if (charCount * 2 == byteCount)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// ファイルが書き込み可能か確認します。
        /// 
        /// <see href="http://dobon.net/vb/dotnet/file/isfilewritable.html">ファイルが他のプロセスにロックされているか調べる</see>
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>ファイルが書き込み可能かどうか</returns>
        public static bool IsWritable(string filePath)
        {
            if (File.Exists(filePath))
            {
                try
                {
                    // Opening for writing with FileShare.None fails while another handle is open.
                    // The stream is closed at once and nothing is written.
                    using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Write, FileShare.None))
                    {
                    }
                }
                catch (IOException ex)
                {
                    // Only IOException counts as locked, and other exceptions, such as denied
                    // access, propagate. LogWriter.Init must have run before a locked file is met
                    // here.
                    LogWriter.Log.Write(LogLevel.WARNING, string.Format("file is locked. [{0}]", filePath), ex);
                    return false;
                }
            }

            // A path that does not exist counts as writable.
            return true;
        }

        /// <summary>
        /// 対象のファイルパスを取得します。
        /// </summary>
        /// <param name="folderPath">対象のフォルダパス</param>
        /// <param name="extensions">対象の拡張子リスト</param>
        /// <returns>対象のファイルパスリスト</returns>
        public static List<string> GetTargetFiles(string folderPath, List<string> extensions)
        {
            // Extensions are compared in lower case with their dot, as Path.GetExtension returns
            // them (".csv"), and all subfolders are searched.
            var exts = extensions.Select(e => e.ToLower()).ToList();
            return Directory.GetFiles(folderPath, "*", SearchOption.AllDirectories)
                    .Where(f => exts.Contains(Path.GetExtension(f).ToLower())).ToList();
        }

        /// <summary>
        /// 出力対象のメッシュリストを取得します。
        /// </summary>
        /// <typeparam name="T">メッシュの型</typeparam>
        /// <param name="meshs">メッシュリスト</param>
        /// <param name="split">出力分割種別</param>
        /// <param name="meshcode">メッシュコード</param>
        /// <returns>ファイル名：メッシュリスト</returns>
        public static Dictionary<string, List<T>> GetOutputMeshList<T>(List<T> meshs, FileSplitInfo.FileSplit split, string meshcode) where T : MeshEntity
        {
            Dictionary<string, List<T>> ret = new Dictionary<string, List<T>>();

            // In FileSplitInfo, the third-level branch applies only to narrow mesh codes and the
            // other two only to non-narrow ones. So a narrow code gives third-level groups alone.
            if (FileSplitInfo.IsOutputMesh2(split, meshcode))
            {
                // 2次メッシュで分割するように設定されている場合
                ret = MeshUtility.GroupByMeshcode(meshs, MeshcodeDimension.Second);
            }

            if (FileSplitInfo.IsOutputMesh3(split, meshcode))
            {
                // 3次メッシュで分割するように設定されている場合
                ret = MeshUtility.GroupByMeshcode(meshs, MeshcodeDimension.Third);
            }

            // Whole output goes under the empty-string key holding the full list, next to any
            // second-level groups, for example with Both on a non-narrow code.
            if (FileSplitInfo.IsOutputWhole(split, meshcode))
            {
                // 全体で分割するように設定されている場合
                ret.Add(string.Empty, meshs);
            }

            // With a non-narrow code and neither flag set, the dictionary comes back empty.
            return ret;
        }

        /// <summary>
        /// 出力対象のメッシュグループリストを取得します。
        /// </summary>
        /// <typeparam name="T">メッシュの型</typeparam>
        /// <param name="mesh">メッシュ</param>
        /// <param name="split">出力分割種別</param>
        /// <param name="meshcode">メッシュコード</param>
        /// <returns>グループ名リスト</returns>
        public static List<string> GetOutputMeshGroupList<T>(T mesh, FileSplitInfo.FileSplit split, string meshcode) where T : MeshEntity
        {
            // Makes the same choices as GetOutputMeshList for a single mesh and returns the group
            // keys it belongs to, where an empty string means the whole file.
            List<string> ret = new List<string>();

            if (FileSplitInfo.IsOutputMesh2(split, meshcode))
            {
                // 2次メッシュで分割するように設定されている場合
                string meshGroupCode = MeshUtility.GetGroupByMeshcode(mesh, MeshcodeDimension.Second);
                ret.Add(meshGroupCode);
            }

            if (FileSplitInfo.IsOutputMesh3(split, meshcode))
            {
                // 3次メッシュで分割するように設定されている場合
                string meshGroupCode = MeshUtility.GetGroupByMeshcode(mesh, MeshcodeDimension.Third);
                ret.Add(meshGroupCode);
            }

            if (FileSplitInfo.IsOutputWhole(split, meshcode))
            {
                // 全体で分割するように設定されている場合
                ret.Add(string.Empty);
            }

            return ret;
        }
    }
}
