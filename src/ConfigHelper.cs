/*
 * Holds process-wide settings in static fields and writes timestamped status lines to hourly log
 * files under a date folder. WriteLog builds the log path from Config.Drive and Config.Seperator,
 * creates missing folders through CreateDirectory, and then appends one line per call. Both
 * methods catch and discard every exception, so a logging or folder failure never reaches the
 * caller. Config is shared static state that callers must fill before logging, and DBLogic reads
 * ServerDbType from it.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.IO;

namespace RalleLor.DataSynchronization
{
    public class ConfigHelper
    {

        /// <summary>
        /// Every member is static, so all callers in the process share one copy of these settings.
        /// </summary>
        public class Config
        {
            /// <summary>
            /// These three string settings start as "0" until something assigns them.
            /// </summary>
            public static string IsCentralDataSynch = "0";
            public static string CentralQCTUrl = "0";
            public static string PlazaQCTUrl = "0";
            public static bool IsServerConnected = false;
            public static IConfiguration Configuration { get; set; }
            public static string? LocalConString { get; set; }
            public static DbConnectionType LocalDbType { get; set; }
            public static DbConnectionType ServerDbType { get; set; }
            public static string? Seperator { get; set; }
            public static string? Drive { get; set; }
            public static string? IsDataSynchType { get; set; }
            public static string? IsHistoryMaintain { get; set; }
            public static string? ServerConString { get; set; }

        }

        /// <summary>
        /// Identifies a database engine; DBLogic only acts on MySql, and every other value falls
        /// through its switches.
        /// </summary>
        public enum DbConnectionType
        {
            None,
            SqlServer,
            MySql,
            Oracle,
            Postgres,
            Other
        }
        /// <summary>
        /// Only OpertionType 0 gets a folder name; any other value leaves fileName empty, so the
        /// path gets two separators in a row.
        /// </summary>
        public static void WriteLog(string message, bool IsSuccess, int OpertionType = 0)
        {
            try
            {
                var fileName = "";
                if (OpertionType == 0)
                {
                    fileName = "ServerDataSynchronization";
                }

                // With Drive "C:\" and Seperator "\", this gives
                // C:\BelroTo\Log\ServerDataSynchronization\ followed by the current date as
                // yyyy-MM-dd; a null Drive falls back to the D: root.
                var directory = (Config.Drive == null ? "D:\\\\" : Config.Drive) + "BelroTo" + Config.Seperator + "Log" + Config.Seperator + fileName + Config.Seperator + DateTime.Now.ToString("yyyy-MM-dd");
                if (!Directory.Exists(directory))
                {
                    CreateDirectory(directory);
                }

                // Hour is unpadded in 0–23, so entries written at 9 AM and 2 PM go to 9.txt and
                // 14.txt.
                string logfile = directory + Config.Seperator + DateTime.Now.Hour.ToString() + ".txt";
                if (!File.Exists(logfile))
                {
                    // The empty using block closes the handle from File.Create at once, so the
                    // FileStream below can open the file.
                    using (File.Create(logfile)) { }
                }

                // FileShare.ReadWrite lets other readers and writers keep the file open while this
                // line is appended.
                using (var stream = new FileStream(logfile, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                {
                    var sw = new StreamWriter(stream);
                    // Each entry starts with a newline, so a new file's first line is blank and
                    // entries never run together.
                    sw.Write(Environment.NewLine);
                    sw.Write(DateTime.Now.ToString("HH:mm:ss.fff"));
                    sw.Write(" | " + message + ", Status=" + (IsSuccess ? "Success" : "Failed"));
                    sw.Flush();
                    sw.Close();

                }


            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Creates the path one segment at a time, splitting on Config.Seperator and building each
        /// longer prefix in turn.
        /// </summary>
        public static void CreateDirectory(String Path)
        {
            try
            {
                string[] folders = Path.Split(Config.Seperator);
                if (folders.Length > 0)
                {
                    String curP = "";
                    foreach (string folder in folders)
                    {
                        try
                        {
                            // For "D:\BelroTo\Log" with "\" as separator, the prefixes are "D:",
                            // "D:\BelroTo", then "D:\BelroTo\Log".
                            curP = curP.Length > 0 ? curP + Config.Seperator + folder : folder;
                            if (!Directory.Exists(curP))
                            {
                                // A failure on one prefix is caught inside the loop, so later
                                // segments are still tried.
                                Directory.CreateDirectory(curP);
                            }
                        }
                        catch
                        {

                        }

                    }
                }
            }
            catch (Exception)
            {
                // Handle the exception in case the directory doesn't exist 
                // and couldn't be created 
            }
        }




    }

}
