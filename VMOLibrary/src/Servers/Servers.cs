/*
 * Keeps one process-wide set of voicemail server objects, one for each Outlook account whose
 * registry entry under the current profile's Servers key names a known server type, and tracks
 * which of them is the default. CreateInstance must run first. It builds the table of known types,
 * reads each account's stored Type, creates the matching server class by reflection, restores or
 * picks the default, and starts a background connection for each server. When each connection
 * finishes, ServerHasChanged is raised. After that, Instance returns the same object, whose
 * lookups map mail items to servers. Default-selection rules prefer servers that support
 * recording, and each change of default is written back to the registry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using VMOLibrary.Exceptions;
using VMOLibrary.Utils;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Linq;
using VMOLibrary.Audio;

namespace VMOLibrary.Servers
{
    public class Servers
    {
        /// <summary>
        /// The single shared instance. It is set by CreateInstance and reset to null if that call
        /// fails, so Instance throws until a creation succeeds.
        /// </summary>
        private static Servers m_inst = null;
        private static Logger.NLoggerEndPoint logger = Logger.NLogger.GetLoggerModule("Servers");

        /// <summary>
        /// Selects which rule SetDefaultServer applies: None leaves the default alone, ForceDefault
        /// always replaces it, and the other two replace it only under recording-capability
        /// conditions.
        /// </summary>
        public enum SetDefaultServerType { None, ForceDefault, AddingServer, InitializationWizard};

        #region server type constants

          /// <summary>
          /// Type strings stored in each account's registry key; CreateServer matches them against
          /// ServerInfo.Type to choose the class to instantiate.
          /// </summary>
          public const string SERVER_TYPE_UNITY_7_AND_8 = "Unity7and8";
          /// <summary>
          /// No entry in the server info map uses this value, so a stored Type of "Unity5" is
          /// logged as unknown and no server is created for that account.
          /// </summary>
          public const string SERVER_TYPE_UNITY_5 = "Unity5";

          public const string SERVER_TYPE_UNITY_7 = "Unity7";
          public const string SERVER_TYPE_UNITY_8 = "Unity8";

        public const string SERVER_TYPE_CONNECTION_7 = "Connection7";
        public const string SERVER_TYPE_CONNECTION_8_5_SIB = "Connection8.5 SIB";
        public const string SERVER_TYPE_CONNECTION_8_5_INT = "Connection8.5 IMAP";

        #endregion

        /// <summary>
        /// Name of the MAPI named property that SetPendingVoiceMessage writes and
        /// GetPendingVoiceMessageServer reads; its value is the account name of the server the
        /// message is meant for.
        /// </summary>
        protected const string VMO_HEADER_VOICESERVER_NAME = "X-vmo-voiceserver";
        private List<ServerInfo> m_serverInfoMap; // List of all of the server types
        private Dictionary<string, string> m_serverRemap; // Map of server types to remap
        /// <summary>
        /// Accounts whose stored Type was an old value rewritten through m_serverRemap.
        /// LoadAllServers reports them in a dialog once loading is done, and RemoveServer takes an
        /// account out again.
        /// </summary>
        private List<AccountDataWrapper> m_LegacyServerTypes = new List<AccountDataWrapper>();

        /// <summary>
        /// Private, so the only way to build the object is CreateInstance, which also attaches the
        /// Outlook objects and loads the servers.
        /// </summary>
        private Servers(string currentProfileName)
        {
            m_currentProfileName = currentProfileName;
            // The type table must exist before LoadAllServers runs, because CreateServer looks up
            // every stored Type in it.
            InitializeServerInfoMap();
        }

        /// <summary>
        /// The two Unity entries are added only on Outlook 2010 or later. On older versions a
        /// stored Unity7 or Unity8 type finds no entry and no server is created.
        /// </summary>
        private void InitializeServerInfoMap()
        {
            m_serverInfoMap = new List<ServerInfo>();
            //Unity7
            if (Constants.OutlookInfo.GreaterThanOrEqual(Constants.OutlookVersion.OK2010))
            {
                m_serverInfoMap.Add(new ServerInfo(typeof(Unity7), SERVER_TYPE_UNITY_7, LanguageUtils.GetSafeLocalizedString("VoicemailServerType_Unity7"), "", Constants.OlAccountType.Exchange, AudioMode.PlayBackOnly, true));
                m_serverInfoMap.Add(new ServerInfo(typeof(Unity8), SERVER_TYPE_UNITY_8, LanguageUtils.GetSafeLocalizedString("VoicemailServerType_Unity8"), "", Constants.OlAccountType.Exchange, AudioMode.PlayBackOnly, true));
            }

            //Connection7
            m_serverInfoMap.Add(new ServerInfo(typeof(Connection7), SERVER_TYPE_CONNECTION_7, LanguageUtils.GetSafeLocalizedString("VoicemailServerType_Cxn7and8"), "", Constants.OlAccountType.IMAP, AudioMode.Restricted, true));

            // Connection 8.5 IMAP
            m_serverInfoMap.Add(new ServerInfo(typeof(CxnIntegrated), SERVER_TYPE_CONNECTION_8_5_INT, LanguageUtils.GetSafeLocalizedString("VoicemailServerType_Cxn85_IMAP"), "", Constants.OlAccountType.IMAP, AudioMode.Restricted, true));

            // Connection 8.5
            m_serverInfoMap.Add
            (
                new ServerInfo
                    (
                        typeof(CxnSingleInbox), SERVER_TYPE_CONNECTION_8_5_SIB,
                        LanguageUtils.GetSafeLocalizedString("VoicemailServerType_Cxn85_SIB"), "", Constants.OlAccountType.Exchange,
                        AudioMode.Restricted, true
                    )
            );

            // Version remaps
            m_serverRemap = new Dictionary<string, string>();
            // A stored "Unity7and8" is treated as "Unity7", and the account is recorded as legacy.
            // For example, an account with Type "Unity7and8" becomes a Unity7 server on Outlook
            // 2010 or later and is listed in the legacy dialog. On older Outlook it is listed but
            // gets no server, because Unity7 is missing from the map.
            m_serverRemap.Add(SERVER_TYPE_UNITY_7_AND_8, SERVER_TYPE_UNITY_7);
        }


        /// <summary>
        /// Strict accessor: it logs and throws VMOException when CreateInstance has not succeeded;
        /// SafeInstance is the variant that returns null instead.
        /// </summary>
        public static Servers Instance
        {
            get
            {
                if (m_inst == null)
                {
                    logger.Error("Can't get an instance of the Servers object - it has not been initialized.  CreateInstance() has not been called.");
                    throw new VMOException("Can't get an instance of the Servers object - it has not been initialized.  CreateInstance() has not been called.");
                }

                return m_inst;
            }
        }

        /// <summary>
        /// Replaces any earlier instance on each call. m_inst is assigned before LoadAllServers so
        /// that the background completion handler, which goes through Instance, can reach the
        /// object. Any exception clears m_inst and is rethrown wrapped.
        /// </summary>
        public static Servers CreateInstance(Outlook.Application app, string profileName)
        {
            try
            {
                m_inst = new Servers(profileName);
                m_inst.m_OutlookApplication = app;
                m_inst.m_OutlookSession = app.Session;
                m_inst.LoadAllServers(app);
                return m_inst;
            }
            catch (Exception e)
            {
                m_inst = null;
                logger.ErrorException("Failed to create Servers object.", e);
                throw new Exception("Failed to create Servers object.", e);
            }
        }

        /// <summary>
        /// Returns null instead of throwing when no instance exists; only VMOException is caught,
        /// so other exceptions still propagate.
        /// </summary>
        public static Servers SafeInstance
        {
            get
            {
                try
                {
                    return Instance;
                }
                catch (VMOException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// True only on Outlook 2003 when an Exchange account exists but is not the first value
        /// enumerated from AccountInfoMap. With no Exchange account, or with Exchange first, it
        /// returns false.
        /// </summary>
        public static bool IsThisTheBadOutlook2003EmailAccountSituation()
        {
            if (Constants.OutlookInfo.Version == Constants.OutlookVersion.OK2003)
            {
                AccountInfo ai = AccountUtil.AccountInfoMap.Values.FirstOrDefault(x => x.AccountData.AccountType == Constants.OlAccountType.Exchange);
                if (ai != null && ai != AccountUtil.AccountInfoMap.Values.First())
                {
                    return true;
                }
            }

            return false;
        }

        public static void WarnAboutBadOutlook2003EmailAccountSituation()
        {
            LanguageUtils.ShowLocalized("ErrorOutlook2003ExchangeNotDefault");                        
        }

        /// <summary>
        /// Creates a server from an account's open registry key. The chosen class must have a
        /// constructor taking (account object, AccountDataWrapper, RegistryKey, bool); false here
        /// marks a persistent server. It returns null when the key is null or the Type is unknown.
        /// Created servers are added to m_Servers.
        /// </summary>
        private BaseServer CreateServer(object accountobj, AccountDataWrapper account, RegistryKey regkey)
        {
            BaseServer server = null;

            if (regkey != null)
            {
                String accountName = account.AccountName;
                // A missing Type value reads as "", which matches no entry and is logged as
                // unknown below.
                String strType = regkey.GetValue("Type", "").ToString();

                // If necessary, 'remap' an old type to a new type.
                if (m_serverRemap.ContainsKey(strType))
                {
                    strType = m_serverRemap[strType];
                    LegacyVoicemailServerTypesPresent(account);
                }

                // When no entry matches, the account is only logged; the caller gets null and no
                // default can be set from it.
                ServerInfo si = m_serverInfoMap.FirstOrDefault(x => x.Type == strType);
                if (si != null)
                {
                    server = Activator.CreateInstance(si.TypeClass, accountobj, account, regkey, false) as BaseServer;
                    m_Servers.Add(server);

                    logger.Debug("{1} server created for account {0}.", accountName, si.DisplayName);

                }
                else
                {
                    logger.Info( string.Format("Unknown server type for account {0}:{1}", accountName, strType));
                }
            }

            return server;
        }

        /// <summary>
        /// Loads every account's server in several stages: it reads the registry, builds the
        /// servers, settles the default, starts the connections and shows the legacy warning. The
        /// outer catch only logs and shows a message, so CreateInstance can still succeed with some
        /// or all servers missing.
        /// </summary>
        private void LoadAllServers(Outlook.Application Application)
        {
            Outlook.NameSpace mapisession = Application.Session;

            try
            {

                bool bAccountFailure = false;
                System.Text.StringBuilder sbAccountFailures = new StringBuilder();

                // The failure text is prepared up front; each failing account name is appended in
                // the loop and the dialog is shown only if at least one account failed.
                sbAccountFailures.AppendLine(LanguageUtils.GetSafeLocalizedString("FailedToLoadAServer")).AppendLine();

                string strFailureLogMsg;

                if (Constants.OutlookInfo.Version >= Constants.OutlookVersion.OK2010)
                {
                    strFailureLogMsg = LanguageUtils.GetSafeLocalizedString("FailureGetLogOutlook2010");
                }
                else
                {
                    strFailureLogMsg = LanguageUtils.GetSafeLocalizedString("FailureGetLogOutlook2003and2007");
                }

                RegistryKey regkeyServers;
                string strDefaultServerKeyValue = "";

                try
                {
                    // CreateSubKey opens the key or creates it if absent, so a first run yields an
                    // empty Servers key and no DefaultServer value, which is read as "".
                    regkeyServers = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\Profiles\\" + m_currentProfileName + "\\Servers");

                    if (regkeyServers != null)
                    {
                        try
                        {
                            strDefaultServerKeyValue = regkeyServers.GetValue("DefaultServer", "").ToString();
                        }
                        catch (Exception e)
                        {
                            strDefaultServerKeyValue = "";
                            logger.ErrorException("Failed to read the default server from the registry.", e);
                        }
                    }
                }
                catch (Exception e)
                {
                    // With the key unavailable, the account loop below is skipped entirely and no
                    // servers are created.
                    regkeyServers = null;
                    logger.ErrorException("Failed to read voice mail account information from the registry.", e);

                    StringBuilder sbLoadError = new StringBuilder();
                    sbLoadError.AppendLine(LanguageUtils.GetSafeLocalizedString("FailedToReadRegistry")).AppendLine();
                    sbLoadError.Append(strFailureLogMsg);

                    LanguageUtils.Show(sbLoadError.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }


                if (mapisession != null && regkeyServers != null)
                {
                    String currentAccountName = "";

                    foreach (AccountInfo ai in AccountUtil.AccountInfoMap.Values)
                    {
                        try
                        {
                            currentAccountName = ai.DisplayName;
                            // This also creates an empty key for accounts never configured. Its
                            // Type then reads as "", and CreateServer logs it as unknown. The key
                            // is handed to the server and is not closed here.
                            RegistryKey regkeyAccount = regkeyServers.CreateSubKey(currentAccountName);

                            BaseServer pServer = CreateServer(ai.AccountObject, ai.AccountData, regkeyAccount);

                            if (pServer != null)
                            {
                                // The stored DefaultServer value is compared with the account's
                                // display name, which is the name WriteDefaultServerToRegistry
                                // stores from the server's AccountName.
                                if (strDefaultServerKeyValue == currentAccountName)
                                {
                                    m_Default = pServer;
                                }
                            }
                        }
                        catch (Exception exMessagingLoop)
                        {
                            try
                            {
                                // A failure in one account does not stop the loop; its name is
                                // collected for the warning and the next account is tried.
                                sbAccountFailures.AppendLine(currentAccountName);
                                bAccountFailure = true;
                                logger.ErrorException("Failed to create voice mail account for {0}", currentAccountName, exMessagingLoop);
                            }
                            catch (Exception eLogging)
                            {
                                logger.ErrorException("An exception occured while logging a prior exception.", eLogging);
                            }
                        }
                    }

                    // If the stored default named no loaded server, for example because that
                    // account was removed, a new default is picked, and the registry value is
                    // rewritten by PickNewDefaultServer.
                    if (m_Default == null && m_Servers.Count > 0)
                         PickNewDefaultServer();

                    if (bAccountFailure)
                    {
                        sbAccountFailures.AppendLine().Append(strFailureLogMsg);
                        LanguageUtils.Show(sbAccountFailures.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }

                // Each server keeps its own account key; the Servers key is not needed any more.
                if (regkeyServers != null)
                    regkeyServers.Close();
            }
            catch (Exception e)
            {
                logger.ErrorException("An exception occured while loading voice mail server information. ViewMail functionality will be limited or not available at all. ", e);
                LanguageUtils.ShowLocalized("FailedToInitialize");
            }
            try
            {
                // Runs even after a loading failure, over whatever servers were created. Each
                // server gets its own asynchronous job: EstablishConnection runs as the work, then
                // ServerHasChanged is raised on completion.
                foreach (BaseServer pServer in this.ServerList)
                {
                    if(pServer != null)
                    {
                        VMOLibrary.Asynch.AsynchServerBased.CreateAndStart
                            ( pServer, 
                              new VMOLibrary.Asynch.AsynchOnWork(asynch_EstablishConnectionToServer), 
                              new VMOLibrary.Asynch.AsynchOnDone(asynch_HandleServersHasChanged), 
                              null );
                    }
                }
            }
            catch (Exception ex)
            {
                logger.ErrorException("Failed to retrieve the user settings on the mail server.", ex);
            }
                        
            // Legacy accounts were recorded by CreateServer during the loop, so this warning comes
            // after all accounts have been processed.
            if (m_LegacyServerTypes.Count > 0)
            {
                DisplayLegacyVoicemailAccountsError();
            }
        }

        private void LegacyVoicemailServerTypesPresent(AccountDataWrapper account)
        {
            if (account != null)
            {
                m_LegacyServerTypes.Add(account);
            }
        }

        public ReadOnlyCollection<AccountDataWrapper> GetLegacyVoicemailServerTypesList()
        {
            return m_LegacyServerTypes.AsReadOnly();
        }

        /// <summary>
        /// Builds one message from the localized heading followed by one legacy account name per
        /// line.
        /// </summary>
        private void DisplayLegacyVoicemailAccountsError()
        {
            if (m_LegacyServerTypes.Count > 0)
            {
                StringBuilder msg = new StringBuilder(LanguageUtils.GetSafeLocalizedString("LegacyVoicemailServerTypesPresent"));
                foreach (AccountDataWrapper account in m_LegacyServerTypes)
                {
                    msg.AppendLine(account.AccountName);
                }
                LanguageUtils.Show(msg.ToString(), MessageBoxButtons.OK);
            }
        }


        /// <summary>
        /// Work callback for the per-server job; it does nothing if the job is not server-based.
        /// </summary>
        private void asynch_EstablishConnectionToServer(VMOLibrary.Asynch.AsynchBase asynch)
        {
            VMOLibrary.Asynch.AsynchServerBased asynchServer = asynch as VMOLibrary.Asynch.AsynchServerBased;
            
            if(asynchServer != null)
            {
                asynchServer.Server.EstablishConnection();  // Re-establish any necessary precursors to server communication
            }

        }

        /// <summary>
        /// Completion callback. It goes through Servers.Instance, which throws if the instance has
        /// since been cleared, and it raises the event whether or not the work failed.
        /// </summary>
        private void asynch_HandleServersHasChanged(VMOLibrary.Asynch.AsynchBase asynch, Exception e)
        {
            Servers.Instance.TriggerServersHaveChanged();
        }


        /// <summary>
        /// Builds a throwaway server for testing: no registry key is passed, true marks it
        /// temporary, and it is not added to m_Servers. ServerInfoByType throws for an unknown
        /// type.
        /// </summary>
        private static BaseServer CreateTemporaryServer(object accountobj, AccountDataWrapper account, string serverType) 
        {
            ServerInfo info = Servers.Instance.ServerInfoByType(serverType);
            Type t = info.TypeClass;
            return Activator.CreateInstance(t, accountobj, account, null, true) as BaseServer;            
        }

        /// <summary>
        /// Clears the caller's list and refills it from the server type's audio mode and the
        /// requested role. A null list or null info leaves everything untouched. PlayBackOnly with
        /// the Compose role, and any other mode, leave the list empty. PlayBackOnly with NeedServer
        /// uses the playback devices; without NeedServer it keeps only the local devices that
        /// support playback.
        /// </summary>
        public static void GetCurrentlyAvailableAudioDevices(ServerInfo serverinfo, AudioDeviceRole role, ref List<VMOAudioDevice> devices)
        {
            if (devices != null && serverinfo != null)
            {
                devices.Clear();

                if (serverinfo.AudioMode == AudioMode.PlayBackOnly)
                {
                    if (role == AudioDeviceRole.Playback)
                    {
                        if (serverinfo.NeedServer)
                        {
                            foreach (VMOAudioDevice ad in AudioDeviceManager.PlaybackDevices())
                            {
                                devices.Add(ad);
                            }
                        }
                        else
                        {
                            //This replicates the previous behavior
                            foreach (VMOAudioDevice ad in AudioDeviceManager.LocalDevices())
                            {
                                if (ad.SupportsPlayback)
                                {
                                    devices.Add(ad);
                                }
                            }

                        }
                    }
                }
                else if (serverinfo.AudioMode == AudioMode.FullMixAndMatch || serverinfo.AudioMode == AudioMode.Restricted)
                {
                    if (role == AudioDeviceRole.Playback)
                    {
                        foreach (VMOAudioDevice ad in AudioDeviceManager.PlaybackDevices())
                        {
                            devices.Add(ad);
                        }
                    }
                    else if (role == AudioDeviceRole.Compose)
                    {
                        foreach (VMOAudioDevice ad in AudioDeviceManager.RecordDevices())
                        {
                            devices.Add(ad);
                        }
                    }
                }
            }
        }

        #region Public Accessors

        public event EventHandler<EventArgs> ServerHasChanged;

        /// <summary>
        /// Get the Outlook Profile name for the current profile.
        /// </summary>
        public string ProfileName
        {
            get
            {
                return m_currentProfileName;
            }
        }

        /// <summary>
        /// Returns the server type map
        /// </summary>
        public List<ServerInfo> ServerInfoMap
        {
            get
            {
                return m_serverInfoMap;
            }
        }

        /// <summary>
        /// Retrieve the server info structure by the given server's constant type name.
        /// <para/> i.e. Servers.Instance.ServerInfoByType(Servers.SERVER_TYPE_CONNECTION_7);
        /// </summary>
        /// <param name="TypeName"></param>
        /// <returns></returns>
        public ServerInfo ServerInfoByType(String TypeName)
        {
            // Exact, case-sensitive match on the type string; unlike the lookups below it throws
            // rather than returning null.
            ServerInfo info = m_serverInfoMap.FirstOrDefault(x => x.Type == TypeName);
            if (info == null)
                throw new Exception("No server info of type: " + TypeName);
            return info;
        }

        public Outlook.Application OutlookApplication
        {
            get
            {
                return this.m_OutlookApplication;
            }
        }

        public Outlook.NameSpace OutlookSession
        {
		    get
		    {
			    return m_OutlookSession;
		    }
        }

        /// <summary>
        /// Public entry for adding an account. With bTestOnly false it writes the Type into the
        /// account's registry key (creating the key) and builds a persistent server that joins
        /// m_Servers. With bTestOnly true it only builds a temporary server. Any exception is
        /// logged and yields null.
        /// </summary>
        public BaseServer CreateServer(object accountobj, AccountDataWrapper account, String serverType, bool bTestOnly)
        {
            BaseServer pSrv = null;

            try
            {
                if (!bTestOnly)
                {
                    String accountName = account.AccountName;
                    RegistryKey SrvKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\Profiles\\" + m_currentProfileName + "\\Servers\\" + accountName);    //#NOLOC
                    SrvKey.SetValue("Type", serverType);

                    pSrv = CreateServer(accountobj, account, SrvKey);
                }
                else
                {
                    pSrv = CreateTemporaryServer(accountobj, account, serverType);
                }

            }
            catch (Exception e)
            {
                logger.ErrorException("Failed to invoke member to retrieve the current profile name from the current Outlook session!", e);
                return null;
            }

            return pSrv;
        }

        /// <summary>
        /// Semantically Return a reference to the message as it is in an inbox.
        /// </summary>
        public Outlook.MailItem GetMessageReference(Outlook.MailItem msg)
        {
            try
            {
                if (msg != null)
                {
                    object parent = msg.Parent;

                    // look for a folder with a voicemail dir
                    Outlook.MAPIFolder mapiFolder = parent as Outlook.MAPIFolder;
                    // Only a parent that is a folder is used; for any other parent the method
                    // returns null.
                    if (mapiFolder != null)
                    {
                        try
                        {
                            // Fetches the item again from the session, using the message's entry
                            // id and its parent folder's store id, so the caller gets a separate
                            // reference to the same stored message.
                            object obj = m_OutlookSession.GetItemFromID(msg.EntryID, mapiFolder.StoreID);
                            if (obj != null)
                            {
                                Outlook.MailItem mi = obj as Outlook.MailItem;
                                if (mi != null)
                                {
                                    return mi;
                                }

                                // release the obj if we got here
                                ComUtil.ReleaseComObject(obj);
                            }
                        }
                        finally
                        {
                            // clean up the parent when we are done with it
                            ComUtil.ReleaseComObject(parent);
                        }
                    }
                }

                return null;
            }
            catch (System.Runtime.InteropServices.COMException primaryexception)
            {
                logger.InfoException("Exception while trying to get a message reference", primaryexception);
                throw; // pass exception on up
            }
        }

        /// <summary>
        /// Same lookup as above from raw ids. A non-mail item is released and yields null, while
        /// COM errors are logged and rethrown.
        /// </summary>
        public Outlook.MailItem GetMessageReference(string entryID, string storeID)
        {
            try
            {
                object obj = m_OutlookSession.GetItemFromID(entryID, storeID);
                if (obj != null)
                {
                    Outlook.MailItem mi = obj as Outlook.MailItem;
                    if (mi != null)
                    {
                        return mi;
                    }

                    // release the obj if we got here
                    ComUtil.ReleaseComObject(obj);
                }

                return null;
            }
            catch (System.Runtime.InteropServices.COMException primaryexception)
            {
                logger.InfoException("Exception while trying to get a message reference with entryID and storeID", primaryexception);
                throw; // pass exception on up
            }
        }

        /// <summary>
        /// Wraps the folder-based lookup; COM errors become null, and other exceptions still
        /// propagate.
        /// </summary>
        public Outlook.MailItem GetMessageReferenceSafe(Outlook.MailItem msg)
        {
            try
            {
                return GetMessageReference(msg);
            }
            catch(System.Runtime.InteropServices.COMException)
            {
                return null;
            }
        }

        /// <summary>
        /// Determines if the message is a voice message that did not come from any server
        /// and will determine the proper server based configuration to give it.
        /// <para/> -- But this method is only used during server creation! 
        /// </summary>
        public BaseServer GetPendingVoiceMessageServer(Outlook.MailItem msg)
        {
            // Any failure reading the property, such as a message without it, counts as "no
            // pending server".
            string serverName = "";
            try
            {
                serverName = MAPIHelper.MAPIHelper.GetMAPINamedProp(msg, VMO_HEADER_VOICESERVER_NAME);
            }
            catch
            {
                serverName = "";
            }

            // return the server with the given name.
            if (serverName == null || serverName == "")
                return null;
            // Looks the stored name up among the loaded servers, so a name of an account that has
            // no loaded server yields null.
            return GetServerByAccount(serverName);
        }


        /// <summary>
        /// Removes a server from our collections and deletes it.
        /// This would be used for things like removing a voicemail account, or if
        /// we need to do a removal and re-add.
        /// 
        /// Typically in a removal the provider would also be required to be uninstalled/deleted
        /// </summary>
        /// <param name="server"></param>
        public void RemoveServer(BaseServer server)
        {
            // The legacy entry is matched by the server's AccountData object, so the account no
            // longer appears in GetLegacyVoicemailServerTypesList. After removal from the list,
            // the server's own Delete runs.
            m_LegacyServerTypes.Remove(server.AccountData);
            m_Servers.Remove(server);
            server.Delete();
        }
 
        /// <summary>
        /// Removes the server by the given account and deletes it.
        /// This would be used for things like removing a voicemail account, or if
        /// we need to do a removal and re-add.
        /// </summary>
        /// <param name="accountName"></param>
        public void RemoveServerByAccount(string accountName)
        {
            // Does nothing when no loaded server has that exact account name.
            BaseServer server = GetServerByAccount(accountName);
            if (server != null)
            {
                RemoveServer(server);
            }
        }
        
        #region Used for Sorting/Special Display

        /// <summary>
        /// True when the message carries the pending-server property naming a loaded server's
        /// account.
        /// </summary>
        public bool IsPendingVoiceMessage(Outlook.MailItem msg)
        {
            return !(GetPendingVoiceMessageServer(msg) == null);
        }

        /// <summary>
        /// This takes a STaticServer of whatever sort and sets the default
        /// Probably used when the user changes there default account.
        /// </summary>
        public bool SetDefaultServer(BaseServer server, SetDefaultServerType type)
        {
            // The result is the helper's own; None changes nothing and returns false.
            bool ret = false;

            // Rejects null and servers not in m_Servers before applying the chosen rule, so only
            // loaded servers can become the default.
            if (server == null)
            {
                logger.Error("Can not set the default server NULL.");
                ret = false;
            }
            else if (!m_Servers.Contains(server))
            {
                logger.Error("Can't set default server to: {0}.  The server is not in the list of servers.", server.AccountName);
                ret = false;
            }
            else
            {
                switch (type)
                {
                    case SetDefaultServerType.None:
                        break;

                    case SetDefaultServerType.AddingServer:
                        ret = SetDefaultServerAddingServer(server);
                        break;

                    case SetDefaultServerType.ForceDefault:
                        ret = SetDefaultServerForce(server);
                        break;

                    case SetDefaultServerType.InitializationWizard:
                        ret = SetDefaultServerFromInitializationWizard(server);
                        break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Replaces the default only if there is none, or if the new server supports recording and
        /// the current default does not. For example, a recording server added while a
        /// playback-only default is set takes over. When both record, nothing changes and false is
        /// returned.
        /// </summary>
        private bool SetDefaultServerAddingServer(BaseServer server)
        {
            bool ret = false;

            if (m_Default == null || (server.SupportsRecording() && !m_Default.SupportsRecording()))
            {
                // we have a good candidate for default so switch it out
                m_Default = server;
                ret = WriteDefaultServerToRegistry();
            }

            return ret;
        }

        private bool SetDefaultServerForce(BaseServer server)
        {
            m_Default = server;
            return WriteDefaultServerToRegistry();
        }

        /// <summary>
        /// Of the four recording combinations, only one keeps the current default: the new server
        /// does not record but the current default does. Every other case makes the new server the
        /// default and writes it. The result is true for any non-null server, whatever the registry
        /// write returns.
        /// </summary>
        private bool SetDefaultServerFromInitializationWizard(BaseServer server)
        {
            bool ret = false;

            if (server != null)
            {
                bool serverPerformsRecording = server.SupportsRecording();
                bool defaultPerformsRecording;
                
                //If the current default is null, and we have a server, set it is the default,
                if (m_Default == null)  
                {
                    m_Default = server;
                    WriteDefaultServerToRegistry();
                }
                else  // Now we check to see if the server or the default currently performs recording....
                {
                    defaultPerformsRecording = m_Default.SupportsRecording();

                    if((serverPerformsRecording && !defaultPerformsRecording) || //If the server does recording and the current default doesn't, set the new server to default.
                       (!serverPerformsRecording && !defaultPerformsRecording) || 
                        (serverPerformsRecording && defaultPerformsRecording))
                    { 
                        m_Default = server;
                        WriteDefaultServerToRegistry();
                    }
                    else if (!serverPerformsRecording)
                    {
                        defaultPerformsRecording = m_Default.SupportsRecording();													  
                    }
                }

                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// Writes the default's AccountName as DefaultServer, or removes the value when there is no
        /// default. If that value does not exist, DeleteValue throws, and the catch returns false.
        /// True only when the key opened and the change was made.
        /// </summary>
        private bool WriteDefaultServerToRegistry()
        {
            bool ret = false;
            try
            {
                // The key is opened or created and disposed on each call, unlike the per-server
                // keys handed out in LoadAllServers.
                using (RegistryKey SrvKey = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\Profiles\\" + m_currentProfileName + "\\Servers"))
                {
                    if (SrvKey != null)
                    {
                        if (m_Default == null)
                            SrvKey.DeleteValue("DefaultServer");
                        else
                            SrvKey.SetValue("DefaultServer", m_Default.AccountName);

                        ret = true;
                    }
                }
            }
            catch (Exception e)
            {
                logger.ErrorException(e.Message, e);
                ret = false;
            }
            return ret;
        }


        /// <summary>
        /// This sets the property in the message that denotes that it has waited.
        /// As well as which account it should have been delivered to.
        /// </summary>
        public void SetPendingVoiceMessage(Outlook.MailItem msg, BaseServer targetServer)
        {
            SetPendingVoiceMessage(msg, targetServer.AccountName);
        }

        /// <summary>
        /// Stores the target account name in the named property that GetPendingVoiceMessageServer
        /// later reads back. A message marked this way resolves to that account's server, if it is
        /// loaded.
        /// </summary>
        public void SetPendingVoiceMessage(Outlook.MailItem msg, string targetServer)
        {
            VMOLibrary.MAPIHelper.MAPIHelper.SetMAPINamedProp(msg, VMO_HEADER_VOICESERVER_NAME, targetServer);
        }

        /// <summary>
        /// The handler is copied to a local before the null check, so a subscriber detaching
        /// between check and call cannot cause a null call. An exception from one subscriber is
        /// logged, and any later subscribers in the invocation list are not called.
        /// </summary>
        public void TriggerServersHaveChanged()
        {
            EventHandler<EventArgs> handler = ServerHasChanged;
            if (handler != null)
            {
                try
                {
                    handler(null, null);
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Exception while notifing of server change", ex);
                }
            }
        }

        /// <summary>
        /// Sent messages are matched through the sending account; unsent ones through the
        /// pending-server property.
        /// </summary>
        public bool IsAVoiceMail(Outlook.MailItem msg)
        {
            return !(GetServerByMsg(msg) == null);
        }

        /// <summary>
        /// Clears the default, then takes the first server in load order that supports recording,
        /// otherwise the first server. The result is always written to the registry, so with no
        /// servers the DefaultServer value is removed.
        /// </summary>
        public void PickNewDefaultServer()
        {
            m_Default = null;
            if (m_Servers.Count > 0)
            {
                // Look for one that does playback/recording via UI
                foreach (BaseServer server in m_Servers)
                {
                    if (server.SupportsRecording())
                    {
                        m_Default = server;
                        break;
        }
    }

                // Just take the first one if there isn't one for playback/recording via UI
                if (m_Default == null)
                {
                    m_Default = m_Servers[0];
                }
            }

            WriteDefaultServerToRegistry();
        }

        /// <summary>
        /// May return null when no server is loaded or none has been chosen.
        /// </summary>
        public BaseServer Default() 
        {
            return m_Default; 
        }

        public BaseServer GetServerByServerType(String serverType)
        {
            // Returns the first loaded server of that type in load order, or null.
            return m_Servers.FirstOrDefault(x => x.Type == serverType);
        }

        /// <summary>
        /// This returns all of the server accounts that we have someway of recording a Voice Message with
        /// i.e. via TUI or UI.
        /// </summary>
        public ReadOnlyCollection<BaseServer> ServerListThatSupportsRecording()
        {
            // A new list is built on each call, so the result does not follow later additions or
            // removals.
            var list = m_Servers.Where(x => x.AudioMode != AudioMode.PlayBackOnly).ToList();
            return list.AsReadOnly();
        }

    	/// <summary>
        /// This returns all of the server accounts that we have someway of playing back a Voice Message 
        /// </summary>
        public ReadOnlyCollection<BaseServer> ServerListThatSupportsPlayback()
        {
            var list = m_Servers.Where(x => x.AudioMode != AudioMode.RecordOnly).ToList();
            return list.AsReadOnly();
        }

        /// <summary>
        /// A read-only view over the live list, so it reflects servers added or removed after it
        /// was obtained.
        /// </summary>
        public ReadOnlyCollection<BaseServer> ServerList
        {
            get
            {
                return this.m_Servers.AsReadOnly();
            }
        }

        public BaseServer GetServerByAccount(string accountName)
        {
            // Exact, case-sensitive account-name match; null when no loaded server has that name.
            return m_Servers.FirstOrDefault(x => x.AccountName == accountName);
        }

        public BaseServer GetServerByMsg(Outlook.MailItem msg)
        {
            try
            {
                // Reading Sent can raise a COM error; that is logged and the message is treated as
                // belonging to no server.
                if (msg.Sent)
                {
                    return GetServerBySendingAccount(msg);
                }
                else           
                {
                    return GetPendingVoiceMessageServer(msg);
                }
        }
        catch (System.Runtime.InteropServices.COMException primaryexception)
        {
            logger.Info("Comexception : " + primaryexception);
        }
        return null;
        }

        /// <summary>
        /// This checks all of the properties and headers that we can trust to find what 
        /// account this message was sent with.
        /// </summary>
        public BaseServer GetServerBySendingAccount(Outlook.MailItem msg)
        {
            BaseServer BestBet = null;

            // This will be the actual property that is set by Outlook when sending a message
            // in versions of 2007 or greater
            // however it may not be there in 2002 - 2003.
            string foundSendingAccountName = VMOLibrary.Utils.MessagePropertyUtils.GetSendUsingAccountDisplayName(msg);
            if (!String.IsNullOrEmpty(foundSendingAccountName))
                BestBet = GetServerByAccount(foundSendingAccountName);

            // This will return the account using the a property set by 
            // exchange but not set by 03.
            if (BestBet == null)
            {
                try
                {
                    foundSendingAccountName = MAPIHelper.MAPIHelper.GetCommonIDProperty(msg.MAPIOBJECT, Constants.MAPISchema.MAPI_MSG_INETACCOUNT_NAME);
                    if (!String.IsNullOrEmpty(foundSendingAccountName))
                        BestBet = GetServerByAccount(foundSendingAccountName);
                }
                catch
                {
                }
            }

            if (BestBet == null)
            {
                // As an additional step, iterate through all of our servers to see 
                // if any of them can claim they are the origin of this message.    
                List<BaseServer> servers = m_Servers.Where(x => x.MessageClassName == msg.MessageClass || msg.MessageClass == "IPM.Note.Voice.Unity").ToList();
                if (servers.Count == 1)
                    return servers[0];
            }

            // This is a special situation for Outlook 2003.  We need to allow the
            // scenario where there is only one account, but its not the first account
            // and proceed.
            if (BestBet == null && Constants.OutlookInfo.Version == Constants.OutlookVersion.OK2003 && AccountUtil.AccountInfoMap.Count == 1 && m_Servers.Count == 1)
            {
                Constants.OlAccountType actualType = m_Servers[0].ServerInfo.OutlookAccountType;
                if (actualType == Constants.OlAccountType.Exchange || actualType == Constants.OlAccountType.IMAP)
                {
                    BestBet = m_Servers[0];
                }
            }

            return BestBet;
        }
        #endregion

        #endregion // End Public Accessors

        #region Member Attrributes

        // The name of the current profile.
        private string m_currentProfileName;
        /// <summary>
        /// Servers in load order; PickNewDefaultServer and the type lookup depend on this order.
        /// </summary>
        private List<BaseServer> m_Servers = new List<BaseServer>();

        /// <summary>
        /// The current default; it is null until loading or a SetDefaultServer call picks one.
        /// </summary>
        private BaseServer m_Default;
        private Outlook.Application m_OutlookApplication;
        private Outlook.NameSpace m_OutlookSession;

        /// <summary>
        /// Public flag, true by default.
        /// </summary>
        public bool VMOIsUsable = true;

        #endregion
    }
}
