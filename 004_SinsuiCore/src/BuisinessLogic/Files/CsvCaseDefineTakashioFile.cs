/*
 * Checks and reads a typhoon-case CSV with fixed rows first: course (name, mark, attribute),
 * landing (position, pressure, time), a max-data row and a data-count row. These are followed by
 * DataCount data rows, a course-data count, its header, and course-data rows to the end.
 * LoadDataFileNames reads the whole file and returns the max-data file name followed by one file
 * name per data row. During the format check, CheckFormatLine fills Header, Cases, DataCount and
 * two counters. Rows after the data rows are found by shifting the line number by DataCount, so
 * the data-count row must be handled before them. CheckFormatLines then compares the declared
 * course-data count with the rows counted.
 */
using System.Collections.Generic;
using System.IO;
using SinsuiCore.BuisinessLogic.Entities;
using SinsuiCore.BuisinessLogic.Files.Columns;
using SinsuiCore.BuisinessLogic.Files.Line;
using SinsuiCore.BuisinessLogic.Result;
using SinsuiCore.Common;
using SinsuiCore.Extensions;

namespace SinsuiCore.BuisinessLogic.Files
{
	/// <summary>
	/// 高潮災害事例ファイルCSVを扱うクラス
	/// </summary>
	public class CsvCaseDefineTakashioFile : CsvCaseDefineFile
	{
		/// <summary>
		/// ファイル名　高潮用
		/// </summary>
		public const string FileName = "TYPHOON_COURSE.CSV";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="filePath"></param>
		public CsvCaseDefineTakashioFile(string filePath) : base(filePath)
		{
			// LineNo 4 to 9 put the inherited rows after the course and landing rows, which are
			// defined with LineNoIdx 0 to 3.
			LineMaxDataHeader.LineInfo.LineNo = 4;
			LineMaxData.LineInfo.LineNo = 5;
			LineDataCountHeader.LineInfo.LineNo = 6;
			LineDataCount.LineInfo.LineNo = 7;
			LineDataHeader.LineInfo.LineNo = 8;
			LineData.LineInfo.LineNo = 9;

			// Header is created up front because SetHeaderCourse and SetHeaderLanding cast it and
			// write into it field by field, rather than replacing it.
			Header = new CaseDefineHeaderTakashioEntity();
		}

		/// <summary>
		/// 読み込みデータファイルのリストを取得する
		/// </summary>
		/// <returns>データファイル名のリスト</returns>
		public override List<string> LoadDataFileNames()
		{
			List<string> arr = new List<string>();

			// The encoding is checked first; a non-SJIS file throws before any line is read.
			if (!IsSJIS())
			{
				throw new SinsuiToolException { ErrorMessage = string.Format("ファイルがSJISではありません。[{0}]", FilePath) };
			}
			string[] lines = File.ReadAllLines(FilePath, Enc);

			//最大値データ行
			string maxDataFilePath = GetMaxDataFileName(lines);
			// The max-data file name is always the first entry, so a valid result holds dataCount
			// + 1 names.
			arr.Add(maxDataFilePath);

			//データ行数
			int dataCount = GetDataCount(lines);

			//台風コース数
			int lineNo = LineCourseDataCount.LineInfo.LineNo + dataCount - 1;
			string line = CsvFile.GetLine(lines, lineNo);
			if (line == null)
			{
				throw new SinsuiToolException { ErrorMessage = string.Format("コースデータ数の取得に失敗しました。[{0}]", FilePath) };
			}
			string[] cols = CsvFile.GetColumns(line);
			// A row with fewer columns than declared throws instead of indexing past the array.
			if (cols.Length < LineCourseDataCount.LineInfo.ColCount)
			{
				throw new SinsuiToolException { ErrorMessage = string.Format("コースデータ数の取得に失敗しました。[{0}]", FilePath) };
			}
			int courseDataCount;
			if (!int.TryParse(cols[LineCourseDataCount.Col.Count.ColumnNo], out courseDataCount))
			{
				throw new SinsuiToolException { ErrorMessage = string.Format("コースデータ数の取得に失敗しました。[{0}]", FilePath) };
			}

			//データ行
			int start = LineData.LineInfo.LineNo;
			int end = LineData.LineInfo.LineNo + dataCount;
			for (int i = start; i < end; i++)
			{
				line = CsvFile.GetLine(lines, i);
				if (line == null)
				{
					throw new SinsuiToolException { ErrorMessage = CsvFile.CreateErrorMessage(i, string.Empty, "浸水深データ行がありません。", FilePath) };
				}
				// A null result means the column is absent, while an empty string means it is
				// present but blank. Each case gets its own message.
				string col = CsvFile.GetColumn(line, LineData.Col.FileName.ColumnNo);
				if (col == null)
				{
					throw new SinsuiToolException { ErrorMessage = CsvFile.CreateErrorMessage(i, line, "浸水深データファイル列がありません。", FilePath) };
				}
				if (string.IsNullOrEmpty(col))
				{
					throw new SinsuiToolException { ErrorMessage = CsvFile.CreateErrorMessage(i, line, "浸水深データファイルが不正です。", FilePath) };
				}
				arr.Add(col);
			}
			//念のためチェック
			if (arr.Count - 1 != dataCount)
			{
				throw new SinsuiToolException { ErrorMessage = string.Format("浸水深データ数と浸水深データ行数が一致しません。[{0}]", FilePath) };
			}
			return arr;
		}
		#region 書式チェック
		/// <summary>
		/// コースデータ数
		/// </summary>
		private int CourseDataCount;

