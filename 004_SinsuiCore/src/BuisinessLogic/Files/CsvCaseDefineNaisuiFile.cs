/*
 * Checks a CSV whose opening rows give a rectangle (bottom-left and top-right longitude/latitude).
 * The rows after it are handled by the inherited max-data, count and data-row logic.
 * CheckFormatLine picks a row definition by CurrentLineNo. When the coordinate row passes its
 * column checks, it is parsed into a CaseDefineHeaderNaisuiEntity, cross-checked so that top-right
 * exceeds bottom-left on both axes, and stored in Header. All other rows go to the inherited
 * data-row check.
 */
using System.Collections.Generic;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using MeshLib.Entity;

namespace SinsuiCore.BuisinessLogic.Files
{
	/// <summary>
	/// 内水災害事例ファイルCSVを扱うクラス
	/// </summary>
	public class CsvCaseDefineNaisuiFile : CsvCaseDefineFile
	{
		/// <summary>
		/// ファイル名　内水用
		/// </summary>
		public const string FileName = "AREA.CSV";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="filePath"></param>
		public CsvCaseDefineNaisuiFile(string filePath): base (filePath)
		{
			// LineNo values 2 to 7 place the inherited max-data, count and data rows below the
			// coordinate header and coordinate rows, which are defined with LineNoIdx 0 and 1.
			LineMaxDataHeader.LineInfo.LineNo = 2;
			LineMaxData.LineInfo.LineNo = 3;
			LineDataCountHeader.LineInfo.LineNo = 4;
			LineDataCount.LineInfo.LineNo = 5;
			LineDataHeader.LineInfo.LineNo = 6;
			LineData.LineInfo.LineNo = 7;
		}

		/// <summary>
		/// 想定範囲ヘッダー行定義
		/// </summary>
		private LineCoordinateHeaderDefine LineCoordinateHeader = new LineCoordinateHeaderDefine();

		/// <summary>
		/// 想定範囲行定義
		/// </summary>
		private LineCoordinateDefine LineCoordinate = new LineCoordinateDefine();

		/// <summary>
		/// 書式チェック　行単位
		/// </summary>
		/// <param name="cols">行</param>
		/// <returns>書式チェック結果</returns>
		protected override List<FormatCheckResultInfo> CheckFormatLine(string[] cols)
		{
			// The coordinate header only gets a column-count check, and the coordinate row also
			// gets a cross-check between corners. Every row that matches neither goes to
			// CheckFormatDataLine.
			if (CurrentLineNo == LineCoordinateHeader.LineInfo.LineNo)		//2行目
			{
				return CheckFormatLine(cols, LineCoordinateHeader.LineInfo.ColCount, LineCoordinateHeader.LineInfo.ColInfos);
			}
			else if (CurrentLineNo == LineCoordinate.LineInfo.LineNo)		//3行目
			{
				//書式チェック
				var result = CheckFormatLine(cols, LineCoordinate.LineInfo.ColCount, LineCoordinate.LineInfo.ColInfos);
				// The entity is built only when the column checks passed, so rows that already
				// failed are never run through double.Parse.
				if (IsOK(result))
				{
					// ColsToHeaderEntity always builds a CaseDefineHeaderNaisuiEntity, so this
					// cast does not produce null.
					var entity = ColsToHeaderEntity(cols) as CaseDefineHeaderNaisuiEntity;
					//相互チェック
					if (entity.BottomLeftCoordinate.Lon >= entity.TopRightCoordinate.Lon)
					{
						// The comparison is strict, so equal values such as 139.5 and 139.5 are
						// rejected too. The error is attached to the top-right longitude column.
						result.Add(new FormatCheckResultInfo(ResultCode.NG, "想定範囲右上_経度 は 想定範囲左下_経度 より大きい値を入力してください。", CurrentLineNo, string.Empty, LineCoordinate.Col.TopRightLongitude.ColumnNo));
					}
					if (entity.BottomLeftCoordinate.Lat >= entity.TopRightCoordinate.Lat)
					{
						// This runs independently of the longitude test, so one row can yield two
						// errors.
						result.Add(new FormatCheckResultInfo(ResultCode.NG, "想定範囲右上_緯度 は 想定範囲左下_緯度 より大きい値を入力してください。", CurrentLineNo, string.Empty, LineCoordinate.Col.TopRightLatitude.ColumnNo));
					}
					// Header is replaced whenever the column checks passed, including when a
					// cross-check error was just added above.
					Header = entity;
				}
				return result;
			}
			else			//データ行
			{
				return CheckFormatDataLine(cols);
			}
		}

		/// <summary>
		/// 行をヘッダーEntityに変換
		/// </summary>
		/// <param name="cols">行</param>
		/// <returns></returns>
		private CaseDefineHeaderEntity ColsToHeaderEntity(string[] cols)
		{
			// Each corner value is read at its column definition's ColumnNo (0 to 3), and
			// double.Parse(string) uses the current culture's number format.
			return new CaseDefineHeaderNaisuiEntity
			{
				BottomLeftCoordinate = new CoordinateEntity
				{
					Lon = double.Parse(cols[LineCoordinate.Col.BottomLeftLongitude.ColumnNo]),
					Lat = double.Parse(cols[LineCoordinate.Col.BottomLeftLatitude.ColumnNo])
				},
				TopRightCoordinate = new CoordinateEntity
				{
					Lon = double.Parse(cols[LineCoordinate.Col.TopRightLongitude.ColumnNo]),
					Lat = double.Parse(cols[LineCoordinate.Col.TopRightLatitude.ColumnNo])
				}
			};
		}

		/// <summary>
		/// ヘッダー行（想定範囲） 定義
		/// </summary>
		private class LineCoordinateHeaderDefine : BaseLineDefine
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public LineCoordinateHeaderDefine()
			{
				// The header row declares only a column count of 4, with no per-column rules.
				LineInfo = new CsvLine(LineNoIdx: 0, ColCount: 4);
			}
		}

		/// <summary>
		/// 行（想定範囲） 定義
		/// </summary>
		private class LineCoordinateDefine : BaseLineDefine
		{
			/// <summary>
			/// 列コンテナ
			/// </summary>
			public ColDefine Col = new ColDefine();

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public LineCoordinateDefine()
			{
				// Passing Col makes the row's column rules the four longitude/latitude definitions
				// below.
				LineInfo = new CsvLine(LineNoIdx: 1, Cols: Col);
			}

			/// <summary>
			/// 列コンテナ定義
			/// </summary>
			public class ColDefine : BaseColDefine
			{
				/// <summary>
				/// 想定範囲左下_経度
				/// </summary>
				public CsvColumn BottomLeftLongitude = new CsvColumnLongitude(ColNoIdx: 0);

				/// <summary>
				/// 想定範囲左下_緯度
				/// </summary>
				public CsvColumn BottomLeftLatitude = new CsvColumnLatitude(ColNoIdx: 1);

				/// <summary>
				/// 想定範囲右上_経度
				/// </summary>
				public CsvColumn TopRightLongitude = new CsvColumnLongitude(ColNoIdx: 2);

				/// <summary>
				/// 想定範囲右上_緯度
				/// </summary>
				public CsvColumn TopRightLatitude = new CsvColumnLatitude(ColNoIdx: 3);

				/// <summary>
				/// コンストラクタ
				/// </summary>
				public ColDefine()
				{
				}
			}
		}
	}
}
