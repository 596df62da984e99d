// Stand-in for DiversityWorkbench.ExceptionHandling of the host program: appends errors to a
// log file beside the program.
using System;
using System.IO;

namespace DiversityWorkbench
{
    public static class ExceptionHandling
    {
        private static string ErrorLogFile
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrorLog.txt"); }
        }

        public static void WriteToErrorLogFile(Exception Exception)
        {
            WriteToErrorLogFile(Exception, null);
        }

        public static void WriteToErrorLogFile(Exception Exception, string SQL)
        {
            string Entry = DateTime.Now.ToString("s") + "\t" + Exception.Message + Environment.NewLine;
            if (!string.IsNullOrEmpty(SQL))
                Entry += "SQL: " + SQL + Environment.NewLine;
            File.AppendAllText(ErrorLogFile, Entry);
        }
    }
}