		/// <summary>
		/// コースデータ行数
		/// </summary>
		private int CourseDataLineCount;

		/// <summary>
		/// 書式チェック　ファイル単位
		/// </summary>
		/// <param name="reader">ストリーム</param>
		/// <returns>書式チェック結果</returns>
		protected override List<FormatCheckResultInfo> CheckFormatLines(StreamReader reader)
		{
			// CourseDataCount and CourseDataLineCount are filled as CheckFormatLine handles rows,
			// so they are compared only after the base pass.
			var result = base.CheckFormatLines(reader);

			//コースデータ数　＝　コースデータ行数チェック
			if (CourseDataCount != CourseDataLineCount)
			{
				// FormatCheckErrorCount is incremented even past 100, but results are added only
				// while it stays at or below 100.
				if (++FormatCheckErrorCount <= 100)
				{
					result.Add(new FormatCheckResultInfo(ResultCode.NG, "コースデータ数とコースデータ行数が一致しません。コースデータ数、コースデータ行のいずれかを修正してください。"));
				}
			}
			return result;
		}

		/// <summary>
		/// 台風コースヘッダー行定義
		/// </summary>
		private LineCourseHeaderDefine LineCourseHeader = new LineCourseHeaderDefine();

		/// <summary>
		/// 台風コース行定義
		/// </summary>
		private LineCourseDefine LineCourse = new LineCourseDefine();

		/// <summary>
		/// 上陸データヘッダー行定義
		/// </summary>
		private LineLandingHeaderDefine LineLandingHeader = new LineLandingHeaderDefine();

		/// <summary>
		/// 上陸データ行定義
		/// </summary>
		private LineLandingDefine LineLanding = new LineLandingDefine();

		/// <summary>
		/// コースデータ数ヘッダー行定義
		/// </summary>
		private LineCourseDataCountHeaderDefine LineCourseDataCountHeader = new LineCourseDataCountHeaderDefine();

		/// <summary>
		/// コースデータ数データ行定義
		/// </summary>
		private LineCourseDataCountDefine LineCourseDataCount = new LineCourseDataCountDefine();

		/// <summary>
		/// コースデータヘッダー行定義
		/// </summary>
		private LineCourseDataHeaderDefine LineCourseDataHeader = new LineCourseDataHeaderDefine();

		/// <summary>
		/// コースデータ行定義
		/// </summary>
		private LineCourseDataDefine LineCourseData = new LineCourseDataDefine();

