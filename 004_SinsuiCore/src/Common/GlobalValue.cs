/*
 * Keeps a process-wide table of representative meshcodes, keyed by CSV type and then by
 * upper-cased case name. The table is a static property with no initializer, so
 * ClearRepresentMeshcode must run before AddRepresentMeshcode or HasMesh2; until then both would
 * dereference null. For each key, AddRepresentMeshcode keeps the meshcode with the highest
 * SplitCount seen so far. HasMesh2 tests the kept meshcodes with FileSplitInfo.IsNarrowMesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SinsuiCore.Utility;
namespace SinsuiCore.Common {
    /// <summary>
    /// 共有情報管理クラス
    /// </summary>
    public class GlobalValue {
        /// <summary>ケース名なしの場合のキー名</summary>
        private const string AnonymousCaseName = "";
        /// <summary>メッシュ代表値情報リスト</summary>
        private static Dictionary<CsvTypes, Dictionary<string, string>> RepresentMeshcode { get; set; }
        /// <summary>
        /// メッシュ代表値を登録する
        /// </summary>
        /// <param name="type">変換のCSV種類</param>
        /// <param name="meshcode">登録したいメッシュコード</param>
        public static void AddRepresentMeshcode(CsvTypes type, string meshcode) {
            // Every registration made without a case name shares the single AnonymousCaseName key.
            AddRepresentMeshcode(type, AnonymousCaseName, meshcode);
        }
        /// <summary>
        /// メッシュ代表値を登録する
        /// </summary>
        /// <param name="type">変換のCSV種類</param>
        /// <param name="casename">ケース名</param>
        /// <param name="meshcode">登録したいメッシュコード</param>
        public static void AddRepresentMeshcode(CsvTypes type, string casename, string meshcode) {
            // Case names that differ only in letter case share a key, e.g. "bp00001" and
            // "BP00001". A null casename throws here.
            var cn = casename.ToUpper(); //キー名は大文字のみ
            Dictionary<string, string> dic;
            if (RepresentMeshcode.ContainsKey(type)) {
                dic = RepresentMeshcode[type];
            } else {
                dic = new Dictionary<string, string>();
                RepresentMeshcode.Add(type, dic);
            }
            if (!dic.ContainsKey(cn)) {
                dic.Add(cn, meshcode);
            } else {
                var mc1 = new MeshLib.MeshCodeInfo(dic[cn]);
                var mc2 = new MeshLib.MeshCodeInfo(meshcode);
                // Equal or lower split counts keep the earlier meshcode. For example, a stored
                // code with SplitCount 1 is replaced by one with SplitCount 2, but not the other
                // way round.
                if (mc1.SplitCount < mc2.SplitCount) dic[cn] = meshcode;
            }
        }
        /// <summary>
        /// メッシュコード情報をクリアする
        /// </summary>
        public static void ClearRepresentMeshcode() {
            RepresentMeshcode = new Dictionary<CsvTypes, Dictionary<string, string>>();
        }

        /// <summary>
        /// 狭域メッシュ以外のデータを含むかどうか
        /// </summary>
        /// <param name="types">検査対象CSVリスト</param>
        /// <returns>True：狭域メッシュ以外のデータを含む、False：含まない</returns>
        public static bool HasMesh2(CsvTypes[] types) {
            // Returns true as soon as any kept meshcode of a listed type is not narrow. Types
            // never registered are skipped, and an empty array gives false.
            if (types == null) return false;
            foreach (var t in types) {
                if (RepresentMeshcode.ContainsKey(t)) {
                    if (RepresentMeshcode[t].Values.Any(m => !FileSplitInfo.IsNarrowMesh(m))) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 変換予定のCSVの種類リスト
        /// </summary>
        public enum CsvTypes {
            None = -1, //どれでもない
            DepthSpeed = 0,//水深と流速

            Time = 1, //津波到達時間
            Maxall = 2, //最大水位
            MaxallTime = 3, //最大水位到達時間
            Dzone = 4, //危険区域

        }
    }
}
