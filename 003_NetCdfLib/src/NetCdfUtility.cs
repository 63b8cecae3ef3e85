/*
 * Drives the netCDF command-line tools ncdump and ncgen as child processes and turns ncdump's NcML
 * output into a Cdl header model. GetNetCdfHeader runs ncdump -x into a temporary file, then reads
 * dimensions, global attributes and variables in that order, because each variable resolves its
 * shape against the dimensions already collected. Nc2Cdl and Cdl2Nc convert between binary and CDL
 * text files. Paths passed to the tools go through QuoteArgument, and each run goes through
 * Execute, which reports start failures and stderr text to the shared LogWriter sink.
 */
using NetCdfLib.Entity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace NetCdfLib
{
    public class NetCdfUtility
    {
        /// <summary>
        /// Replaceable sink for every diagnostic message in this class; the default prints to the
        /// console, and assigning another action redirects all later messages.
        /// </summary>
        public static Action<string> LogWriter = (log) => Console.WriteLine(log);

        /// <summary>
        /// Returns null when ncdump fails or writes no file, and an empty list for any section the
        /// NcML lacks. The temporary NcML sits next to the input at its full path plus ".NcML",
        /// e.g. /d/a.nc gives /d/a.nc.NcML, and the outer finally deletes it on every exit,
        /// including the early null returns.
        /// </summary>
        public static Cdl GetNetCdfHeader(string ncFilePath)
        {
            Cdl retval = new Cdl();

            string ncmlFilePath = Path.GetFullPath(ncFilePath) + ".NcML";

            try
            {
                // The process-wide current directory is switched to the input's folder so ncdump
                // gets only the bare file name, and the inner finally restores it before parsing,
                // even when the run fails.
                string currentDir = Directory.GetCurrentDirectory();
                string ncFileDirectory = Path.GetDirectoryName(Path.GetFullPath(ncFilePath));
                try
                {
                    Directory.SetCurrentDirectory(ncFileDirectory);

                    int returnCode = Execute("ncdump", "-x " + QuoteArgument(Path.GetFileName(ncFilePath)), ncmlFilePath);
                    if (returnCode != 0) { return null; }
                    if (!File.Exists(ncmlFilePath)) { return null; }
                }
                finally
                {
                    Directory.SetCurrentDirectory(currentDir);
                }

                // Elements are matched in the NcML 2.2 namespace of the root, which ncdump writes
                // as http or https depending on its version; unqualified names would find nothing.
                XDocument xdoc = XDocument.Load(ncmlFilePath);
                XNamespace xns = xdoc.Root.Name.Namespace;

                foreach (XElement xelem in xdoc.Root.Elements(xns + "dimension"))
                {
                    var dim = GetDimension(xelem);
                    if (dim != null)
                    {
                        retval.Dimensions.Add(dim);
                    }
                }

                foreach (XElement xelem in xdoc.Root.Elements(xns + "attribute"))
                {
                    var attr = GetAttribute(xelem);
                    if (attr != null)
                    {
                        retval.GlobalAttributes.Add(attr);
                    }
                }

                // Variables come last because GetVariable looks up their shape names in
                // retval.Dimensions.
                foreach (XElement xelem in xdoc.Root.Elements(xns + "variable"))
                {
                    var val = GetVariable(xelem, retval.Dimensions);
                    if (val != null)
                    {
                        retval.Variables.Add(val);
                    }
                }
            }
            finally
            {
                DeleteFile(ncmlFilePath);
            }
            return retval;
        }

        /// <summary>
        /// Requires a name and a length that parses as int; otherwise it logs the element and
        /// returns null, and the caller skips it.
        /// </summary>
        private static CdlDimensions GetDimension(XElement xelem)
        {
            string name = string.Empty;
            int length = 0;
            var xname = xelem.Attribute("name");
            if (xname == null) { LogWriter(string.Format("name doesn't exist. {0}", xelem.ToString())); return null; }
            name = xname.Value;

            var xlength = xelem.Attribute("length");
            if (xlength == null || !int.TryParse(xlength.Value, out length)) { LogWriter(string.Format("length doesn't exist. {0}", xelem.ToString())); ; return null; }
            return new CdlDimensions(name, length);
        }

        /// <summary>
        /// Only type="double" is parsed as a number; every other type, int included, is kept as the
        /// raw string, so type="int" value="3" is later written as "3" in quotes. AllowThousands
        /// lets "1,000.5" parse as 1000.5.
        /// </summary>
        private static CdlGlobalAttribute GetAttribute(XElement xelem)
        {
            string name = string.Empty;
            VariableType type = VariableType.TChar;
            string value = string.Empty;
            var xname = xelem.Attribute("name");
            if (xname == null) { LogWriter(string.Format("name doesn't exist. {0}", xelem.ToString())); return null; }
            name = xname.Value;

            var xvalue = xelem.Attribute("value");
            if (xvalue == null) { LogWriter(string.Format("value doesn't exist. {0}", xelem.ToString())); return null; }
            value = xvalue.Value;

            var xtype = xelem.Attribute("type");
            if (xtype != null && "double".Equals(xtype.Value)) { type = VariableType.TDouble; }

            if (type == VariableType.TDouble)
            {
                double val;
                // double.TryParse uses the invariant culture, matching the dot-decimal values
                // ncdump writes.
                if (!double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val)) { LogWriter(string.Format("value doesn't double. {0}", xelem.ToString())); return null; }
                return new CdlGlobalAttribute(name, val);
            }
            return new CdlGlobalAttribute(name, value);
        }

        /// <summary>
        /// Builds a variable with only its type, name and dimensions; the variable's child elements
        /// are not read. A missing name or type, an unknown type label, or any shape name absent
        /// from allDimensions drops the whole variable.
        /// </summary>
        private static CdlVariable GetVariable(XElement xelem, List<CdlDimensions> allDimensions)
        {
            string name = string.Empty;
            VariableType? type = VariableType.TChar;
            var dims = new List<CdlDimensions>();
            var xname = xelem.Attribute("name");
            if (xname == null) { LogWriter(string.Format("name doesn't exist. {0}", xelem.ToString())); return null; }
            name = xname.Value;

            var xtype = xelem.Attribute("type");
            if (xtype == null) { LogWriter(string.Format("type doesn't exist. {0}", xelem.ToString())); return null; }
            type = GetVariableType(xtype.Value);
            if (!type.HasValue) { LogWriter(string.Format("type doesn't type. {0}", xelem.ToString())); return null; }
            var xshape = xelem.Attribute("shape");
            // Without a shape attribute the variable gets an empty dimension array.
            if (xshape == null) { return new CdlVariable(type.Value, name) { Dimensions = dims.ToArray() }; }
            // The shape is split on spaces with empty tokens removed, so a scalar's empty shape
            // yields no dimensions.
            foreach (string dim in xshape.Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Names match case-sensitively, and SingleOrDefault throws if two collected
                // dimensions share a name; a shape such as "time lat" yields time, then lat.
                var d = allDimensions.SingleOrDefault(dd => dd.Name.Equals(dim));
                if (d == null) { LogWriter(string.Format("dimension doesn't exist. {0}", xelem.ToString())); return null; }
                dims.Add(d);
            }

            return new CdlVariable(type.Value, name) { Dimensions = dims.ToArray() };
        }

        /// <summary>
        /// Search list for GetVariableType, one entry per VariableType member in declaration order.
        /// </summary>
        private static VariableType[] types = new VariableType[] {
            VariableType.TByte, VariableType.TUByte, VariableType.TChar,
            VariableType.TShort, VariableType.TUShort,
            VariableType.TInt, VariableType.TUInt,
            VariableType.TInt64, VariableType.TUInt64,
            VariableType.TDouble, VariableType.TFloat, VariableType.TString
        };

        /// <summary>
        /// Compares the text with each member's label case-sensitively; null, empty or unknown text
        /// returns null, e.g. "float" gives TFloat but "Float" gives null.
        /// </summary>
        private static VariableType? GetVariableType(string type)
        {
            if (string.IsNullOrEmpty(type)) { return null; }
            foreach (VariableType t in types)
            {
                if (Attribute.LabeledEnumAttribute.GetLabel(t).Equals(type)) { return t; }
            }
            return null;
        }

        /// <summary>
        /// Creates the output folder when the path names one that is missing, then saves ncdump's
        /// standard output, the CDL text, to cdlFilePath; returns ncdump's exit code, or -1 if it
        /// could not start.
        /// </summary>
        public static int Nc2Cdl(string ncFilePath, string cdlFilePath)
        {
            string cdlFilePathDir = Path.GetDirectoryName(cdlFilePath);
            if (!string.IsNullOrEmpty(cdlFilePathDir) && !Directory.Exists(cdlFilePathDir))
            {
                Directory.CreateDirectory(cdlFilePathDir);
            }
            return Execute("ncdump", QuoteArgument(ncFilePath), cdlFilePath);
        }

        /// <summary>
        /// ncgen writes the output file itself, so its standard output is read and discarded.
        /// </summary>
        public static int Cdl2Nc(string ncFilePath, string cdlFilePath)
        {
            return Execute("ncgen", "-o " + QuoteArgument(ncFilePath) + " " + QuoteArgument(cdlFilePath), null);
        }

        /// <summary>
        /// Puts double quotes around a path; a path that already contains a quote throws
        /// ArgumentException. A leading dash gets a current-directory prefix so the tool reads the
        /// argument as a file, e.g. -a.nc becomes "./-a.nc" where the separator is '/'.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (value.IndexOf('"') >= 0) { throw new ArgumentException("Invalid character in path.", nameof(value)); }
            if (value.StartsWith("-")) { value = "." + Path.DirectorySeparatorChar + value; }
            return "\"" + value + "\"";
        }

        /// <summary>
        /// Starts the tool directly, without a shell, and returns its exit code, or -1 when
        /// starting throws Win32Exception, as it does when the program cannot be found.
        /// </summary>
        private static int Execute(string fileName, string arguments, string outputFilePath)
        {
            string cmd = fileName + " " + arguments;
            var pr = new Process()
            {
                StartInfo =
                {
                    FileName = fileName,
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    RedirectStandardInput = false,
                    CreateNoWindow = true,
                    Arguments = arguments,
                }
            };
            try
            {
                pr.Start();
            }
            catch (Win32Exception ex)
            {
                LogWriter(string.Format("[{0}] {1}", cmd, ex.Message));
                return -1;
            }

            // Standard error is read in the background while standard output is consumed, so
            // neither redirected pipe can fill up and block the child while the other is being
            // read.
            var errTask = pr.StandardError.ReadToEndAsync();
            if (outputFilePath != null)
            {
                // Raw bytes are copied, so the file keeps the tool's own encoding; File.Create
                // overwrites any existing file.
                using (var output = File.Create(outputFilePath))
                {
                    pr.StandardOutput.BaseStream.CopyTo(output);
                }
            }
            else
            {
                pr.StandardOutput.ReadToEnd();
            }
            pr.WaitForExit();

            int retVal = pr.ExitCode;

            // Any stderr text is logged together with the command line, even when the exit code is
            // zero.
            string errStr = errTask.Result;
            if (!string.IsNullOrEmpty(errStr))
            {
                LogWriter(string.Format("[{0}] {1}", cmd, errStr));
            }
            pr.Close();

            return retVal;
        }

        private static int Execute(string cmd)
        {
            var pr = new Process()
            {
                StartInfo =
                {
                    FileName = Environment.GetEnvironmentVariable("ComSpec"),
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    RedirectStandardInput = false,
                    CreateNoWindow = true,
                    Arguments = "/c " + cmd,
                }
            };
            pr.Start();
            pr.WaitForExit();

            int retVal = pr.ExitCode;

            string errStr = pr.StandardError.ReadToEnd();
            if (!string.IsNullOrEmpty(errStr))
            {
                LogWriter(string.Format("[{0}] {1}", cmd, errStr));
            }
            pr.Close();

            return retVal;
        }

        private string CreateCommandPath(string cmd)
        {
            return cmd;
        }

        /// <summary>
        /// Leaves the file in place when a file named exclude exists in the same folder; otherwise
        /// deletes it if it exists.
        /// </summary>
        private static void DeleteFile(string filePath)
        {
            if (File.Exists(Path.Combine(Path.GetDirectoryName(filePath), "exclude"))) { return; }
            if (File.Exists(filePath)) { File.Delete(filePath); }
        }
    }
}