		/// <summary>
		/// 書式チェック　行単位
		/// </summary>
		/// <param name="cols">行</param>
		/// <returns>書式チェック結果</returns>
		protected override List<FormatCheckResultInfo> CheckFormatLine(string[] cols)
		{
			// Fixed rows are matched by CurrentLineNo. Rows with values also convert them when
			// their column checks pass.
			if (CurrentLineNo == LineCourseHeader.LineInfo.LineNo)              //2行目
			{
				return CheckFormatLine(cols, LineCourseHeader.LineInfo.ColCount, LineCourseHeader.LineInfo.ColInfos);
			}
			else if (CurrentLineNo == LineCourse.LineInfo.LineNo)               //3行目
			{
				var result = CheckFormatLine(cols, LineCourse.LineInfo.ColCount, LineCourse.LineInfo.ColInfos);
				if (IsOK(result))
				{
					// SetHeaderCourse parses into Header only after the checks pass, so failed
					// rows leave those fields unset.
					SetHeaderCourse(cols, Header);
				}
				return result;
			}
			else if (CurrentLineNo == LineLandingHeader.LineInfo.LineNo)        //4行目
			{
				return CheckFormatLine(cols, LineLandingHeader.LineInfo.ColCount, LineLandingHeader.LineInfo.ColInfos);
			}
			else if (CurrentLineNo == LineLanding.LineInfo.LineNo)              //5行目
			{
				var result = CheckFormatLine(cols, LineLanding.LineInfo.ColCount, LineLanding.LineInfo.ColInfos);
				if (IsOK(result))
				{
					SetHeaderLanding(cols, Header);
				}
				return result;
			}
			else if (CurrentLineNo == LineMaxDataHeader.LineInfo.LineNo)        //6行目
			{
				return CheckFormatLine(cols, LineMaxDataHeader.LineInfo.ColCount, LineMaxDataHeader.LineInfo.ColInfos);
			}

			else if (CurrentLineNo == LineMaxData.LineInfo.LineNo)              //7行目
			{
				var result = CheckFormatLine(cols, LineMaxData.LineInfo.ColCount, LineMaxData.LineInfo.ColInfos);
				if (IsOK(result))
				{
					// The max-data row is converted like a data row and becomes the first entry in
					// Cases.
					Cases.Add(DataColsToEntity(cols));
				}
				return result;
			}
			else if (CurrentLineNo == LineDataCountHeader.LineInfo.LineNo)      //8行目
			{
				return CheckFormatLine(cols, LineDataCountHeader.LineInfo.ColCount, LineDataCountHeader.LineInfo.ColInfos);
			}
			else if (CurrentLineNo == LineDataCount.LineInfo.LineNo)            //9行目
			{
				var result = CheckFormatLine(cols, LineDataCount.LineInfo.ColCount, LineDataCount.LineInfo.ColInfos);
				if (IsOK(result))
				{
					// DataCount must be set here because every later row is located by subtracting
					// it.
					DataCount = int.Parse(cols[LineDataCount.Col.Count.ColumnNo]);
				}
				return result;
			}
			else if (CurrentLineNo == LineDataHeader.LineInfo.LineNo)           //10行目
			{
				return CheckFormatLine(cols, LineDataHeader.LineInfo.ColCount, LineDataHeader.LineInfo.ColInfos);
			}
			else
			{
				//データ行数を差し引いた行番号で判定する
				int checkLineNo = CurrentLineNo - DataCount + 1;
				if (checkLineNo <= LineData.LineInfo.LineNo)                              //11 - 10
				{
					var result = CheckFormatLine(cols, LineData.LineInfo.ColCount, LineData.LineInfo.ColInfos);
					if (IsOK(result))
					{
						Cases.Add(DataColsToEntity(cols));
					}
					// DataLineCount is incremented even for rows that fail the check.
					DataLineCount++;
					return result;
				}
				else if (checkLineNo == LineCourseDataCountHeader.LineInfo.LineNo)        //12 - 10
				{
					return CheckFormatLine(cols, LineCourseDataCountHeader.LineInfo.ColCount, LineCourseDataCountHeader.LineInfo.ColInfos);
				}
				else if (checkLineNo == LineCourseDataCount.LineInfo.LineNo)              //13 - 10
				{
					var result = CheckFormatLine(cols, LineCourseDataCount.LineInfo.ColCount, LineCourseDataCount.LineInfo.ColInfos);
					if (IsOK(result))
					{
						CourseDataCount = int.Parse(cols[LineCourseDataCount.Col.Count.ColumnNo]);
					}
					return result;
				}
				else if (checkLineNo == LineCourseDataHeader.LineInfo.LineNo)             //14 - 10
				{
					return CheckFormatLine(cols, LineCourseDataHeader.LineInfo.ColCount, LineCourseDataHeader.LineInfo.ColInfos);
				}
				//最後の方はコースデータ行
				else
				{
					// Course-data rows are only checked and counted; none is converted into an
					// entity.
					var result = CheckFormatLine(cols, LineCourseData.LineInfo.ColCount, LineCourseData.LineInfo.ColInfos);	
					// Counted whether or not the row passed, so CheckFormatLines compares the
					// declared count with the physical rows.
					CourseDataLineCount++;
					return result;
				}
			}
		}
		#endregion

