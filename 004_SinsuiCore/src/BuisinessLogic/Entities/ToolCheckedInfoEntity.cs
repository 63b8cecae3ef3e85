/*
 * Records snapshots of a checked source file and of the outputs converted from it. A
 * ToolCheckedInfoEntity keeps the upper-cased file name, a version, the byte length and the last
 * write time as a DateTime.ToBinary value, and it carries a list of ToolConvertedInfoEntity. Each
 * converted info holds a ToolConvertedType, a folder path, a version, and ToolConvertedFileEntity
 * snapshots of its legends and output files. The snapshots can be built from files on disk or
 * rebuilt from stored numbers.
 */
using System;
using System.Collections.Generic;

namespace SinsuiCore.BuisinessLogic.Entities
{
  /// <summary>
  /// ツールに渡すコンバートした情報
  /// </summary>
  public class ToolCheckedInfoEntity
  {
    public string FileName { get; }
    public int Version { get; }
    public long Length { get; }
    public long LastWrite { get; }
    public List<ToolConvertedInfoEntity> ConvertedInfos { get; set; } = new List<ToolConvertedInfoEntity>();

    /// <summary>
    /// Reads the size and last write time from disk. If the file does not exist, Length and
    /// LastWrite stay 0, while the name and version are still set.
    /// </summary>
    public ToolCheckedInfoEntity(string filePath, int version)
    {
      var fi = new System.IO.FileInfo(filePath);

      FileName = fi.Name.ToUpper();
      Version = version;

      if (fi.Exists)
      {
        Length = fi.Length;
        LastWrite = fi.LastWriteTime.ToBinary();
      }
    }

    /// <summary>
    /// Rebuilds a snapshot from stored values. As in the disk-reading constructor, only the name is
    /// upper-cased, so a name such as "a.csv" becomes "A.CSV" either way.
    /// </summary>
    public ToolCheckedInfoEntity(string fileName, int version, long length, long lastWrite)
    {
      FileName = fileName.ToUpper();
      Version = version;
      Length = length;
      LastWrite = lastWrite;
    }
  }

  /// <summary>
  /// Values start at 1 and there is no zero member, so a default-initialised ToolConvertedType
  /// matches no named type.
  /// </summary>
  public enum ToolConvertedType
  {
    SimpleTile = 1,
    Contour = 2,
    ContourSplit = 3,
    Shape = 4,
    ShapeSplit = 5,
    Tile = 6,
    ContourShape = 7,
    ContourShapeSplit = 8,
  }

  /// <summary>
  /// ツールにコンバートした結果の情報
  /// </summary>
  public class ToolConvertedInfoEntity
  {
    public ToolConvertedType Type { get; }
    public string FolderPath { get; }
    public int Version { get; }
    public List<ToolConvertedFileEntity> Legends { get; }
    public List<ToolConvertedFileEntity> Files { get; set; } = new List<ToolConvertedFileEntity>();

    /// <summary>
    /// A null array or null/empty entries are skipped. Each remaining path must name an existing
    /// file, because FileInfo.Length is read without an existence check and throws
    /// FileNotFoundException otherwise.
    /// </summary>
    public ToolConvertedInfoEntity(ToolConvertedType type, string folderPath, int version, params string[] legends)
    {
      Type = type;
      FolderPath = folderPath;
      Version = version;
      
      Legends = new List<ToolConvertedFileEntity>();
      if (legends != null)
      {
        foreach (var lf in legends)
        {
          if (!string.IsNullOrEmpty(lf))
          {
            var lfi = new System.IO.FileInfo(lf);
            // Keeps only the name part of the path, in its original case, unlike
            // ToolCheckedInfoEntity, which upper-cases its file name.
            Legends.Add(new ToolConvertedFileEntity(lfi.Name, lfi.Length, lfi.LastWriteTime.ToBinary()));
          }
        }
      }
    }

    public ToolConvertedInfoEntity(ToolConvertedType type, string folderPath, int version, List<ToolConvertedFileEntity> legends)
    {
      Type = type;
      FolderPath = folderPath;
      Version = version;
      // Copies the caller's list, so later changes to that list do not reach Legends. A null list
      // throws ArgumentNullException.
      Legends = new List<ToolConvertedFileEntity>(legends);
    }
  }

  /// <summary>
  /// ツールにコンバートしたファイルや凡例の情報
  /// </summary>
  public class ToolConvertedFileEntity
  {
    public string FileName { get; }
    public long Length { get; }
    public long LastWrite { get; }

    public ToolConvertedFileEntity(string fileName, long length, long lastWrite)
    {
      FileName = fileName;
      Length = length;
      LastWrite = lastWrite;
    }
  }
}
