using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using SinsuiCore.BuisinessLogic.Entities;
using LegendLib;
using SinsuiCore.Config;

namespace SinsuiCore.BuisinessLogic.Files
{
    /// <summary>
    /// Keeps a gzip-compressed record of input files that passed the format check, and for each one
    /// the outputs converted from it, so unchanged inputs and outputs can be skipped on the next
    /// run. Records are keyed by file name, check version, length and last write time.
    /// </summary>
    public class BinToolCheckedInfoFile
    {
        /// <summary>
        /// Names are stored as fixed 64-byte Shift_JIS fields, so reading and writing must use the
        /// same code page or stored names will not match.
        /// </summary>
        private static readonly Encoding Enc = Encoding.GetEncoding(932); //Shift_JISで読み書きする
        /// <summary>
        /// Read discards a whole file whose leading version differs, so bump this whenever the
        /// record layout changes.
        /// </summary>
        public const int BinVersion = 2;

        private const string FileName = "check_ok";
        /// <summary>
        /// Fixed width of every stored name field. Names shorter than this are padded with zero
        /// bytes, and the padding is trimmed when read back.
        /// </summary>
        private const int NameSize = 64;

        public string FilePath { get; private set; }
        private string FolderPath;
        private List<ToolCheckedInfoEntity> CheckedInfos = new List<ToolCheckedInfoEntity>();
        /// <summary>
        /// Set whenever the in-memory records differ from the file. Write and IsWritable do nothing
        /// while it is false.
        /// </summary>
        private bool AddInfo;

        public BinToolCheckedInfoFile(string folderPath)
        {
            FolderPath = folderPath;
            FilePath = Path.Combine(FolderPath, FileName);
            Read();
        }