		#region ヘッダー行を扱うメソッド

		/// <summary>
		/// ヘッダー情報（台風経路）
		/// </summary>
		/// <param name="cols"></param>
		/// <param name="header"></param>
		private void SetHeaderCourse(string[] cols, CaseDefineHeaderEntity header)
		{
			((header as CaseDefineHeaderTakashioEntity)).CourseName = cols[LineCourse.Col.CourseName.ColumnNo];
			((header as CaseDefineHeaderTakashioEntity)).CourseMark = cols[LineCourse.Col.CourseMark.ColumnNo];
			((header as CaseDefineHeaderTakashioEntity)).Attribute = (cols[LineCourse.Col.Attribute.ColumnNo]).ToEnum<TyphoonAttribute>();
		}

		/// <summary>
		/// ヘッダー情報（上陸）
		/// </summary>
		/// <param name="cols"></param>
		/// <param name="header"></param>
		private void SetHeaderLanding(string[] cols, CaseDefineHeaderEntity header)
		{
			((header as CaseDefineHeaderTakashioEntity)).LandingCoordinate = new MeshLib.Entity.CoordinateEntity
			{
				Lon = double.Parse(cols[LineLanding.Col.LandingLongitude.ColumnNo]),
				Lat = double.Parse(cols[LineLanding.Col.LandingLatitude.ColumnNo])
			};
			((header as CaseDefineHeaderTakashioEntity)).LandingPressure = int.Parse(cols[LineLanding.Col.LandingPressure.ColumnNo]);
			((header as CaseDefineHeaderTakashioEntity)).LandingTime = (LineLanding.Col.LandingTime as CsvColumnDateTime).Parse(cols[LineLanding.Col.LandingTime.ColumnNo]).Value;
		}
		#endregion

		#region CSVの行、列定義
		/// <summary>
		/// 台風コース　ヘッダー行定義
		/// </summary>
		private class LineCourseHeaderDefine : BaseLineDefine
		{
			public LineCourseHeaderDefine()
			{
				// The course header declares only a column count of 3.
				LineInfo = new CsvLine(LineNoIdx: 0, ColCount: 3);
			}
		}

		/// <summary>
		/// 台風コース　行定義
		/// </summary>
		private class LineCourseDefine : BaseLineDefine
		{
			public ColDefine Col = new ColDefine();

			public LineCourseDefine()
			{
				LineInfo = new CsvLine(LineNoIdx: 1, Cols: Col);
			}

			/// <summary>
			/// 台風コース　列コンテナ定義
			/// </summary>
			public class ColDefine : BaseColDefine
			{
				/// <summary>
				/// 台風コース　コース名
				/// </summary>
				public CsvColumn CourseName = new CsvColumnStr(ColNoIdx: 0, Chars_Min: 1, Chars_Max: 50, CanZen: true, CanHan: true, regex: null);

				/// <summary>
				/// 台風コース　コース符号
				/// </summary>
				public CsvColumn CourseMark = new CsvColumnDirection(ColNoIdx: 1);

				/// <summary>
				/// 台風コース　属性
				/// </summary>
				public CsvColumn Attribute = new CsvColumnCode(ColNoIdx: 2, Codes: new [] { 1.ToString(), 2.ToString(), 4.ToString() });
			}
		}

		/// <summary>
		/// 上陸データ　ヘッダー行定義
		/// </summary>
		private class LineLandingHeaderDefine : BaseLineDefine
		{
			public LineLandingHeaderDefine()
			{
				// The landing header declares only a column count of 4.
				LineInfo = new CsvLine(LineNoIdx: 2, ColCount: 4);
			}
		}

		/// <summary>
		/// 上陸データ　行定義
		/// </summary>
		private class LineLandingDefine : BaseLineDefine
		{
			public ColDefine Col = new ColDefine();

			public LineLandingDefine()
			{
				LineInfo = new CsvLine(LineNoIdx: 3, Cols: Col);
			}

			/// <summary>
			/// 上陸データ　列コンテナ定義
			/// </summary>
			public class ColDefine : BaseColDefine
			{
				/// <summary>
				/// 上陸データ　上陸経度
				/// </summary>
				public CsvColumn LandingLongitude = new CsvColumnLongitude(ColNoIdx: 0);

