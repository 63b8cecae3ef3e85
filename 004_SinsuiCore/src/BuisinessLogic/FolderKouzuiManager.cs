/*
 * Manages a Kouzui folder whose direct subdirectories are water-system code folders. It builds one
 * child manager per accepted subdirectory, in sorted path order. It also reports the CSV types for
 * each output step, and the base-class flags can switch off simple tiles, contours or tiles.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.Common;
using SinsuiCore.Common.GlobalValue;

namespace SinsuiCore.BuisinessLogic
{
	/// <summary>
	/// 河川用水系フォルダマネージャ
	/// 
	/// 利用クラスはDataManagerFactoryを利用すること
	/// </summary>
	public class FolderKouzuiManager : FolderDataManager
	{
		// ==========================================================================
		//
		//     ファクトリメソッドから利用すること
		//
		// ==========================================================================
		
		/// <summary>
		/// コンストラクタ(継承クラスから呼ぶ)
		/// </summary>
		/// <param name="folderPath">フォルダパス</param>
		public FolderKouzuiManager(string folderPath) : base(folderPath)
		{
		}

		/// <summary>
		/// 対象フォルダかどうか
		/// </summary>
		/// <returns>対象であればtrue、対象でなければfalse</returns>
		public override bool IsTargetFolder()
		{
			return Constant.KouzuiFolder.IsMatch(FolderName);
		}

		/// <summary>
		/// 簡易タイル画像作成対象のCSVタイプを取得
		/// </summary>
		/// <returns>簡易タイル画像作成対象のCSVリスト</returns>
		public override CsvType[] GetSimpleTileCsvTypes()
		{
			// IsDisabledSimpleTile, IsDisabledContour and IsDisabledTile come from the base class.
			// When one is set, its method returns null instead of a list. Shape types have no such
			// flag.
			if (IsDisabledSimpleTile)
			{
				return null;
			}

			// Riskmap is included for simple tiles but not for contours or tiles.
			return new[] {
				// 演算済みのCSV（最大包絡<all>、全期間最大包絡<alltime>、リスク<riskmap>）
				CsvType.MaxAll,
				CsvType.MaxAllTime,
				CsvType.Riskmap,
			};
		}

		/// <summary>
		/// 面表示のCSVタイプを取得
		/// </summary>
		/// <returns>簡易タイル画像作成対象のCSVリスト</returns>
		public override CsvType[] GetContourCsvTypes()
		{
			if (IsDisabledContour)
			{
				return null;
			}

			return new[] {
				CsvType.MaxAll,
				CsvType.MaxAllTime,
			};
		}

		/// <summary>
		/// 矩形解析対象のCSVタイプを取得
		/// </summary>
		/// <returns>簡易タイル画像作成対象のCSVリスト</returns>
		public override CsvType[] GetShapeCsvTypes()
		{
			return new[] {
				CsvType.MaxAll,
				CsvType.MaxAllTime,
				CsvType.CaseDepth,
				CsvType.CaseTime,
				CsvType.Riskmap
			};
		}

		/// <summary>
		/// Tile画像作成対象のCSVタイプを取得
		/// </summary>
		/// <returns>簡易タイル画像作成対象のCSVリスト</returns>
		public override CsvType[] GetTileCsvTypes()
		{
			if (IsDisabledTile)
			{
				return null;
			}

			return new[] {
				// 演算済みのCSV（最大包絡<all>、全期間最大包絡<alltime>）
				CsvType.MaxAll,
				CsvType.MaxAllTime,
			};
		}

		/// <summary>
		/// サブフォルダのマネージャを作成する
		/// </summary>
		/// <returns>フォルダマネージャ一覧</returns>
		protected override List<DataManager> CreateSubManagers()
		{
			var retList = new List<DataManager>();

			// サブフォルダを順番に確認
			{
				// Only direct subdirectories are listed; deeper levels are left to the child
				// managers.
				var subDirs = Directory.GetDirectories(FolderPath, "*", SearchOption.TopDirectoryOnly);

				if (subDirs != null)
				{
					// Sorting the paths before creating managers makes the child order, and so the
					// processing order, independent of the order the file system returns.
					Array.Sort(subDirs);
					foreach (var path in subDirs)
					{
						var manager = DataManagerFactory.FolderSuikeiCodeManagerFactory(path);
						// A subdirectory whose created manager rejects its name is skipped without
						// error.
						if (manager != null && manager.IsTargetFolder())
						{
							retList.Add(manager);
						}
					}
				}
			}

			// Children share this CancelSource, so a cancellation reaches them too.
			retList.ForEach(m => { m.CancelSource = CancelSource; });

			return retList;
		}

		/// <summary>
		/// サブフォルダ構成説明を取得
		/// </summary>
		/// <returns>サブフォルダ構成説明</returns>
		protected override string GetSubFolderSample()
		{
			return "水系フォルダが正しいか確認してください。";
		}
	}
}