        /// <summary>
        /// Loads every record, or none at all. A missing file or a version mismatch leaves the list
        /// empty, and any read error clears whatever was loaded so far.
        /// </summary>
        private void Read()
        {
            //ファイルなければ何もしない
            if (!File.Exists(FilePath))
            {
                return;
            }

            try
            {
                using (FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                using (GZipStream gz = new GZipStream(fs, CompressionMode.Decompress))
                {
                    //バージョンが違っていたら何もしない
                    if (ReadInt(gz) != BinVersion)
                    {
                        return;
                    }

                    int checkedCount = ReadInt(gz);
                    for (int i = 0; i < checkedCount; i++)
                    {
                        string fileName = ReadName(gz);
                        int fileVersion = ReadInt(gz);
                        long fileLength = ReadLong(gz);
                        long fileLastWrite = ReadLong(gz);

                        ToolCheckedInfoEntity checkedEntity = new ToolCheckedInfoEntity(fileName, fileVersion, fileLength, fileLastWrite);

                        // Field order here must mirror Write exactly: type, version, legend list,
                        // folder, then output files.
                        int convertedCount = ReadInt(gz);
                        for (int j = 0; j < convertedCount; j++)
                        {
                            ToolConvertedType convertedType = (ToolConvertedType)Enum.ToObject(typeof(ToolConvertedType), ReadInt(gz));
                            int convertedVersion = ReadInt(gz);
                            int legendCount = ReadInt(gz);
                            List<ToolConvertedFileEntity> legends = new List<ToolConvertedFileEntity>();
                            for (int k = 0; k < legendCount; k++)
                            {
                                string legendName = ReadName(gz);
                                long legendLength = ReadLong(gz);
                                long legendLastWrite = ReadLong(gz);

                                // Zero-filled legend slots come back as empty names and are
                                // dropped, so the legend count can shrink after a round trip.
                                if (!string.IsNullOrEmpty(legendName))
                                {
                                    legends.Add(new ToolConvertedFileEntity(legendName, legendLength, legendLastWrite));
                                }
                            }
                            string folderPath = ReadName(gz);
                            ToolConvertedInfoEntity convertedEntity = new ToolConvertedInfoEntity(convertedType, folderPath, convertedVersion, legends);

                            int fileCount = ReadInt(gz);
                            for (int k = 0; k < fileCount; k++)
                            {
                                string outputName = ReadName(gz);
                                long outputLength = ReadLong(gz);
                                long outputLastWrite = ReadLong(gz);

                                convertedEntity.Files.Add(new ToolConvertedFileEntity(outputName, outputLength, outputLastWrite));
                            }

                            checkedEntity.ConvertedInfos.Add(convertedEntity);
                        }

                        CheckedInfos.Add(checkedEntity);
                    }
                }
            }
            catch (Exception)
            {
                // A partly read list would pair records with the wrong files, so a corrupt file is
                // treated as if no records existed.
                CheckedInfos.Clear();
            }
        }

        private int ReadInt(GZipStream gz)
        {
            byte[] bytes = new byte[sizeof(int)];
            // A short read at end of stream leaves the rest of the buffer zero, so truncated data
            // yields zeros instead of an error. The same applies to ReadLong and ReadName.
            gz.Read(bytes, 0, bytes.Length);
            return BitConverter.ToInt32(bytes, 0);
        }

        private long ReadLong(GZipStream gz)
        {
            byte[] bytes = new byte[sizeof(long)];
            gz.Read(bytes, 0, bytes.Length);
            return BitConverter.ToInt64(bytes, 0);
        }

        private string ReadName(GZipStream gz)
        {
            byte[] bytes = new byte[NameSize];
            gz.Read(bytes, 0, bytes.Length);
            // Trailing NULs are the padding added by WriteName.
            return Enc.GetString(bytes).TrimEnd(new char[] { '\0' });
        }

        public bool IsWritable()
        {
            // With nothing new to save, the file never needs writing, so it reports writable
            // without touching disk.
            if (!AddInfo)
            {
                return true;
            }

            return Utility.Util.IsWritable(Path.Combine(FolderPath, FileName));
        }

        /// <summary>
        /// Saves only when something changed. An empty record list deletes the file, so a stale
        /// file is not reloaded later.
        /// </summary>
        public void Write()
        {
            //書出す必要がなかったら
            if (!AddInfo)
            {
                return;
            }

            //一つもなかったら
            if (CheckedInfos.Count == 0)
            {
                //ファイルがあったら消す
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }

                return;
            }

            // FileMode.Create truncates any old file, so the stream holds only the new records.
            using (FileStream fs = new FileStream(FilePath, FileMode.Create))
            using (GZipStream gz = new GZipStream(fs, CompressionLevel.Fastest))
            {
                WriteInt(gz, BinVersion);

                WriteInt(gz, CheckedInfos.Count);
                foreach (ToolCheckedInfoEntity checkedEntity in CheckedInfos)
                {
                    WriteName(gz, checkedEntity.FileName);
                    WriteInt(gz, checkedEntity.Version);
                    WriteLong(gz, checkedEntity.Length);
                    WriteLong(gz, checkedEntity.LastWrite);

                    WriteInt(gz, checkedEntity.ConvertedInfos.Count);
                    foreach (ToolConvertedInfoEntity convertedEntity in checkedEntity.ConvertedInfos)
                    {
                        WriteInt(gz, (int)convertedEntity.Type);
                        WriteInt(gz, convertedEntity.Version);

                        WriteInt(gz, convertedEntity.Legends.Count);
                        foreach (ToolConvertedFileEntity legendEntity in convertedEntity.Legends)
                        {
                            WriteName(gz, legendEntity.FileName);
                            WriteLong(gz, legendEntity.Length);
                            WriteLong(gz, legendEntity.LastWrite);
                        }

                        WriteName(gz, convertedEntity.FolderPath);
                        WriteInt(gz, convertedEntity.Files.Count);
                        foreach (ToolConvertedFileEntity outputEntity in convertedEntity.Files)
                        {
                            WriteName(gz, outputEntity.FileName);
                            WriteLong(gz, outputEntity.Length);
                            WriteLong(gz, outputEntity.LastWrite);
                        }
                    }
                }
            }

            // Cleared only after a full write. If an exception escapes, the flag stays set and the
            // next Write tries again.
            AddInfo = false;
        }

        private void WriteInt(GZipStream gz, int value)
        {
            gz.Write(BitConverter.GetBytes(value), 0, sizeof(int));
        }

        private void WriteLong(GZipStream gz, long value)
        {
            gz.Write(BitConverter.GetBytes(value), 0, sizeof(long));
        }

