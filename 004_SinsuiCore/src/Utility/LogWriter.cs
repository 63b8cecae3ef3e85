/*
 * Holds one shared Logger, which stays null until Init creates it in the log folder.
 */
using LoggerLib;

namespace SinsuiCore.Utility
{
    public class LogWriter
    {
        public const string LogFolder = ".\\\\log";

        public static Logger Log;

        public static void Init(LogLevel level)
        {
            Log = new Logger(LogFolder, level);
        }
    }
}
