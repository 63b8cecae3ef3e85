/*
 * Treats a root folder named by a five-digit code as a container whose FolderIndex.CSV lists its
 * subfolders, and runs each operation by delegating it to child managers built for those
 * subfolders. Every operation first reads the index, then builds children only for names that
 * start with "shinsui-", then runs the children one by one in index order and concatenates their
 * results. The batch operations (simple tile, contour, shape, tile, batch) attach each child's
 * progress event to this manager's handler and detach it in a finally block. Each child shares
 * this manager's cancel source, and on cancellation the results gathered so far are returned.
 * Structure validation stops at the first failing child, while format checking records a missing
 * folder and moves on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SinsuiCore.Common;
using SinsuiCore.BuisinessLogic.Files;
using SinsuiCore.BuisinessLogic.Result;

using System.Text.RegularExpressions;
using System.IO;
using SinsuiCore.Config;

namespace SinsuiCore.BuisinessLogic
{    
    /// <summary>
    /// Root-level CSV manager whose work is done by per-subfolder managers created through
    /// DataManagerFactory.
    /// </summary>
    internal class CsvOfficeCodeFolderManager : CsvDataManager
    {
        /// <summary>
        /// Hides the base class pattern with new, so only code that refers to this class sees it.
        /// It matches "12345" or "12345_67890", but not "1234", "123456" or "12345_678".
        /// </summary>
        public new static readonly string RootFolderFormat = @"^([0-9]{5})(_[0-9]{5})?$";

        public override DataType SelectedDataType
        {
            get { return DataType.CsvOfficeCode; }
        }

        public CsvOfficeCodeFolderManager(String folderPath) : base(folderPath)
        {
        }

        public override bool IsTargetFolder()
        {
            // Only the last path segment is tested, so a parent directory's name has no effect on
            // the match.
            if (Regex.IsMatch(Path.GetFileName(FolderPath), RootFolderFormat) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Fails with the first problem found: a missing index, a missing child folder, or a child
        /// whose result is not Correct. Only the error message is carried over in that case.
        /// </summary>
        public override FolderStructureResult ValidateFolderStructure()
        {
            try 
            {
                List<string> files = new List<string>();
                // The index file name is fixed, and every operation below rebuilds this same path.
                String idxPath = Path.Combine(FolderPath, "FolderIndex.CSV");
                if (File.Exists(idxPath) == false)
                {
                    return new FolderStructureResult()
                    {
                        ErrorMessage = String.Format("全体管理用インデックスファイルが存在しません。[{0}]", idxPath),
                    };
                }
                CsvFolderIndexFile idxfile = GetFolderIndexFileInstance(idxPath);
                List<string> folders = idxfile.LoadFolders();

                // Index entries without the "shinsui-" prefix get no manager, so they are neither
                // checked for existence nor validated.
                foreach (CsvDataManager m in CreateSubManagers(FolderPath, folders, SinsuiConfig.Instance.Options.Mode))
                {
                    if (Directory.Exists(m.FolderPath) == false)
                    {
                        return new FolderStructureResult()
                        {
                            ErrorMessage = String.Format("フォルダが存在しません。[{0}]", m.FolderPath),
                        };
                    }

                    // A child reports its files relative to its own folder, and they are prefixed
                    // below.
                    FolderStructureResult result = m.ValidateFolderStructure();
                    if (result.Result != FolderStructureResult.ResultCode.Correct)
                    {
                        return new FolderStructureResult()
                        {
                            ErrorMessage = result.ErrorMessage,
                        };
                    }

                    if (result.Files != null)
                    {
                        // The child's folder name is prefixed to each file, so "a.csv" from
                        // ...\12345\shinsui-01 becomes "shinsui-01\a.csv", relative to this root.
                        files.AddRange(result.Files.Select((f) => { return Path.Combine(Path.GetFileName(m.FolderPath), f); }).ToList());
                    }
                }

                return new FolderStructureResult()
                {
                    Result = FolderStructureResult.ResultCode.Correct,
                    Files = files,
                };
            } 
            catch (SinsuiToolException ex)
            {
                return new FolderStructureResult()
                {
                    ErrorMessage = ex.ErrorMessage,
                };
            }
        }

        /// <summary>
        /// Checks the index format first and inspects subfolders only when IsOk accepts the index
        /// results. The folder names come from the checked index's Entities, not from LoadFolders.
        /// </summary>
        public override List<FormatCheckResult> CheckFormat()
        {   
            List<FormatCheckResult> results = new List<FormatCheckResult>();

            String idxPath = Path.Combine(FolderPath, "FolderIndex.CSV");
            CsvFolderIndexFile idxfile = GetFolderIndexFileInstance(idxPath);

            List<FormatCheckResult> idxResults = idxfile.CheckFormat();
            results.AddRange(idxResults);

            if (IsOk(idxResults))
            {
                // Folder names are taken in index order, and duplicates are kept, so a repeated
                // entry is checked twice.
                List<string> folders = idxfile.Entities.Select((idx) => { return idx.FolderName; }).ToList();
                
                List<CsvDataManager> subMgrs = CreateSubManagers(FolderPath, folders, SinsuiConfig.Instance.Options.Mode);
                try
                {
                    subMgrs.ForEach((m) => { m.RaiseProgress += ProgressHandler; });
                    double progress = 0;
                    // Each child gets an equal share of 100, so with 4 children the starting
                    // points are 0, 25, 50 and 75. With no children the share is infinite, but the
                    // loop body never runs.
                    double percent = (1d / subMgrs.Count) * 100;

                    foreach (CsvDataManager m in subMgrs)
                    {
                        // Cancellation shows up as OperationCanceledException, here or inside a
                        // child, and is caught below so that the results collected so far are
                        // still returned.
                        ConfirmCancel();
                        // Unlike the other operations, this one passes the child's folder path as
                        // the progress label.
                        SetProgInfo(m.FolderPath, progress, percent);
                        progress += percent;

                        // A missing folder is recorded as NG and the loop continues with the next
                        // child, unlike ValidateFolderStructure, which stops.
                        if (Directory.Exists(m.FolderPath) == false)
                        {
                            results.Add(new FormatCheckResult(ResultCode.NG, String.Format("フォルダが存在しません。[{0}]", m.FolderPath)));
                            continue;
                        }

                        List<FormatCheckResult> subResults = m.CheckFormat();
                        results.AddRange(subResults);
                    }
                }
                catch (OperationCanceledException) { }
                finally
                {
                    // Runs whether the loop finishes, is cancelled or throws, so no child keeps a
                    // reference to this manager's handler.
                    subMgrs.ForEach((m) => { m.RaiseProgress -= ProgressHandler; });
                }
            }
            return results;
        }

        /// <summary>
        /// Delegates to the children that accept simple tiles, concatenating their results in index
        /// order.
        /// </summary>
        public override IEnumerable<ConvertResult> MakeSimpleTile()
        {
            List<ConvertResult> result = new List<ConvertResult>();

            String idxPath = Path.Combine(FolderPath, "FolderIndex.CSV");

            CsvFolderIndexFile idxfile = GetFolderIndexFileInstance(idxPath);
            List<string> folders = idxfile.LoadFolders();

            List<CsvDataManager> subMgrs = CreateSubSimpleTileManagers(FolderPath, folders, SinsuiConfig.Instance.Options.Mode);
            try
            {
                subMgrs.ForEach((m) => { m.RaiseProgress += ProgressHandler; });
                double progress = 0;
                double percent = (1d / subMgrs.Count) * 100;
                foreach (CsvDataManager subMgr in subMgrs)
                {
                    ConfirmCancel();
                    // A null label is passed here, so only the position and the share are reported
                    // for this step.
                    SetProgInfo(null, progress, percent);
                    progress += percent;

                    IEnumerable<ConvertResult> r = subMgr.MakeSimpleTile();
                    result.AddRange(r);
                }
            }
            catch (OperationCanceledException) { }
            finally
            {
                subMgrs.ForEach((m) => { m.RaiseProgress -= ProgressHandler; });
            }
            return result;
        }

        /// <summary>
        /// The root itself always qualifies, and eligibility is decided per child in
        /// CreateSubSimpleTileManagers.
        /// </summary>
        public override bool IsSimpleTileTarget()
        {
            return true;
        }

        /// <summary>
        /// Same loop as MakeSimpleTile, but the children also inherit this manager's OutputMode
        /// before running.
        /// </summary>
        public override IEnumerable<ConvertResult> MakeContour()
        {
            List<ConvertResult> result = new List<ConvertResult>();

            String idxPath = Path.Combine(FolderPath, "FolderIndex.CSV");

            CsvFolderIndexFile idxfile = GetFolderIndexFileInstance(idxPath);
            List<string> folders = idxfile.LoadFolders();

            List<CsvDataManager> subMgrs = CreateSubContourManagers(FolderPath, folders, SinsuiConfig.Instance.Options.Mode);
            try
            {
                subMgrs.ForEach((m) =>
                {
                    m.RaiseProgress += ProgressHandler;
                    // OutputMode is copied for contour, shape and batch children, but not for
                    // simple tile or tile children.
                    m.OutputMode = OutputMode;
                });
                double progress = 0;
                double percent = (1d / subMgrs.Count) * 100;
                foreach (CsvDataManager subMgr in subMgrs)
                {
                    ConfirmCancel();
                    SetProgInfo(null, progress, percent);
                    progress += percent;

                    result.AddRange(subMgr.MakeContour());
                }
            }
            catch (OperationCanceledException) { }
            finally
            {
                subMgrs.ForEach((m) => { m.RaiseProgress -= ProgressHandler; });
            }
            return result;
        }

        /// <summary>
        /// Contour output at this level uses the Maxall and MaxallTime CSV types.
        /// </summary>
        public override GlobalValue.CsvTypes[] GetContourCsvTypes()
        {
            return new GlobalValue.CsvTypes[] { GlobalValue.CsvTypes.Maxall, GlobalValue.CsvTypes.MaxallTime };
        }

        /// <summary>
        /// Builds shapes through the children that report IsShapeTarget, with the same progress,
        /// cancel and unhooking pattern as the other operations.
        /// </summary>
        public override List<ConvertResult> ConvertToShape()
        {
            List<ConvertResult> results = new List<ConvertResult>();
            String idxPath = Path.Combine(FolderPath, "FolderIndex.CSV");

            CsvFolderIndexFile idxfile = GetFolderIndexFileInstance(idxPath);
            List<string> folders = idxfile.LoadFolders();
            List<CsvDataManager> subMgrs = CreateSubShapeManagers(FolderPath, folders, SinsuiConfig.Instance.Options.Mode);
            try
            {
                subMgrs.ForEach((m) => 
                { 
                    m.RaiseProgress += ProgressHandler;
                    m.OutputMode = OutputMode;
                });
                double progress = 0;
                double percent = (1d / subMgrs.Count) * 100;
                foreach (CsvDataManager subMgr in subMgrs)
                {
                    ConfirmCancel();
                    SetProgInfo(null, progress, percent);
                    progress += percent;

                    results.AddRange(subMgr.ConvertToShape());
                }
            }
            catch (OperationCanceledException) { }
            finally
            {
                subMgrs.ForEach((m) => { m.RaiseProgress -= ProgressHandler; });
            }

            return results;
        }

        /// <summary>
        /// Shape conversion accepts four CSV types, more than contour or tile.
        /// </summary>
        public override GlobalValue.CsvTypes[] GetShapeCsvTypes()
        {
            return new GlobalValue.CsvTypes[] { GlobalValue.CsvTypes.Maxall, GlobalValue.CsvTypes.MaxallTime, GlobalValue.CsvTypes.DepthSpeed, GlobalValue.CsvTypes.Time };
        }

        /// <summary>
        /// Tile conversion runs only on children that report IsTileTarget, and those children keep
        /// their own OutputMode.
        /// </summary>
        public override List<ConvertResult> ConvertToTile()
        {
            List<ConvertResult> results = new List<ConvertResult>();
            String idxPath = Path.Combine(FolderPath, "FolderIndex.CSV");

            CsvFolderIndexFile idxfile = GetFolderIndexFileInstance(idxPath);
            List<string> folders = idxfile.LoadFolders();
            List<CsvDataManager> subMgrs = CreateSubTileManagers(FolderPath, folders, SinsuiConfig.Instance.Options.Mode);
            try
            {
                subMgrs.ForEach((m) => { m.RaiseProgress += ProgressHandler; });
                double progress = 0;
                double percent = (1d / subMgrs.Count) * 100;
                foreach (CsvDataManager subMgr in subMgrs)
                {
                    ConfirmCancel();
                    SetProgInfo(null, progress, percent);
                    progress += percent;

                    results.AddRange(subMgr.ConvertToTile());
                }
            }
            catch (OperationCanceledException) { }
            finally
            {
                subMgrs.ForEach((m) => { m.RaiseProgress -= ProgressHandler; });
            }

            return results;
        }

        public override GlobalValue.CsvTypes[] GetTileCsvTypes()
        {
            return new GlobalValue.CsvTypes[] { GlobalValue.CsvTypes.Maxall, GlobalValue.CsvTypes.MaxallTime };
        }

        /// <summary>
        /// Batch conversion passes OutputMode on to each child, then collects each child's results
        /// in order.
        /// </summary>
        public override List<ConvertResult> ConvertBatch()
        {
            List<ConvertResult> results = new List<ConvertResult>();
            String idxPath = Path.Combine(FolderPath, "FolderIndex.CSV");

            CsvFolderIndexFile idxfile = GetFolderIndexFileInstance(idxPath);
            List<string> folders = idxfile.LoadFolders();
            List<CsvDataManager> subMgrs = CreateSubBatchManagers(FolderPath, folders, SinsuiConfig.Instance.Options.Mode);
            try
            {
                subMgrs.ForEach((m) =>
                {
                    m.RaiseProgress += ProgressHandler;
                    m.OutputMode = OutputMode;
                });
                double progress = 0;
                double percent = (1d / subMgrs.Count) * 100;
                foreach (CsvDataManager subMgr in subMgrs)
                {
                    ConfirmCancel();
                    SetProgInfo(null, progress, percent);
                    progress += percent;

                    results.AddRange(subMgr.ConvertBatch());
                }
            }
            catch (OperationCanceledException) { }
            finally
            {
                subMgrs.ForEach((m) => { m.RaiseProgress -= ProgressHandler; });
            }

            return results;
        }

        /// <summary>
        /// Folder names are combined with the root path, and any name without the "shinsui-" prefix
        /// is skipped. The list keeps index order, and a repeated name gives a repeated manager.
        /// </summary>
        protected virtual List<CsvDataManager> CreateSubManagers(String folderPath, List<string> folders, SinsuiMode mode)
        {
            List<CsvDataManager> mgrs = new List<CsvDataManager>();
            foreach (String folderName in folders)
            {
                if (folderName.StartsWith("shinsui-"))
                {
                    mgrs.Add(DataManagerFactory.CsvShinsuiCodeFolderFactory(Path.Combine(folderPath, folderName), mode));
                }
            }

            // Sharing the cancel source lets one cancellation of the root also reach the child
            // that is currently running.
            mgrs.ForEach((m) => { m.CancelSource = CancelSource; });

            return mgrs;
        }

        /// <summary>
        /// Each filter helper builds the full child list afresh and keeps only the managers that
        /// accept the operation. The helpers are virtual, so a subclass can change the selection.
        /// </summary>
        protected virtual List<CsvDataManager> CreateSubSimpleTileManagers(String folderPath, List<string> folders, SinsuiMode mode)
        {
            return CreateSubManagers(folderPath, folders, mode).Where((m) => { return m.IsSimpleTileTarget(); }).ToList();
        }

        protected virtual List<CsvDataManager> CreateSubContourManagers(String folderPath, List<string> folders, SinsuiMode mode)
        {
            return CreateSubManagers(folderPath, folders, mode).Where((m) => { return m.IsContourTarget(); }).ToList();
        }

        protected virtual List<CsvDataManager> CreateSubShapeManagers(String folderPath, List<string> folders, SinsuiMode mode)
        {
            return CreateSubManagers(folderPath, folders, mode).Where((m) => { return m.IsShapeTarget(); }).ToList();
        }

        protected virtual List<CsvDataManager> CreateSubTileManagers(String folderPath, List<string> folders, SinsuiMode mode)
        {
            return CreateSubManagers(folderPath, folders, mode).Where((m) => { return m.IsTileTarget(); }).ToList();
        }

        protected virtual List<CsvDataManager> CreateSubBatchManagers(String folderPath, List<string> folders, SinsuiMode mode)
        {
            return CreateSubManagers(folderPath, folders, mode).Where((m) => { return m.IsBatchTarget(); }).ToList();
        }
    }
}