        private void WriteName(GZipStream gz, string value)
        {
            byte[] nameBytes = Enc.GetBytes(value);
            byte[] bytes = new byte[NameSize];
            // Array.Copy throws when an encoded name is longer than 64 bytes, so a name that long
            // cannot be saved.
            Array.Copy(nameBytes, bytes, nameBytes.Length);
            gz.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Returns the stored record for the file only if version, length and last write time all
        /// still match. A record that no longer matches is removed, and the removal is marked for
        /// saving.
        /// </summary>
        private ToolCheckedInfoEntity GetLastCheckOK(string filePath, int version)
        {
            int count = CheckedInfos.Count;
            if (count == 0)
            {
                return null;
            }

            // The entity is built from the path and version, and its Length and LastWrite are
            // compared with the stored values.
            ToolCheckedInfoEntity target = new ToolCheckedInfoEntity(filePath, version);
            for (int i = 0; i < count; i++)
            {
                ToolCheckedInfoEntity checkedInfo = CheckedInfos[i];
                if (checkedInfo.FileName.Equals(target.FileName))
                {
                    //ファイルに変更があれば削除
                    if (checkedInfo.Version != target.Version ||
                        checkedInfo.Length != target.Length ||
                        checkedInfo.LastWrite != target.LastWrite)
                    {
                        // Returning right after RemoveAt keeps the loop index valid.
                        CheckedInfos.RemoveAt(i);
                        AddInfo = true;
                        return null;
                    }

                    return checkedInfo;
                }
            }

            return null;
        }

        public bool IsLastCheckOK(string filePath, int version)
        {
            return GetLastCheckOK(filePath, version) != null;
        }

        /// <summary>
        /// チェックOKを追加する
        /// </summary>
        /// <param name="filePath">チェックOKのファイルパス</param>
        /// <param name="version">形式チェックのバージョン</param>
        public void AddCheckOK(string filePath, int version)
        {
            CheckedInfos.Add(new ToolCheckedInfoEntity(filePath, version));
            AddInfo = true;
        }

        /// <summary>
        /// True only when every stored legend still matches the configured legend CSV, with the
        /// same file name, length and last write time. For the two flood-depth legends, the
        /// currently selected type must also match.
        /// </summary>
        private bool IsLastLegendsOK(List<ToolConvertedFileEntity> legends)
        {
            int count = 0;
            foreach (ToolConvertedFileEntity legend in legends)
            {
                foreach (KeyValuePair<LegendType, string> sinsuiLegend in SinsuiConfig.Instance.LegendCsvPaths)
                {
                    //該当ファイル発見
                    if (Path.GetFileName(sinsuiLegend.Value).Equals(legend.FileName))
                    {
                        //ファイル存在しなかったら

                        if (!File.Exists(sinsuiLegend.Value))
                        {
                            // Each break leaves that legend uncounted, so the final count check
                            // fails. A legend with no configured match is also left uncounted.
                            break;
                        }
                        //ファイルに変更があったら
                        FileInfo fi = new FileInfo(sinsuiLegend.Value);
                        if (fi.Length != legend.Length)
                        {
                            break;
                        }
                        if (fi.LastWriteTime.ToBinary() != legend.LastWrite)
                        {
                            break;
                        }

                        //氾濫深図例がどちらもOK
                        if (legend.FileName.Equals(Path.GetFileName(SinsuiConfig.Instance.LegendCsvPaths[LegendType.FloodDepth2005])))
                        {
                            // A legend made for the 2005 depth scale is stale once the 2015 scale
                            // is selected, even if the file is unchanged, and the reverse holds
                            // below.
                            if (SinsuiConfig.Instance.FloodDepthLegendType != LegendType.FloodDepth2005)
                            {
                                break;
                            }
                            count++;
                            break;
                        }
                        if (legend.FileName.Equals(Path.GetFileName(SinsuiConfig.Instance.LegendCsvPaths[LegendType.FloodDepth2015])))
                        {
                            if (SinsuiConfig.Instance.FloodDepthLegendType != LegendType.FloodDepth2015)
                            {
                                break;
                            }
                            count++;
                            break;
                        }

                        count++;
                        break;
                    }
                }
            }

            // For example, two stored legends with only one still valid gives a count of 1 against
            // 2, so the whole conversion is treated as stale.
            return (count == legends.Count);
        }

        /// <summary>
        /// Returns the absolute paths of outputs recorded for this conversion type, or an empty
        /// list if any check fails. On failure the stale conversion entry is dropped so it gets
        /// rebuilt.
        /// </summary>
        public List<string> GetLastConvertOK(string checkFilePath, int checkVersion, ToolConvertedType convertType, int convertVersion)
        {
            List<string> files = new List<string>();

            ToolCheckedInfoEntity checkedInfo = GetLastCheckOK(checkFilePath, checkVersion);
            if (checkedInfo == null || checkedInfo.ConvertedInfos.Count == 0)
            {
                return new List<string>();
            }

            int count = checkedInfo.ConvertedInfos.Count;
            for (int i = 0; i < count; i++)
            {
                ToolConvertedInfoEntity convertedInfo = checkedInfo.ConvertedInfos[i];
                //該当変換形式を発見した場合
                if (convertedInfo.Type == convertType)
                {
                    //バージョンが違っていたら削除
                    if (convertedInfo.Version != convertVersion)
                    {
                        // RemoveAt here is always followed by a return, so the loop never runs on
                        // with a shifted index.
                        checkedInfo.ConvertedInfos.RemoveAt(i);
                        AddInfo = true;
                        return new List<string>();
                    }

                    //凡例ファイルに変更があれば削除
                    if (!IsLastLegendsOK(convertedInfo.Legends))
                    {
                        checkedInfo.ConvertedInfos.RemoveAt(i);
                        AddInfo = true;
                        return new List<string>();
                    }

                    //ファイルに変更があれば削除
                    foreach (ToolConvertedFileEntity fileInfo in convertedInfo.Files)
                    {
                        // Stored output paths are relative to the conversion folder, which is
                        // itself relative to the record folder.
                        string filePath = Path.Combine(FolderPath, convertedInfo.FolderPath, fileInfo.FileName);
                        //ファイル存在しなかったら
                        if (!File.Exists(filePath))
                        {
                            checkedInfo.ConvertedInfos.RemoveAt(i);
                            AddInfo = true;
                            return new List<string>();
                        }
                        //ファイルに変更があったら
                        FileInfo fi = new FileInfo(filePath);
                        if (fi.Length != fileInfo.Length || fi.LastWriteTime.ToBinary() != fileInfo.LastWrite)
                        {
                            checkedInfo.ConvertedInfos.RemoveAt(i);
                            AddInfo = true;
                            return new List<string>();
                        }

                        files.Add(filePath);
                    }

                    // Only the first entry of the matching type is checked. AddConvertOK keeps at
                    // most one per type.
                    break;
                }
            }

            return files;
        }

        /// <summary>
        /// 変換済みかつ前回変更がないかを確認
        /// </summary>
        public List<string> GetLastConvertOK(
            string checkFilePath, int checkVersion, ToolConvertedType convertType, int convertVersion,
            Utility.FileSplitInfo.FileSplit outputMode, string representMeshcode)
        {
            List<string> files = new List<string>();

            ToolConvertedType convertSplitType;
            switch (convertType)
            {
                case ToolConvertedType.Contour:
                    {
                        convertSplitType = ToolConvertedType.ContourSplit;
                        break;
                    }
                case ToolConvertedType.Shape:
                    {
                        convertSplitType = ToolConvertedType.ShapeSplit;
                        break;
                    }
                case ToolConvertedType.ContourShape:
                    {
                        convertSplitType = ToolConvertedType.ContourShapeSplit;
                        break;
                    }
                default:
                    {
                        // Types with no split counterpart are never reported as converted.
                        return new List<string>();
                    }
            }

            //狭域図の場合３次メッシュぐくりで確認する
            Utility.FileSplitInfo.FileSplit splitMode = outputMode;
            if ((outputMode == Utility.FileSplitInfo.FileSplit.Both ||
                outputMode == Utility.FileSplitInfo.FileSplit.Whole ||
                outputMode == Utility.FileSplitInfo.FileSplit.Mesh2) &&
                Utility.FileSplitInfo.IsNarrowMesh(representMeshcode))
            {
                // A narrow-area mesh is always cached as per-mesh split output, so whole and both
                // modes fall back to the split lookup.
                splitMode = Utility.FileSplitInfo.FileSplit.Mesh3;
            }

            //変換済みかつ前回変更がないか
            if (splitMode == Utility.FileSplitInfo.FileSplit.Both)
            {
                List<string> wholeFiles = GetLastConvertOK(checkFilePath, checkVersion, convertType, convertVersion);
                List<string> splitFiles = GetLastConvertOK(checkFilePath, checkVersion, convertSplitType, convertVersion);
                // With both mode, an empty result from either part means the caller must convert
                // again, so no partial list is returned.
                if (wholeFiles.Count > 0 && splitFiles.Count > 0)
                {
                    files.AddRange(wholeFiles);
                    files.AddRange(splitFiles);
                }
            }
            else if (splitMode == Utility.FileSplitInfo.FileSplit.Whole)
            {
                List<string> wholeFiles = GetLastConvertOK(checkFilePath, checkVersion, convertType, convertVersion);
                if (wholeFiles.Count > 0)
                {
                    files.AddRange(wholeFiles);
                }
            }
            else
            {
                List<string> splitFiles = GetLastConvertOK(checkFilePath, checkVersion, convertSplitType, convertVersion);
                if (splitFiles.Count > 0)
                {
                    files.AddRange(splitFiles);
                }
            }

            return files;
        }

        public bool IsLastConvertOK(string checkFilePath, int checkVersion, ToolConvertedType convertType, int convertVersion)
        {
            List<string> files = GetLastConvertOK(checkFilePath, checkVersion, convertType, convertVersion);
            return files != null && files.Count > 0;
        }

        /// <summary>
        /// Records a conversion, replacing any earlier entry of the same type. All files are
        /// assumed to share the folder of the first file.
        /// </summary>
        public void AddConvertOK(string checkFilePath, int checkVersion, ToolConvertedType convertType, int convertVersion, List<string> files, params string[] legends)
        {
            if (files.Count == 0)
            {
                return;
            }

            ToolCheckedInfoEntity checkedInfo = GetLastCheckOK(checkFilePath, checkVersion);
            if (checkedInfo == null)
            {
                CheckedInfos.Add(new ToolCheckedInfoEntity(checkFilePath, checkVersion));
                checkedInfo = CheckedInfos.Last();
            }

            // GetDirectoryName returns null for a root path, and then nothing is recorded.
            string filesFolder = Path.GetDirectoryName(files.First());
            if (filesFolder == null)
            {
                return;
            }
            string relPath = string.Empty;
            // This prefix test is case-sensitive and does not require a separator boundary, so a
            // folder whose name only starts with FolderPath is also treated as inside it.
            if (filesFolder.IndexOf(FolderPath) == 0)
            {
                //フォルダ+Sep以下を取得
                relPath = filesFolder.Substring(FolderPath.Length + 1);
            }
            else
            {
                string[] _parent = FolderPath.Split(Path.DirectorySeparatorChar);
                string[] _child = filesFolder.Split(Path.DirectorySeparatorChar);
                int differentIndex = -1;
                for (int i = 0, min = Math.Min(_parent.Length, _child.Length); i < min; i++)
                {
                    if (!_parent[i].Equals(_child[i]))
                    {
                        differentIndex = i;
                        break;
                    }
                }

                // For example, FolderPath C:\a\b with outputs in C:\a\c differ at index 2, giving
                // ..\c.
                for (int i = 0, min = _parent.Length - differentIndex; i < min; i++)
                {
                    relPath = Path.Combine(relPath, "..");
                }
                for (int i = differentIndex; i < _child.Length; i++)
                {
                    relPath = Path.Combine(relPath, _child[i]);
                }
            }

            //同じ変換形式の情報が残っていたら削除しておく
            int convertedInfoCount = checkedInfo.ConvertedInfos.Count;
            for (int i = 0; i < convertedInfoCount; i++)
            {
                if (checkedInfo.ConvertedInfos[i].Type == convertType)
                {
                    checkedInfo.ConvertedInfos.RemoveAt(i);
                    convertedInfoCount--;
                    break;
                }
            }
            //凡例を含んでいるものが残っていたら削除
            if (convertType == ToolConvertedType.Contour ||
                convertType == ToolConvertedType.ContourSplit)
            {
                // A contour conversion makes the matching contour-shape entry stale, so that entry
                // is dropped too.
                ToolConvertedType rmConvertType = (convertType == ToolConvertedType.Contour ? ToolConvertedType.ContourShape : ToolConvertedType.ContourShapeSplit);
                for (int i = 0; i < convertedInfoCount; i++)
                {
                    if (checkedInfo.ConvertedInfos[i].Type == rmConvertType)
                    {
                        checkedInfo.ConvertedInfos.RemoveAt(i);
                        convertedInfoCount--;
                        break;
                    }
                }
            }

            ToolConvertedInfoEntity convertedInfo = new ToolConvertedInfoEntity(convertType, relPath, convertVersion, legends);

            //ファイルパスを相対パスに変更
            string dirPath = Path.GetFullPath(Path.Combine(FolderPath, relPath));
            foreach (string filePath in files)
            {
                FileInfo fi = new FileInfo(filePath);
                // Relies on every file lying directly or deeper under the first file's folder.
                // Otherwise the substring cuts the wrong part.
                string fileName = filePath.Substring(dirPath.Length + 1);
                convertedInfo.Files.Add(new ToolConvertedFileEntity(fileName, fi.Length, fi.LastWriteTime.ToBinary()));
            }

            //追加
            checkedInfo.ConvertedInfos.Add(convertedInfo);

            AddInfo = true;
        }

        /// <summary>
        /// Splits shape outputs into whole files and mesh-code tiles, then records each group under
        /// its own type. Other conversion types are ignored.
        /// </summary>
        public void AddConvertShapeOK(string checkFilePath, int checkVersion, ToolConvertedType convertType, int convertVersion, List<string> files, params string[] legends)
        {
            switch (convertType)
            {
                case ToolConvertedType.Shape:
                case ToolConvertedType.ContourShape:
                    {
                        if (files.Count == 0)
                        {
                            return;
                        }

                        ToolConvertedType shapeType = convertType;
                        ToolConvertedType shapeTileType = (convertType == ToolConvertedType.Shape ? ToolConvertedType.ShapeTile : ToolConvertedType.ContourShapeTile);

                        List<string> wholeFiles = new List<string>();
                        List<string> tileFiles = new List<string>();
                        foreach (string filePath in files)
                        {
                            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
                            //境界点に関係するものは除く
                            if (System.Text.RegularExpressions.Regex.IsMatch(fileNameWithoutExtension, @"_BREAKPOINT$"))
                            {
                                continue;
                            }

                            // A name ending in an underscore and six to eight digits is treated as
                            // a per-mesh tile.
                            if (System.Text.RegularExpressions.Regex.IsMatch(fileNameWithoutExtension, @"_[0-9]{6,8}$"))
                            {
                                tileFiles.Add(filePath);
                            }
                            else
                            {
                                wholeFiles.Add(filePath);
                            }

                        }
                        if (wholeFiles.Count > 0)
                        {
                            AddConvertOK(checkFilePath, checkVersion, shapeType, convertVersion, wholeFiles, legends);
                        }
                        if (tileFiles.Count > 0)
                        {
                            AddConvertOK(checkFilePath, checkVersion, shapeTileType, convertVersion, tileFiles, legends);
                        }

                        return;
                    }
                default:
                    {
                        return;
                    }
            }
        }

        /// <summary>
        /// Unlike AddConvertOK, this adds files to an existing entry of the type without clearing
        /// it, so tiles from several calls build up in one entry.
        /// </summary>
        public void AddConvertTileOK(string checkFilePath, int checkVersion, ToolConvertedType convertType, int convertVersion, List<string> files, string legend)
        {
            if (files.Count == 0)
            {
                return;
            }

            ToolCheckedInfoEntity checkedInfo = GetLastCheckOK(checkFilePath, checkVersion);
            if (checkedInfo == null)
            {
                CheckedInfos.Add(new ToolCheckedInfoEntity(checkFilePath, checkVersion));
                checkedInfo = CheckedInfos.Last();
            }

            string filesFolder = Path.GetDirectoryName(files.First());
            if (filesFolder == null)
            {
                return;
            }
            //メッシュコードのフォルダ分２つ上に移動
            for (int i = 0; i < 2; i++)
            {
                filesFolder = Path.GetDirectoryName(filesFolder);
                if (filesFolder == null)
                {
                    return;
                }
            }
            // Assumes the tile root lies under FolderPath. No relative path with .. is built here.
            string relPath = filesFolder.Substring(FolderPath.Length + 1);

            //同じエントリを探す
            ToolConvertedInfoEntity convertedInfo = null;
            {
                int convertedInfoCount = checkedInfo.ConvertedInfos.Count;
                for (int i = 0; i < convertedInfoCount; i++)
                {
                    if (checkedInfo.ConvertedInfos[i].Type == convertType)
                    {
                        convertedInfo = checkedInfo.ConvertedInfos[i];
                        break;
                    }
                }
            }
            //なければ作る
            if (convertedInfo == null)
            {
                // On reuse, the existing entry keeps its old version and legend, and only files
                // are added.
                checkedInfo.ConvertedInfos.Add(new ToolConvertedInfoEntity(convertType, relPath, convertVersion, new string[] { legend }));
                convertedInfo = checkedInfo.ConvertedInfos.Last();
            }

            //ファイルパスを相対パスに変更
            string dirPath = Path.GetFullPath(Path.Combine(FolderPath, relPath));
            foreach (string filePath in files)
            {
                FileInfo fi = new FileInfo(filePath);
                string fileName = filePath.Substring(dirPath.Length + 1);
                convertedInfo.Files.Add(new ToolConvertedFileEntity(fileName, fi.Length, fi.LastWriteTime.ToBinary()));
            }

            AddInfo = true;
        }
    }
}
