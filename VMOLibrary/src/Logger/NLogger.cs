using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Targets.Wrappers;
using System;

namespace VMOLibrary.Logger
{
    public static class NLogger
    {
        private const string LOG_LAYOUT = "${longdate} ${level:upperCase=true}: " +
                                          "${processname} ${processid} ${threadname} ${threadid} " +
                                          "${callsite} ${message} ${exception:format=ToString}";
        private const string LOG_FILENAME = "log.txt";

        private static FileTarget fileTarget = new FileTarget();
        private static AsyncTargetWrapper targetWrapper = new AsyncTargetWrapper();
        /// <summary>
        /// Error stays the level until the registry is read in initLogger.
        /// </summary>
        private static LogLevel logLevel = LogLevel.Error;

        // Initialize the logDir and call initLogger.
        private static string m_LogDir = "";
        /// <summary>
        /// m_LogDir must be set before initLogger, which creates the directory and builds file
        /// names from it.
        /// </summary>
        static NLogger()
        {
            // The trailing backslash lets file names be appended directly.
            m_LogDir = VMOLibrary.Constants.General.UserVMODirectory + "\\" + VMOLibrary.Constants.General.VMO_SUBDIRECTORY_LOGS + "\\";
            initLogger();
        }

        // this function is primarily used for archiving logs
        public static string GetLogDirectory
        {
            get
            {
                return m_LogDir;
            }
        }

        public static NLog.Logger GetLogger(string className)
        {
            return LogManager.GetLogger(className);
        }

        public static NLoggerEndPoint GetLoggerModule(string className)
        {
            return new NLoggerEndPoint(GetLogger(className), false);
        }

        /// <summary>
        /// The runtime type's full name is used, so a subclass gets its own logger. A null value
        /// throws NullReferenceException.
        /// </summary>
        public static NLog.Logger GetLogger(object value)
        {
            return LogManager.GetLogger(value.GetType().FullName);
        }

        public static void ChangeLogLevel(LogLevel log_Level)
        {
            logLevel = log_Level;
            SetLogLevelInRegistry();
            // The level is persisted first, then the whole NLog configuration is replaced with one
            // that uses the new level.
            SimpleConfigurator.ConfigureForTargetLogging(targetWrapper, logLevel);
        }

        public static LogLevel CurrentLogLevel
        {
            get
            {
                return logLevel;
            }
        }

        private static void initLogger()
        {
            fileTarget.Layout = LOG_LAYOUT;

            // Sets where the log file will be located.
            if (!System.IO.Directory.Exists(m_LogDir))
            {
                System.IO.Directory.CreateDirectory(m_LogDir);
            }

            fileTarget.FileName = m_LogDir + LOG_FILENAME;

            // Points to a folder where the archive files would be placed.
            fileTarget.ArchiveFileName = m_LogDir + @"archives/log.{#}.txt";

            // Specifies the clean up policy for archive files.
            fileTarget.ArchiveEvery = FileArchivePeriod.Day;
            // With rolling numbering the {#} in the archive name is 0 for the newest archive and
            // shifts older ones up.
            fileTarget.ArchiveNumbering = ArchiveNumberingMode.Rolling;
            // With daily archiving, seven files keep about one week of history before the oldest
            // is deleted.
            fileTarget.MaxArchiveFiles = 7;
            // The process keeps log.txt open between writes instead of reopening it for each
            // message.
            fileTarget.KeepFileOpen = true;
            fileTarget.Encoding = System.Text.Encoding.UTF8;

            // Read and initialize the logLevel from the registry.
            GetLogLevelFromRegistry();

            // Configure a wrapper target which logs the messages asynchronously on a separate thread.
            targetWrapper.WrappedTarget = fileTarget;
            // At most 1000 messages wait for the background writer. Under the Discard action set
            // below, further messages are dropped without an error.
            targetWrapper.QueueLimit = 1000;

            // Any message beyond the queue limit will be silently discarded.
            targetWrapper.OverflowAction = AsyncTargetWrapperOverflowAction.Discard;
            
            // Configure the logger to log information of certain level as specified by the user.
            SimpleConfigurator.ConfigureForTargetLogging(targetWrapper, logLevel);
        }

        /// <summary>
        ///  Gets log level from registry, if it is not present then set the default log level to ERROR.
        /// </summary>
        private static void GetLogLevelFromRegistry()
        {
            // Get log level from the registry.
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\Logging");
            // A missing value reads as empty. It is treated as Error, and that default is written
            // back.
            string storedLogLevel = (string)regKey.GetValue("LogLevel", "");
            if (storedLogLevel.Length == 0)
            {
                // Failed to find in the registry, set the default log level for this instance.
                logLevel = LogLevel.Error;
                // Save log level value to the registry.
                regKey.SetValue("LogLevel", logLevel.Name);
            }
            else
            {
                // Log levels are ERROR, DEBUG, INFO, WARN and FATAL.
                switch (storedLogLevel)
                {
                    // Matching is case-sensitive against LogLevel.Name as written by
                    // SetLogLevelInRegistry. Names such as "Trace" or "Off" fall to Error.
                    case "Debug":
                        logLevel = LogLevel.Debug;
                        break;
                    case "Info":
                        logLevel = LogLevel.Info;
                        break;
                    case "Warn":
                        logLevel = LogLevel.Warn;
                        break;
                    case "Error":
                        logLevel = LogLevel.Error;
                        break;
                    case "Fatal":
                        logLevel = LogLevel.Fatal;
                        break;
                    default:
                        logLevel = LogLevel.Error;
                        break;
                }
            }
            regKey.Close();
        }

        /// <summary>
        ///  Save the logLevel in the registry.
        /// </summary>
        private static void SetLogLevelInRegistry()
        {
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\Logging");
            // Save the user selected log level value to the registry.
            regKey.SetValue("LogLevel", logLevel.Name);
            regKey.Close();
        }

        /// <summary>
        /// This function is used to archive all the logs for VMO into a single .zip file
        /// and returns the path of that file.
        /// </summary>
        public static String archiveLogFiles()
        {
            // This path is returned even when the log directory is missing, and in that case
            // nothing is written.
            String zipFilePath = Constants.General.UserVMODirectory + "\\" + "LogFiles.zip";

            if (System.IO.Directory.Exists(m_LogDir))
            {
                using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
                {
                    // The whole directory goes into the zip, including the archives subfolder.
                    zip.AddDirectory(m_LogDir);
                    zip.Save(zipFilePath);
                }
            }
            return zipFilePath;
        }
    }
}
