using Microsoft.Win32;
using VMOLibrary.Utils;

namespace VMOLibrary.Servers
{
    /// <summary>
    /// Unity server that talks over a secure connection without requiring valid certificates; it
    /// plays over the phone through the Unity SOAP services as Unity8 does.
    /// </summary>
    class Unity7 : Unity8
    {
        public Unity7(object accountobj, AccountDataWrapper account, RegistryKey regkey, bool bTestOnly)
            : base(accountobj, account, regkey, bTestOnly)
        {
            m_RequireValidCertficates = false;
        }
    }
}
