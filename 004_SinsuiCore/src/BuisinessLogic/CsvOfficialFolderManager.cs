/*
 * Treats a folder named OFFICIAL as a container and runs every operation by handing it to
 * sub-managers built for its MAXALL and PDF subfolders. Each operation rebuilds the sub-managers
 * from the configured mode and keeps only those whose target predicate accepts that operation. It
 * then walks them in order, checking for cancellation before each one and giving each an equal
 * slice of the 0–100 progress range. Sub-manager progress events are forwarded through this
 * manager's handler. Results from all sub-managers are concatenated; a cancellation ends the walk
 * quietly and returns what was gathered so far, and the event wiring is removed in every case.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SinsuiCore.BuisinessLogic.Result;
using static SinsuiCore.Common.GlobalValue;
using SinsuiCore.Config;

namespace SinsuiCore.BuisinessLogic
{
    internal class CsvOfficialFolderManager : CsvDataManager
    {
        public const string RootFolderName = "OFFICIAL";

        public CsvOfficialFolderManager(string folderPath)
            : base(folderPath)
        {
        }

        public override Common.DataType SelectedDataType
        {
            get { return Common.DataType.CsvKasenCode; }
        }

        public override bool IsTargetFolder()
        {
            // The last path segment is upper-cased before comparing, so "official" or "Official"
            // also match; a trailing separator on FolderPath makes GetFileName return an empty
            // name, and the check then fails.
            var folderName = Path.GetFileName(FolderPath).ToUpper();
            if (!folderName.Equals(RootFolderName)) return false;

            return true;
        }

        public override FolderStructureResult ValidateFolderStructure()
        {
            // Collects the relative paths each sub-manager reports, each prefixed with that
            // subfolder's name: a file "a.csv" reported under MAXALL becomes "MAXALL\a.csv", using
            // the platform's separator.
            var files = new List<string>();
            var mode = SinsuiConfig.Instance.Options.Mode;
            var subManagerList = CreateSubManagers(FolderPath, mode);
            foreach (var manager in subManagerList)
            {
                // Validation stops at the first problem, whether a missing subfolder or a
                // sub-result that is not Correct; it returns only that error message and drops any
                // files gathered from earlier subfolders.
                if (!Directory.Exists(manager.FolderPath))
                    return new FolderStructureResult { ErrorMessage = string.Format("フォルダが存在しません。[{0}]", manager.FolderPath) };
                var res = manager.ValidateFolderStructure();
                if (res.Result != FolderStructureResult.ResultCode.Correct)
                    return new FolderStructureResult { ErrorMessage = res.ErrorMessage };

                // A sub-manager may report no file list, as the PDF manager does, and then it adds
                // nothing to the combined list.
                if (res.Files != null)
                {
                    var folderName = Path.GetFileName(manager.FolderPath);
                    files.AddRange(res.Files.Select(f => Path.Combine(folderName, f)).ToList());
                }
            }
            return new FolderStructureResult { Result = FolderStructureResult.ResultCode.Correct, Files = files };
        }

        /// <summary>
        /// Unlike ValidateFolderStructure, a missing subfolder here becomes an NG entry and
        /// checking goes on with the next one, so the result can hold problems from every
        /// subfolder.
        /// </summary>
        public override List<FormatCheckResult> CheckFormat()
        {
            var res = new List<FormatCheckResult>();
            var mode = SinsuiConfig.Instance.Options.Mode;
            var subManagerList = CreateSubManagers(FolderPath, mode);
            try
            {
                // Sub-manager progress is routed through this manager's handler so the caller sees
                // a single progress stream; the matching unsubscribe in finally runs on success,
                // on cancellation and on any other exception.
                subManagerList.ForEach(m => m.RaiseProgress += ProgressHandler);
                var baseProgValue = 0.0;
                // Splits 100 percent evenly across the sub-managers. With two of them the
                // increment is 50, so the first reports from base 0 and the second from base 50.
                // With an empty list the double division gives infinity rather than throwing, and
                // the loop body never runs.
                var incrementValue = 1.0 / subManagerList.Count * 100;
                foreach (var manager in subManagerList)
                {
                    // Runs before each sub-manager, so a cancel request takes effect before the
                    // next one starts. Cancellation surfaces as OperationCanceledException, which
                    // is caught below, and the results collected up to that point are returned.
                    ConfirmCancel();
                    // Only the format check passes the subfolder path into the progress info; the
                    // conversion operations pass null.
                    SetProgInfo(manager.FolderPath, baseProgValue, incrementValue);
                    baseProgValue += incrementValue;

                    if (!Directory.Exists(manager.FolderPath))
                    {
                        res.Add(new FormatCheckResult(ResultCode.NG, string.Format("フォルダが存在しません。[{0}]", manager.FolderPath)));
                        continue;
                    }

                    var subRes = manager.CheckFormat();
                    res.AddRange(subRes);
                }
            }
            catch (OperationCanceledException)
            {
                //キャンセル時は例外がスローされるが何もしない
            }
            finally
            {
                subManagerList.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }
            return res;
        }

        /// <summary>
        /// Only sub-managers that accept simple-tile output take part. OutputMode is not copied to
        /// them here, unlike in contour, shape and batch conversion.
        /// </summary>
        public override IEnumerable<ConvertResult> MakeSimpleTile()
        {
            var res = new List<ConvertResult>();
            var mode = SinsuiConfig.Instance.Options.Mode;
            var subManagerList = CreateSubSimpleTileManagers(FolderPath, mode);
            try
            {
                subManagerList.ForEach(m => m.RaiseProgress += ProgressHandler);
                var baseProgValue = 0.0;
                var incrementValue = 1.0 / subManagerList.Count * 100;
                foreach (var manager in subManagerList)
                {
                    ConfirmCancel();
                    SetProgInfo(null, baseProgValue, incrementValue);
                    baseProgValue += incrementValue;

                    var subRes = manager.MakeSimpleTile();
                    res.AddRange(subRes);
                }
            }
            catch (OperationCanceledException)
            {
                //キャンセル時は例外がスローされるが何もしない
            }
            finally
            {
                subManagerList.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }
            return res;
        }

        /// <summary>
        /// The container always reports itself as a simple-tile target; CreateSubSimpleTileManagers
        /// decides separately which subfolders actually take part.
        /// </summary>
        public override bool IsSimpleTileTarget()
        {
            return true;
        }

        public override IEnumerable<ConvertResult> MakeContour()
        {
            var res = new List<ConvertResult>();
            var mode = SinsuiConfig.Instance.Options.Mode;
            var subManagerList = CreateSubContourManagers(FolderPath, mode);
            try
            {
                subManagerList.ForEach(m => m.RaiseProgress += ProgressHandler);
                // The sub-managers are new instances on every call, so this manager's OutputMode
                // must be copied onto them before they run.
                subManagerList.ForEach(m => m.OutputMode = this.OutputMode);
                var baseProgValue = 0.0;
                var incrementValue = 1.0 / subManagerList.Count * 100;
                foreach (var manager in subManagerList)
                {
                    ConfirmCancel();
                    SetProgInfo(null, baseProgValue, incrementValue);
                    baseProgValue += incrementValue;

                    var subRes = manager.MakeContour();
                    res.AddRange(subRes);
                }
            }
            catch (OperationCanceledException)
            {
                //キャンセル時は例外がスローされるが何もしない
            }
            finally
            {
                subManagerList.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }
            return res;
        }

        /// <summary>
        /// Contour, shape and tile conversion all declare the same two CSV types, Maxall and
        /// MaxallTime.
        /// </summary>
        public override CsvTypes[] GetContourCsvTypes()
        {
            return new CsvTypes[] { CsvTypes.Maxall, CsvTypes.MaxallTime };
        }

        public override List<ConvertResult> ConvertToShape()
        {
            var res = new List<ConvertResult>();
            var mode = SinsuiConfig.Instance.Options.Mode;
            var subManagerList = CreateSubShapeManagers(FolderPath, mode);
            try
            {
                subManagerList.ForEach(m => m.RaiseProgress += ProgressHandler);
                subManagerList.ForEach(m => m.OutputMode = this.OutputMode);
                var baseProgValue = 0.0;
                var incrementValue = 1.0 / subManagerList.Count * 100;
                foreach (var manager in subManagerList)
                {
                    ConfirmCancel();
                    SetProgInfo(null, baseProgValue, incrementValue);
                    baseProgValue += incrementValue;

                    var subRes = manager.ConvertToShape();
                    res.AddRange(subRes);
                }
            }
            catch (OperationCanceledException)
            {
                //キャンセル時は例外がスローされるが何もしない
            }
            finally
            {
                subManagerList.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }
            return res;
        }

        /// <summary>
        /// Shape変換対象となるCSV種類を返却する
        /// </summary>
        public override CsvTypes[] GetShapeCsvTypes()
        {
            return new CsvTypes[] { CsvTypes.Maxall, CsvTypes.MaxallTime };
        }

        public override List<ConvertResult> ConvertToTile()
        {
            var res = new List<ConvertResult>();
            var mode = SinsuiConfig.Instance.Options.Mode;
            var subManagerList = CreateSubTileManagers(FolderPath, mode);
            try
            {
                subManagerList.ForEach(m => m.RaiseProgress += ProgressHandler);
                var baseProgValue = 0.0;
                var incrementValue = 1.0 / subManagerList.Count * 100;
                foreach (var manager in subManagerList)
                {
                    ConfirmCancel();
                    SetProgInfo(null, baseProgValue, incrementValue);
                    baseProgValue += incrementValue;

                    var subRes = manager.ConvertToTile();
                    res.AddRange(subRes);
                }
            }
            catch (OperationCanceledException)
            {
                //キャンセル時は例外がスローされるが何もしない
            }
            finally
            {
                subManagerList.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }
            return res;
        }

        /// <summary>
        /// Tile変換対象となるCSV種類を返却する
        /// </summary>
        public override CsvTypes[] GetTileCsvTypes()
        {
            return new CsvTypes[] { CsvTypes.Maxall, CsvTypes.MaxallTime };
        }

        /// <summary>
        /// The PDF sub-manager declares itself not a batch target, so it is always left out of
        /// batch conversion.
        /// </summary>
        public override List<ConvertResult> ConvertBatch()
        {
            var res = new List<ConvertResult>();
            var mode = SinsuiConfig.Instance.Options.Mode;
            var subManagerList = CreateSubBatchManagers(FolderPath, mode);
            try
            {
                subManagerList.ForEach(m => m.RaiseProgress += ProgressHandler);
                subManagerList.ForEach(m => m.OutputMode = this.OutputMode);
                var baseProgValue = 0.0;
                var incrementValue = 1.0 / subManagerList.Count * 100;
                foreach (var manager in subManagerList)
                {
                    ConfirmCancel();
                    SetProgInfo(null, baseProgValue, incrementValue);
                    baseProgValue += incrementValue;

                    var subRes = manager.ConvertBatch();
                    res.AddRange(subRes);
                }
            }
            catch (OperationCanceledException)
            {
                //キャンセル時は例外がスローされるが何もしない
            }
            finally
            {
                subManagerList.ForEach(m => m.RaiseProgress -= ProgressHandler);
            }
            return res;
        }

        /// <summary>
        /// Builds the MAXALL and PDF sub-managers in that order, and that order sets both the
        /// processing order and the progress order for every operation. The PDF folder name comes
        /// from CsvPdfFolderManager.RootFolderName, while MAXALL is a literal.
        /// </summary>
        protected virtual List<CsvDataManager> CreateSubManagers(string folderPath, SinsuiMode mode)
        {
            var managers = new List<CsvDataManager>()
            {
                DataManagerFactory.CsvMaxAllFactory(Path.Combine(folderPath, "MAXALL"), mode),
                DataManagerFactory.CsvPdfFactory(Path.Combine(folderPath, CsvPdfFolderManager.RootFolderName), mode),
            };
            // Each sub-manager gets this manager's CancelSource, so the sub-managers and the loops
            // here share one cancellation source.
            managers.ForEach(m => m.CancelSource = CancelSource);
            return managers;
        }

        /// <summary>
        /// Each filtering helper calls CreateSubManagers again, so every operation works on new
        /// sub-manager instances. The filter asks each instance's own target predicate.
        /// </summary>
        protected virtual List<CsvDataManager> CreateSubSimpleTileManagers(string folderPath, SinsuiMode mode)
        {
            var managers = CreateSubManagers(folderPath, mode);
            var res = managers.Where(m => m.IsSimpleTileTarget()).ToList();
            return res;
        }

        protected virtual List<CsvDataManager> CreateSubContourManagers(string folderPath, SinsuiMode mode)
        {
            var managers = CreateSubManagers(folderPath, mode);
            var res = managers.Where(m => m.IsContourTarget()).ToList();
            return res;
        }

        protected virtual List<CsvDataManager> CreateSubShapeManagers(string folderPath, SinsuiMode mode)
        {
            var managers = CreateSubManagers(folderPath, mode);
            var res = managers.Where(m => m.IsShapeTarget()).ToList();
            return res;
        }

        protected virtual List<CsvDataManager> CreateSubTileManagers(string folderPath, SinsuiMode mode)
        {
            var managers = CreateSubManagers(folderPath, mode);
            var res = managers.Where(m => m.IsTileTarget()).ToList();
            return res;
        }

        protected virtual List<CsvDataManager> CreateSubBatchManagers(string folderPath, SinsuiMode mode)
        {
            var managers = CreateSubManagers(folderPath, mode);
            var res = managers.Where(m => m.IsBatchTarget()).ToList();
            return res;
        }
    }
}
