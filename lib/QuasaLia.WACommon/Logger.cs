using System;
using System.Configuration;
using System.IO;

namespace QuasaLia.WACommon.Log
{
    public static class Logger
    {
        /// <summary>
        /// Appends the time, the message and the stack trace to the day's file in the folder that the
        /// LogFolder setting names, relative to the application's folder.
        /// </summary>
        public static void WriteErrorLog(Exception ex)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["LogFolder"]);
            Directory.CreateDirectory(folder);
            File.AppendAllText(Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd") + ".log"),
                DateTime.Now + " " + ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine);
        }
    }
}