				/// <summary>
				/// 上陸データ　上陸緯度
				/// </summary>
				public CsvColumn LandingLatitude = new CsvColumnLatitude(ColNoIdx: 1);

				/// <summary>
				/// 上陸データ　上陸気圧
				/// </summary>
				public CsvColumn LandingPressure = new CsvColumnInt(ColNoIdx: 2, Int_Min: 1, Int_Max: null, Length_Min: 0, Length_Max: null);

				/// <summary>
				/// 上陸データ　上陸日時
				/// </summary>
				public CsvColumn LandingTime = new CsvColumnDateTime(ColNoIdx: 3, Is24: false);
			}
		}

		/// <summary>
		/// コースデータ数　ヘッダー行定義
		/// </summary>
		private class LineCourseDataCountHeaderDefine : BaseLineDefine
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public LineCourseDataCountHeaderDefine()
			{
				// LineNoIdx 10 to 13 are positions as if there were exactly one data row.
				// CheckFormatLine compares them with the line number shifted back by DataCount -
				// 1, and LoadDataFileNames applies the same shift.
				LineInfo = new CsvLine(LineNoIdx: 10, ColCount: 1);
			}
		}

		/// <summary>
		/// コースデータ数　データ行定義
		/// </summary>
		private class LineCourseDataCountDefine : BaseLineDefine
		{
			/// <summary>
			/// 列コンテナ
			/// </summary>
			public ColDefine Col = new ColDefine();

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public LineCourseDataCountDefine()
			{
				LineInfo = new CsvLine(LineNoIdx: 11, Cols: Col);
			}

			/// <summary>
			/// 列コンテナ定義
			/// </summary>
			public class ColDefine : BaseColDefine
			{
				/// <summary>
				/// コースデータ数　個数
				/// </summary>
				public CsvColumn Count = new CsvColumnInt(ColNoIdx: 0, Int_Min: 1, Int_Max: null, Length_Min: 1, Length_Max: null);
			}
		}

		/// <summary>
		/// コースデータ　ヘッダー行定義
		/// </summary>
		private class LineCourseDataHeaderDefine : BaseLineDefine
		{
			/// <summary>
			/// コンストラクタ
			/// </summary>
			public LineCourseDataHeaderDefine()
			{
				// The course-data header declares a column count of 5, matching the five columns
				// of each course-data row.
				LineInfo = new CsvLine(LineNoIdx: 12, ColCount: 5);
			}
		}

		/// <summary>
		/// コースデータ　行定義
		/// </summary>
		private class LineCourseDataDefine : BaseLineDefine
		{
			/// <summary>
			/// 列コンテナ
			/// </summary>
			public ColDefine Col = new ColDefine();

			/// <summary>
			/// コンストラクタ
			/// </summary>
			public LineCourseDataDefine()
			{
				// Index 13 is the first course-data row at the unshifted position, but
				// CheckFormatLine treats every row past index 12 as course data.
				LineInfo = new CsvLine(LineNoIdx: 13, Cols: Col);
			}

			/// <summary>
			/// コースデータ　列コンテナ定義
			/// </summary>
			public class ColDefine : BaseColDefine
			{
				/// <summary>
				/// コースデータ　台風予測時刻
				/// </summary>
				public CsvColumn Time = new CsvColumnDateTime(ColNoIdx: 0, Is24: false);

				/// <summary>
				/// コースデータ　経度
				/// </summary>
				public CsvColumn Longitude = new CsvColumnLongitude(ColNoIdx: 1);

				/// <summary>
				/// コースデータ　緯度
				/// </summary>
				public CsvColumn Latitude = new CsvColumnLatitude(ColNoIdx: 2);

				/// <summary>
				/// コースデータ　気圧
				/// </summary>
				public CsvColumn Pressure = new CsvColumnInt(ColNoIdx: 3, Int_Min: 1, Int_Max: null, Length_Min: 0, Length_Max: null);

				/// <summary>
				/// コースデータ　中心付近の最大風速
				/// </summary>
				public CsvColumn WindSpeed = new CsvColumnReal(ColNoIdx: 4, Int_Min: 1, Int_Max: null, Min: 0, Max: null);
			}
		}
		#endregion
	}
}
