/*
 * Localizes strings and message boxes from an embedded resource set and chooses the thread culture
 * from a per-user registry setting. The first GetLocalizedString call creates the resource manager
 * and sets the calling thread's UI and formatting cultures. It uses the registry choice if a
 * folder for it exists beside the assembly; when no choice is stored, it uses the thread's current
 * culture if installed, and otherwise en-US. SetSelectedLanguageInRegistry reapplies the culture
 * on the calling thread when the setting changes. The Show overloads all funnel into the
 * five-argument one, which adds right-to-left reading when the UI culture needs it and logs the
 * text and the result.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.XPath;
using System.Xml.Serialization;
using Microsoft.Win32;

using VMOLibrary.Logger;

using NLog;

namespace VMOLibrary.Utils
{
    public class LanguageUtils
    {
        private LanguageUtils()
        {
        }

        public static string GetLocalizedString(string str)
        {
            // The culture is set only once, on whichever thread makes the first call; other
            // threads keep their own cultures.
            if (m_resourceManger == null)
            {
                m_resourceManger = new ResourceManager("VMOLibrary.Resources.Localization.VMOAddIn",
                   Assembly.GetExecutingAssembly());
                SetLangugeCultureInApplication();
            }
            // GetString looks up using the thread's current UI culture and yields null for an
            // unknown key.
            return m_resourceManger.GetString(str);
        }

        public static string GetSafeLocalizedString(string str)
        {
            string res = GetLocalizedString(str);

            if (string.IsNullOrEmpty(res))
            {
                // This one key has a fixed fallback, used when the resource set has no value for
                // it.
                if( str.Equals("ViewMailCategory") )
                {
                    return "ViewMail";
                }

                // Any other missing key is returned wrapped in asterisks, e.g. "SaveFailed"
                // becomes "**SaveFailed**".
                return string.Format(CultureInfo.InvariantCulture, "**{0}**", str);
            }
            return res;
        }


        public static bool IsInstalled(string language)
        {
            string directory = GetApplicationBaseDirectory();

            if (!string.IsNullOrEmpty(language))
            {
                // Relies on the trailing backslash from GetApplicationBaseDirectory; "fr-FR"
                // checks for a folder named fr-FR next to the assembly.
                if (Directory.Exists(directory + language))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsCurrentLanguageRightToLeft()
        {
            return Thread.CurrentThread.CurrentUICulture.TextInfo.IsRightToLeft;
        }

        public static void SetSelectedLanguageInRegistry(string language)
        {
            RegistryKey registryCurrentUser = Registry.CurrentUser;
            string oldLanguage = GetSelectedLanguageFromRegistry();
            // CreateSubKey opens the key or creates it if missing, so the key exists before the
            // write below.
            RegistryKey registryCalranex = registryCurrentUser.CreateSubKey(@"SOFTWARE\Calranex Systems\ViewMail for Outlook\Language");

            // The comparison is ordinal, so a change of letter case alone counts as a new language
            // and triggers a rewrite and a reapply.
            if (!oldLanguage.Equals(language, StringComparison.Ordinal))
            {
                registryCalranex.SetValue("SelectedLanguage", language);
                // Reapplies the culture only on the calling thread.
                SetLangugeCultureInApplication();
            }
            registryCalranex.Close();
        }

        /// <summary>
        /// The ShowLocalized overloads treat the argument as a resource key, not as text.
        /// </summary>
        public static DialogResult ShowLocalized(string msgID, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultbtn)
        {
            return Show(GetSafeLocalizedString(msgID), buttons, icon, defaultbtn);
        }

        public static DialogResult ShowLocalized(string msgID, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(GetSafeLocalizedString(msgID), buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult ShowLocalized(string msgID, MessageBoxButtons buttons)
        {
            return Show(GetSafeLocalizedString(msgID), buttons, MessageBoxIcon.None);
        }

        public static DialogResult ShowLocalized(string msgID)
        {
            return Show(GetSafeLocalizedString(msgID), MessageBoxButtons.OK);
        }

        public static DialogResult Show(string msg, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultbtn)
        {
            // Zero means no options, giving left-to-right reading unless the check below sets
            // RtlReading.
            MessageBoxOptions options = 0;

            // Should dialog be left-to-right or right-to-left?
            if (LanguageUtils.IsCurrentLanguageRightToLeft())
            {
                options = MessageBoxOptions.RtlReading;
            }

            logger.Debug(CultureInfo.InvariantCulture, "Showing dialog box: text={0} caption={1} buttons={2}", msg, caption, buttons.ToString());

            DialogResult status = MessageBox.Show(msg, caption, buttons, icon, defaultbtn, options);

            logger.Debug(CultureInfo.InvariantCulture, "Dialog box returned: status={0}", status.ToString());

            return status;
        }

        public static DialogResult Show(string msg, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultbtn)
        {
            // Overloads without a caption use a localized title looked up by this fixed key.
            return Show(msg, GetSafeLocalizedString("CalranexViewMailForMicrosoftOutlook"), buttons, icon, defaultbtn);
        }

        public static DialogResult Show(string msg, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(msg, caption, buttons, icon, MessageBoxDefaultButton.Button1 );
        }

        public static DialogResult Show(string msg, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(msg, GetSafeLocalizedString("CalranexViewMailForMicrosoftOutlook"), buttons, icon, MessageBoxDefaultButton.Button1 );
        }

        public static DialogResult Show(string msg, string caption, MessageBoxButtons buttons)
        {
            return Show(msg, caption, buttons, MessageBoxIcon.None);
        }

        public static DialogResult Show(string msg, MessageBoxButtons buttons)
        {
            return Show(msg, GetSafeLocalizedString("CalranexViewMailForMicrosoftOutlook"), buttons, MessageBoxIcon.None);
        }

        public static DialogResult Show(string msg, string caption)
        {
            return Show(msg, caption, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string msg)
        {
            return Show(msg, GetSafeLocalizedString("CalranexViewMailForMicrosoftOutlook"), MessageBoxButtons.OK);
        }

        public static string GetSelectedLanguageFromRegistry()
        {
            RegistryKey registryCurrentUser = Registry.CurrentUser;
            RegistryKey registryCalranex = registryCurrentUser.CreateSubKey(@"SOFTWARE\Calranex Systems\ViewMail for Outlook\Language");
            // A missing value reads as the empty string, which SetLangugeCultureInApplication
            // treats as no choice made.
            String selectedLanguage = (String)registryCalranex.GetValue("SelectedLanguage", "");
            registryCalranex.Close();

            return selectedLanguage;
        }

        private static string GetApplicationBaseDirectory()
        {
            // CodeBase is a file URI; UriBuilder.Path keeps escapes such as %20, which
            // UnescapeDataString turns back into spaces.
            string codeBase = Assembly.GetExecutingAssembly().CodeBase;
            UriBuilder uri = new UriBuilder(codeBase);
            string path = Uri.UnescapeDataString(uri.Path);
            // The trailing separator is added because IsInstalled appends the culture name
            // directly.
            string directory = Path.GetDirectoryName(path) + @"\";
            return directory;
        }

        private static void SetLangugeCultureInApplication()
        {
            string    selectedLanguage  = GetSelectedLanguageFromRegistry();
            logger.Info("selectedLanguage = " + selectedLanguage);

            if (string.IsNullOrEmpty(selectedLanguage))
            {
                String currentCulture = Thread.CurrentThread.CurrentCulture.Name;
                logger.Info("currentCulture = " + currentCulture );

                if (IsInstalled(currentCulture))
                {
                    // Only the UI culture changes here; the formatting culture already matches it.
                    Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
                }
                else
                {
                    SetLanguageCulture(DEFAULT_CULTURE);
                }

            }
            else if (IsInstalled(selectedLanguage))
            {
                logger.Info("IsInstalled(selectedLanguage) = " + IsInstalled(selectedLanguage));
                SetLanguageCulture(selectedLanguage);
            }
            else
            {
                SetLanguageCulture(DEFAULT_CULTURE);
            }
            logger.Info("CurrentUICulture.Name = " + Thread.CurrentThread.CurrentUICulture.Name);

        }

        private static void SetLanguageCulture(string langCode)
        {
            // Both cultures are set so resource lookup and number and date formatting agree; new
            // CultureInfo throws for a name it does not recognise.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(langCode);
            Thread.CurrentThread.CurrentCulture = new CultureInfo(langCode);
        }

        private static NLog.Logger logger = NLogger.GetLogger("LanguageUtils");
        /// <summary>
        /// Created on the first GetLocalizedString call and reused from then on.
        /// </summary>
        private static ResourceManager m_resourceManger = null;
        private const string DEFAULT_CULTURE = "en-US";
    }
}
