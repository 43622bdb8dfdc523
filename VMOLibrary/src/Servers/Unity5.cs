using System.Windows.Forms;

using VMOLibrary.Utils;
using AddinExpress.MAPI;
using VMOLibrary.Constants;
using VMOLibrary.Logger;

namespace VMOLibrary.Servers
{
    class Unity5 : UnityServers 
    {
        /// <summary>
        /// Constructor
        /// 
        /// Initializes the communication settings for Unity 5.  
        /// </summary>
        public Unity5(object accountobj, AccountDataWrapper account, Microsoft.Win32.RegistryKey regkey, bool bTestOnly)
            : base(accountobj, account, regkey, bTestOnly)
        {
            // Runs after the base constructor, so this value replaces whatever the base set for
            // every Unity 5 account.
            m_SecureCommunications = true;
            m_RequireValidCertficates = false;

        }  

        /// <summary>
        /// Testing the account settings does not apply to Unity 5.  
        /// </summary>
        protected override ServerError TestAccountSettingsInternal()
        {
            // Always reports NotApplicable, whatever the account settings are, without contacting
            // the server.
            return ServerError.NotApplicable;
        }
        static NLoggerEndPoint logger = NLogger.GetLoggerModule("Unity5");
    }
}
