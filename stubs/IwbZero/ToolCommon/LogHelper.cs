// Stand-in for the IwbZero framework's LogHelper: writes through Castle's logger that ABP sets up,
// and to the console so a running service shows what it logs.
using System;
using Abp.Logging;

namespace IwbZero.ToolCommon.LogHelpers
{
    public static class LogHelper
    {
        public static void LogError(object source, Exception ex)
        {
            Write("ERROR", source, ex.ToString());
        }

        public static void LogError(object source, string message)
        {
            Write("ERROR", source, message);
        }

        public static void LogInfo(object source, string message)
        {
            Write("INFO", source, message);
        }

        public static void LogDebug(object source, string message)
        {
            Write("DEBUG", source, message);
        }

        private static void Write(string level, object source, string message)
        {
            var name = (source as Type ?? source?.GetType())?.Name;
            var line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {level} {name}: {message}";
            if (level == "ERROR") { Abp.Logging.LogHelper.Logger.Error(line); } else { Abp.Logging.LogHelper.Logger.Info(line); }
            Console.WriteLine(line);
        }
    }
}
