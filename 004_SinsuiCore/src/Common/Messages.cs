/*
 * Holds the user-facing status and error texts and the tool's own exception type. Constants ending
 * in [{0}] take one argument through string.Format, namely the folder or file the message names.
 * SinsuiToolException carries its text in the settable ErrorMessage property, not through a
 * constructor, so the base Exception.Message is not set from it.
 */
using System;
namespace SinsuiCore.Common {
    /// <summary>
    /// 洪水浸水エラーメッセージ定義クラス
    /// </summary>
    class Messages {
        /// <summary>
        /// These are plain texts with no placeholder, unlike the bracketed messages below.
        /// </summary>
        public const string ErrorOccurred = "エラーが発生しました。";
        public const string FolderOk = "対応しているファイル／フォルダ構成です。";
        public const string FolderNg = "対応していないファイル／フォルダ構成です。";
        /// <summary>フォルダが存在しません。[0]</summary>
        public const string FolderNotExist = "フォルダが存在しません。[{0}]";
        /// <summary>確率規模フォルダが存在しません。</summary>
        public const string ScaleFolderNotExist = "確率規模フォルダが存在しません。";
        /// <summary>配下に水系フォルダが存在しません。[0]</summary>
        public const string SubSuikeiFolderNotExist = "配下に水系フォルダが存在しません。[{0}]";
        /// <summary>配下に組織フォルダが存在しません。[0]</summary>
        public const string SubOfficeFolderNotExist = "配下に組織フォルダが存在しません。[{0}]";
        /// <summary>配下に確率規模フォルダが存在しません。[0]</summary>
        public const string SubScaleFolderNotExist = "配下に確率規模フォルダが存在しません。[{0}]";
        /// <summary>配下に水系フォルダが存在しません。[0]</summary>
        public const string SubKasenFolderNotExist = "配下に水系フォルダが存在しません。[{0}]";

        /// <summary>ファイルが存在しません。[0]</summary>
        public const string FileNotExist = "ファイルが存在しません。[{0}]";
        /// <summary>全体管理用インデックスファイルが存在しません。[0]</summary>
        public const string IndexFileNotExist = "全体管理用インデックスファイルが存在しません。[{0}]";
        /// <summary>メタデータファイルが存在しません。[0]</summary>
        public const string MetaFileNotExist = "メタデータファイルが存在しません。[{0}]";
        /// <summary>配下にファイルが1つも存在しません。[0]</summary>
        public const string SubFileNotExist = "配下にファイルが1つも存在しません。[{0}]";
        /// <summary>ファイルがSJISではありません。[0]</summary>
        public const string FileNotSJIS = "ファイルがSJISではありません。[{0}]";
        
    }
    /// <summary>
    /// 浸水想定独自例外クラス
    /// </summary>
    class SinsuiToolException : Exception {
        /// <summary>エラーメッセージ</summary>
        public string ErrorMessage { get; set; }
    }
}
