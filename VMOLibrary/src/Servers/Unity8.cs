/*
 * Defines the Unity8 server kind on top of UnityServers, turning on secure communications and
 * certificate checks and adding TRaP support through a Unity7TrapImpl. GetTrap creates that trap
 * once and reuses it, and IsConnected logs in through it. Account tests use a separate trap
 * instance.
 */
using System;
using VMOLibrary.Logger;
using VMOLibrary.TRaP;
using VMOLibrary.Utils;
using Microsoft.Win32;

namespace VMOLibrary.Servers
{
    class Unity8 : UnityServers
    {
        static NLoggerEndPoint logger = NLogger.GetLoggerModule("Unity8");

        public Unity8(object accountobj, AccountDataWrapper account, RegistryKey regkey, bool bTestOnly)
            : base(accountobj, account, regkey, bTestOnly)
        {

            m_SecureCommunications = true;

            m_RequireValidCertficates = true; 
        }

        // Methods
        public override TrapBase GetTrap()
        {
            if (m_TRAP == null)
                m_TRAP = new Unity7TrapImpl(this);
            return m_TRAP;
        }

        public override String GetTRaPMsgID(Microsoft.Office.Interop.Outlook.MailItem msg)
        {
            // The TRaP ID is a fixed prefix followed by the EntryID, whereas UnityServers uses the
            // bare EntryID.
            return "02000200" + msg.EntryID;
        }

        public override bool IsConnected()
        {
            try
            {
                Unity7TrapImpl trap = (Unity7TrapImpl)GetTrap();
                trap.Login();
                return trap.m_Connected;
            }
            catch
            {
                // Any exception from the cast or the login is reported as not connected.
                return false;
            }
        }

        public override Boolean SupportsTRaP()
        {
            return true;
        }

        protected override ServerError TestAccountSettingsInternal()
        {
            using (logger.LogMethod())
            {
                Unity7TrapImpl tmpTrap = new Unity7TrapImpl(this);
                return tmpTrap.VerifyServer();
            }
        }
        // Fields
        private Unity7TrapImpl m_TRAP;
    }
}
