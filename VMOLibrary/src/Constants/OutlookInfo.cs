using System;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace VMOLibrary.Constants
{
    /// <summary>
    /// Provides static methods and properites providing information on the installed Outlook
    /// variant currently in use.
    /// </summary>
    public static class OutlookInfo
    {
        #region Private member data

        /// <summary>
        /// This holds Unknown and FullVersion holds null until Initialize runs.
        /// </summary>
        private static OutlookVersion m_Version;
        private static string m_fullVersion;

        #endregion

        #region Initialization and Termination

        /// <summary>
        /// Default constructor.
        /// </summary>
        static OutlookInfo()
        {
            m_Version = OutlookVersion.Unknown;
        }

        #endregion

        #region Module Control

        /// <summary>
        /// Indicates if the current version of Outlook is greater than a specified value.
        /// </summary>
        /// <param name="target">The target version to check against.</param>
        /// <returns>True if the current version is greater than the target, 
        /// false if less than or equal to.</returns>
        public static bool GreaterThan(OutlookVersion target)
        {
            // These comparisons use the enum's underlying values, so they hold only if
            // OutlookVersion values ascend with release order. Where Unknown sits in that order
            // decides the result before Initialize or for unrecognised versions.
            return (m_Version > target);
        }

        /// <summary>
        /// Indicates if the current version of Outlook is equal to or greater than
        /// a specified value.
        /// </summary>
        /// <param name="target">The target version to check against.</param>
        /// <returns>True if the current version is greater or equal to the target, 
        /// false if less.</returns>
        public static bool GreaterThanOrEqual(OutlookVersion target)
        {
            return (m_Version >= target);
        }

        /// <summary>
        /// Indicates if the current version of Outlook is less than a specified value.
        /// </summary>
        /// <param name="target">The target version to check against.</param>
        /// <returns>True if the current version is less than the target, false otherwise.</returns>
        public static bool LessThan(OutlookVersion target)
        {
            return (m_Version < target);
        }

        /// <summary>
        /// Indicates if the current version of Outlook is less than or equal to
        /// a specified value.
        /// </summary>
        /// <param name="target">The target version to check against.</param>
        /// <returns>True if the current version is less or equal to the target, 
        /// false otherwise.</returns>
        public static bool LessThanOrEqual(OutlookVersion target)
        {
            return (m_Version <= target);
        }

        /// <summary>
        /// Initializes the Outlook version information attributes.
        /// </summary>
        /// <param name="app">The top level Outlook application.</param>
        public static void Initialize(Outlook.Application app)
        {
            string ver = app.Version;
            // Only the major-version prefix is matched. For example, "16.0.4266.1001" maps to
            // OK2016. A "13" prefix has no branch, so it falls through to Unknown, as does any
            // other unlisted prefix.
            if (ver.StartsWith("11"))
                m_Version = OutlookVersion.OK2003;
            else if (ver.StartsWith("12"))
                m_Version = OutlookVersion.OK2007;
            else if (ver.StartsWith("14"))
                m_Version = OutlookVersion.OK2010;
            else if (ver.StartsWith("15"))
                m_Version = OutlookVersion.OK2013;
            else if (ver.StartsWith("16"))
                m_Version = OutlookVersion.OK2016;
            else
                m_Version = OutlookVersion.Unknown;
            // The full string keeps the build details that the enum drops. It is read from the
            // application again rather than taken from ver.
            m_fullVersion = app.Version;
            
        }

        #endregion

        #region Properties

        /// <summary>
        /// Indicates the Outlook verison in use.
        /// </summary>
        public static OutlookVersion Version
        {
            get
            {
                return m_Version;
            }
        }

        /// <summary>
        /// Indicates the full Outlook version and build information.
        /// </summary>
        public static string FullVersion
        {
            get
            {
                return m_fullVersion;
            }
        }

        /// <summary>
        /// Indicates if a the version of Outlook supports multiple Exchange accounts.
        /// Needed because no version of Exchange older than 2010 supports multiple
        /// accounts. As of May 2014, 2013 does not support multiple accounts either.
        /// </summary>
        public static bool SupportsMultipleExchangeAccounts
        {
            get 
            {
                // This is true for OK2010 only; OK2013, OK2016 and Unknown all return false.
                return m_Version == OutlookVersion.OK2010;
            }
        }

        #endregion
    }
}
