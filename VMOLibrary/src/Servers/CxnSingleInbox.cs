using Microsoft.Win32;
using VMOLibrary.CnxRestSvc;
using VMOLibrary.Utils;

namespace VMOLibrary.Servers
{
    /// <summary>
    /// Connection 8.5 for an Exchange account (single inbox) with single sign-on: no user name or
    /// password; the server name and the SIB token come from the Outlook profile (the values the
    /// server stores there as "SIBServer" and "SIBToken"), and requests carry the token.
    /// </summary>
    class CxnSingleInbox : CxnIntegrated
    {
        public CxnSingleInbox(object accountobj, AccountDataWrapper account, RegistryKey regkey, bool bTestOnly)
            : base(accountobj, account, regkey, bTestOnly)
        {
        }

        public override bool RequiresUsernameAndPassword()
        {
            return false;
        }

        public override bool IsSSOEnable()
        {
            return true;
        }

        /// <summary>
        /// Read from the profile the first time it is needed.
        /// </summary>
        public override string SIBToken
        {
            get
            {
                if (string.IsNullOrEmpty(m_SIBToken))
                {
                    m_SIBToken = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(CxnMessageAccessor.Mailboxdn, "SIBToken");
                }
                return m_SIBToken;
            }
        }

        /// <summary>
        /// The profile's server name; the saved host when the profile has none.
        /// </summary>
        public override string SIBServer
        {
            get
            {
                string profileServer = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(CxnMessageAccessor.Mailboxdn, "SIBServer");
                return string.IsNullOrEmpty(profileServer) ? m_SIBServer : profileServer;
            }
        }
    }
}
