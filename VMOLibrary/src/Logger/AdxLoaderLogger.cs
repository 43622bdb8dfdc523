using Microsoft.Win32;
using NLog;
using System;
using System.Reflection;
using System.Xml;

namespace VMOLibrary.Logger
{
    /// <summary>
    ///  To control AdxLoaderLogging.
    /// </summary>
    public static class AdxLoaderLogger
    {
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("Nloggers");
        /// <summary>
        /// This must use the same formula as NLogger so the loader log goes to the same folder.
        /// </summary>
        private static string m_LogDir;

        static AdxLoaderLogger()
        {
            // Initialize the logDir.
            m_LogDir = VMOLibrary.Constants.General.UserVMODirectory + "\\" + VMOLibrary.Constants.General.VMO_SUBDIRECTORY_LOGS + "\\";
        }

        /// <summary>
        ///  Gets log level from registry, if it is not present then the default log level is ERROR.
        ///  Return true - if log level is Debug
        ///  Return false - if log level is Info/Error/Warn/Fatal
        /// </summary>
        private static bool IsCurrentLogLevelDebug()
        {
            // Get log level from the registry.
            RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\Logging");
            // A missing value counts as "Error" and, unlike NLogger, is not written back. Only
            // exactly "Debug" returns true.
            string storedLogLevel = regKey.GetValue("LogLevel", "Error").ToString();
            regKey.Close();
            if (storedLogLevel.Equals("Debug"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        ///  Updates the logging configuration for Adx Loader dlls.
        /// </summary>
        /// <param name="logOn"> true/false</param>
        public static void ChangeAdxLoadLogging(bool logOn)
        {
            // The request is compared with the stored level, so call this before the registry
            // level changes. Otherwise both branches skip and nothing is updated.
            if (logOn && !IsCurrentLogLevelDebug())
            {
                UpdateAdxLoaderLogging(true);
                UpdateAdxLoaderLogPath();
            }
            if (!logOn && IsCurrentLogLevelDebug())
            {
                UpdateAdxLoaderLogging(false);
                UpdateAdxLoaderLogPath();
            }
        }

        /// <summary>
        /// This function is used to activate the logging for Adx Loader based on the log level selected by user
        /// </summary>
        /// <param name="adxLogOn">true or false</param>
        private static void UpdateAdxLoaderLogging(bool adxLogOn)
        {
            UriBuilder uri = null;
            XmlDocument doc = null;
            string adxLoggingStatus = "false";
            try
            {
                if (adxLogOn)
                {
                    adxLoggingStatus = "true";
                }

                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                uri = new UriBuilder(codeBase);
                // CodeBase is a file URI with escaped characters such as %20, so it is unescaped
                // before being used as a path.
                string assemblyPath = Uri.UnescapeDataString(uri.Path);
                string assemblyDir = System.IO.Path.GetDirectoryName(assemblyPath);
                string xmlPath = assemblyDir + @"\" + "adxloader.dll.manifest";
                doc = new XmlDocument();
                // With no resolver, loading the manifest fetches no external DTDs or entities.
                doc.XmlResolver = null;

                // Loads the required config XML file for ADXLoader logging
                doc.Load(xmlPath);
                XmlNodeList nodes = doc.GetElementsByTagName("loaderSettings");
                for (int i = 0; i < nodes.Count; i++)
                {
                    // The switch is assumed to be the first attribute of each loaderSettings, since
                    // the write goes to Attributes[0].
                    nodes[i].Attributes[0].InnerText = adxLoggingStatus;
                }


                // Saves the document
                doc.Save(xmlPath);
            }
            catch (UnauthorizedAccessException ex)
            {
                logger.Error(ex.Message);

                logger.Error("For folder redirection, VMO needs to modify adxloader.dll.manifest file which is a configuration file created under VMO install directory by default. But VMO does not have privilege to modify it, Please provide the Full Control rights to the user for this file so as Folder redirection can be configured successfully");
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed. Callers get no signal, and
                // ChangeAdxLoadLogging still goes on to update the path.
                logger.Error("Exception caught: {0}\n{1}", ex.Message, ex.StackTrace);
            }
            finally
            {
                doc = null;
                uri = null;
            }
        }

        /// <summary>
        /// This function is used to add/modify the loaderSettings with Adx Loading log file location for VMO to log Addinxpress messages
        /// </summary>
        private static void UpdateAdxLoaderLogPath()
        {
            UriBuilder uri = null;
            XmlDocument doc = null;
            try
            {
                string codeBase = Assembly.GetExecutingAssembly().CodeBase;
                uri = new UriBuilder(codeBase);
                string assemblyPath = Uri.UnescapeDataString(uri.Path);
                string assemblyDir = System.IO.Path.GetDirectoryName(assemblyPath);
                string xmlPath = assemblyDir + @"\" + "adxloader.dll.manifest";
                doc = new XmlDocument();
                doc.XmlResolver = null;

                // Loads the required config XML file for ADXLoader log file path setting
                doc.Load(xmlPath);

                //creating the node with logfilelocation in adxloader.dll.manifest
                XmlNode rootE = doc.SelectSingleNode("configuration");
                XmlNode loaderSettings = null;
                foreach (XmlNode node in rootE.ChildNodes)
                {
                    if (node.Name == "loaderSettings")
                    {
                        loaderSettings = node;
                        // The element is detached here and re-appended at the end, so after saving
                        // loaderSettings is the last child of the root.
                        rootE.RemoveChild(node);
                    }
                }
                
                string textnodeData = null;
                XmlNode loaglocation = doc.CreateElement("logFileLocation");
                if (m_LogDir != null)
                {
                    loaglocation.InnerText = m_LogDir;
                    // The last child's text is compared so an identical path is not rewritten.
                    if (loaderSettings.LastChild != null)
                    {
                        textnodeData = loaderSettings.LastChild.InnerText;
                    }
                    if (m_LogDir != textnodeData
                        && loaderSettings.ChildNodes.Count < 1
                        && m_LogDir != "")
                    {
                        // The location is only appended when loaderSettings has no children.
                        loaderSettings.AppendChild(loaglocation);
                    }
                    else if (m_LogDir != textnodeData
                        && loaderSettings.ChildNodes.Count == 1
                        && m_LogDir != "")
                    {
                        // With exactly one child, that child is replaced. With two or more, the
                        // existing children are left unchanged.
                        loaderSettings.ReplaceChild(loaglocation, loaderSettings.FirstChild);
                    }
                }

                doc.DocumentElement.AppendChild(loaderSettings);

                // Saves the document
                doc.Save(xmlPath);
            }
            catch (UnauthorizedAccessException ex)
            {
                logger.Error(ex.Message);

                logger.Error("For folder redirection, VMO needs to modify adxloader.dll.manifest file which is a configuration file created under VMO install directory by default. But VMO does not have privilege to modify it, Please provide the Full Control rights to the user for this file so as Folder redirection can be configured successfully");
            }
            catch (Exception ex)
            {
                logger.Error("Exception caught: {0}\n{1}", ex.Message, ex.StackTrace);
            }
            finally
            {
                doc = null;
                uri = null;
            }
        }
    }
}
