// Stand-in for Outlook's Application, NameSpace, accounts, stores and categories (in memory, filled by OutlookStandIn.Mailbox).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>The application object as callers see it (Mailbox.Load makes an ApplicationClass).</summary>
    public interface Application : _Application, ApplicationEvents_11_Event { }

    public class ApplicationClass : Application
    {
        private readonly NameSpace m_Session;
        private readonly Explorers m_Explorers;
        private readonly Inspectors m_Inspectors;
        // Open windows (Explorer or Inspector), least recently activated first.
        private readonly List<object> m_Windows = new List<object>();
        private object m_Focused;

        internal ApplicationClass(string mailboxFolder, string profileName)
        {
            MailboxFolder = mailboxFolder;
            m_Session = new NameSpace(this, profileName);
            m_Explorers = new Explorers(this);
            m_Inspectors = new Inspectors(this);
        }

        internal string MailboxFolder { get; }

        public Application Application { get { return this; } }
        public NameSpace Session { get { return m_Session; } }
        public string Name { get { return "Outlook"; } }
        /// <summary>
        /// Always this fixed string, whereas Outlook reports the version of the build that is
        /// installed.
        /// </summary>
        public string Version { get { return "16.0.0.0"; } }
        public Explorers Explorers { get { return m_Explorers; } }
        public Inspectors Inspectors { get { return m_Inspectors; } }

        public event ApplicationEvents_11_ItemContextMenuDisplayEventHandler ItemContextMenuDisplay;

        public NameSpace GetNamespace(string Type)
        {
            if (!string.Equals(Type, "MAPI", StringComparison.OrdinalIgnoreCase))
                throw new COMException("Unknown namespace type: " + Type);
            return m_Session;
        }

        /// <summary>The most recently activated open explorer, or null.</summary>
        public Explorer ActiveExplorer()
        {
            return m_Windows.OfType<Explorer>().LastOrDefault();
        }

        /// <summary>The most recently activated open inspector, or null.</summary>
        public Inspector ActiveInspector()
        {
            return m_Windows.OfType<Inspector>().LastOrDefault();
        }

        public object CreateItem(OlItemType ItemType)
        {
            // Only olMailItem is supported, so any other type throws in this stub. Outlook also
            // creates appointments, contacts, tasks and other item types here.
            if (ItemType != OlItemType.olMailItem)
                throw new COMException("Only mail items can be created.");
            return new MailItem(this, OutlookStandIn.Mailbox.NewDraftStore(), null);
        }

        internal void RaiseItemContextMenuDisplay(Selection selection)
        {
            if (ItemContextMenuDisplay != null) ItemContextMenuDisplay(new Microsoft.Office.Core.CommandBar("Context Menu"), selection);
        }

        /// <summary>Brings a window to the front: Deactivate on the one that had focus, Activate on this one.</summary>
        internal void Focus(object window)
        {
            m_Windows.Remove(window);
            m_Windows.Add(window);
            if (m_Focused == window) return;
            object previous = m_Focused;
            m_Focused = window;
            if (previous is Explorer) ((Explorer)previous).RaiseDeactivate();
            if (previous is Inspector) ((Inspector)previous).RaiseDeactivate();
            if (window is Explorer) ((Explorer)window).RaiseActivate();
            if (window is Inspector) ((Inspector)window).RaiseActivate();
        }

        /// <summary>Adds a window without events (the start-up explorer).</summary>
        internal void AddWindow(object window, bool focus)
        {
            if (!m_Windows.Contains(window)) m_Windows.Add(window);
            if (focus) m_Focused = window;
        }

        internal void RemoveWindow(object window)
        {
            m_Windows.Remove(window);
            if (m_Focused != window) return;
            m_Focused = null;
            if (m_Windows.Count > 0) Focus(m_Windows[m_Windows.Count - 1]);
        }

        /// <summary>Drops an item that left a folder from the selection of every explorer showing that folder.</summary>
        internal void ItemLeftFolder(object item, MAPIFolder folder)
        {
            foreach (Explorer e in m_Windows.OfType<Explorer>().ToList())
                if (e.CurrentFolder == folder) e.RemoveFromSelection(item);
        }
    }

    public class NameSpace
    {
        private readonly ApplicationClass m_App;
        private readonly Categories m_Categories = new Categories();

        internal NameSpace(ApplicationClass app, string profileName)
        {
            m_App = app;
            CurrentProfileName = profileName;
            Accounts = new Accounts(this);
        }

        public Application Application { get { return m_App; } }
        public NameSpace Session { get { return this; } }
        public string Type { get { return "MAPI"; } }
        public string CurrentProfileName { get; }
        public Accounts Accounts { get; }
        public Categories Categories { get { return m_Categories; } }
        public Store DefaultStore { get; internal set; }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            return DefaultStore.GetDefaultFolder(FolderType);
        }

        /// <summary>Finds an item by EntryID in any folder of the store (the store ID, when given, must match).</summary>
        public object GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            string storeId = EntryIDStore as string;
            // Searches only the default store and returns only MailItem objects. Outlook can open
            // an item of any type from any open store, whereas here a store ID naming another
            // store always ends in the not-found exception.
            if (DefaultStore != null && (string.IsNullOrEmpty(storeId) || storeId == DefaultStore.StoreID))
            {
                foreach (MAPIFolder f in DefaultStore.AllFolders())
                    foreach (object o in f.Items)
                        if (o is MailItem && ((MailItem)o).EntryID == EntryIDItem)
                            return o;
            }
            throw new COMException("The item with the entry ID " + EntryIDItem + " could not be found.", OutlookStandIn.Mailbox.MAPI_E_NOT_FOUND);
        }

        /// <summary>Finds a folder of the store by EntryID.</summary>
        public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null)
        {
            // EntryIDStore is ignored and only the default store is searched. Outlook uses the
            // store ID to open a folder held in another store.
            MAPIFolder folder = DefaultStore == null ? null : DefaultStore.AllFolders().FirstOrDefault(f => f.EntryID == EntryIDFolder);
            if (folder == null)
                throw new COMException("The folder with the entry ID " + EntryIDFolder + " could not be found.", OutlookStandIn.Mailbox.MAPI_E_NOT_FOUND);
            return folder;
        }

        /// <summary>Resolves an address entry ID (AddressEntry.ID, e.g. from PR_SENT_REPRESENTING_ENTRYID as hex).</summary>
        public AddressEntry GetAddressEntryFromID(string ID)
        {
            AddressEntry entry = AddressEntry.FromID(m_App, ID);
            if (entry == null)
                throw new COMException("The address entry ID is not valid.", OutlookStandIn.Mailbox.MAPI_E_NOT_FOUND);
            return entry;
        }
    }

    public class Accounts : IEnumerable
    {
        private readonly List<Account> m_List = new List<Account>();

        internal Accounts(NameSpace session) { Session = session; }

        public NameSpace Session { get; }
        public int Count { get { return m_List.Count; } }

        /// <summary>1-based index or display name.</summary>
        public Account Item(object Index)
        {
            if (Index is string)
            {
                Account a = m_List.FirstOrDefault(x => string.Equals(x.DisplayName, (string)Index, StringComparison.OrdinalIgnoreCase));
                if (a == null) throw new COMException("No account named " + Index);
                return a;
            }
            int i = Convert.ToInt32(Index);
            if (i < 1 || i > m_List.Count) throw new COMException("Array index out of bounds.");
            return m_List[i - 1];
        }

        public IEnumerator GetEnumerator() { return m_List.GetEnumerator(); }

        internal void Add(Account account) { m_List.Add(account); }
        internal List<Account> List { get { return m_List; } }
    }

    public class Account
    {
        internal Account(NameSpace session, OutlookStandIn.AccountRecord record, Store store)
        {
            Session = session;
            Record = record;
            DeliveryStore = store;
        }

        internal OutlookStandIn.AccountRecord Record { get; }

        public NameSpace Session { get; }
        public Application Application { get { return Session.Application; } }
        public string DisplayName { get { return Record.DisplayName; } }
        public string UserName { get { return Record.LoginName; } }
        public string SmtpAddress { get { return Record.SmtpAddress; } }
        public OlAccountType AccountType { get { return Record.AccountType; } }
        public Store DeliveryStore { get; }
    }

    public class Store
    {
        private readonly MAPIFolder m_Root;

        internal Store(ApplicationClass app, string displayName, string filePath)
        {
            DisplayName = displayName;
            FilePath = filePath;
            // The ID is made up from the file path, so the same path always gives the same ID. In
            // Outlook, the store provider assigns this ID.
            StoreID = OutlookStandIn.Mailbox.Hex(System.Text.Encoding.UTF8.GetBytes("STORE:" + filePath));
            m_Root = new MAPIFolder(app, this, null, displayName, null);
        }

        public string StoreID { get; }
        public string DisplayName { get; }
        public string FilePath { get; }

        public MAPIFolder GetRootFolder() { return m_Root; }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            MAPIFolder f = m_Root.FolderList.FirstOrDefault(x => x.DefaultFolderType == FolderType);
            if (f == null) throw new COMException("The default folder " + FolderType + " does not exist.", OutlookStandIn.Mailbox.MAPI_E_NOT_FOUND);
            return f;
        }

        internal IEnumerable<MAPIFolder> AllFolders()
        {
            Stack<MAPIFolder> todo = new Stack<MAPIFolder>();
            todo.Push(m_Root);
            while (todo.Count > 0)
            {
                MAPIFolder f = todo.Pop();
                yield return f;
                foreach (MAPIFolder c in f.FolderList) todo.Push(c);
            }
        }
    }

    public class Categories : IEnumerable
    {
        private readonly List<Category> m_List = new List<Category>();

        public int Count { get { return m_List.Count; } }

        /// <summary>1-based index or name; null when no category has that name.</summary>
        public Category this[object Index]
        {
            get
            {
                if (Index is string)
                    return m_List.FirstOrDefault(c => string.Equals(c.Name, (string)Index, StringComparison.OrdinalIgnoreCase));
                int i = Convert.ToInt32(Index);
                return i >= 1 && i <= m_List.Count ? m_List[i - 1] : null;
            }
        }

        /// <summary>
        /// Takes no shortcut key, unlike Outlook's Categories.Add, which also has an optional
        /// ShortcutKey argument.
        /// </summary>
        public Category Add(string Name, object Color)
        {
            Category c = new Category(Name, Color == null ? OlCategoryColor.olCategoryColorNone : (OlCategoryColor)Convert.ToInt32(Color));
            m_List.Add(c);
            return c;
        }

        public IEnumerator GetEnumerator() { return m_List.GetEnumerator(); }
    }

    public class Category
    {
        internal Category(string name, OlCategoryColor color) { Name = name; Color = color; }
        public string Name { get; set; }
        public OlCategoryColor Color { get; set; }
    }
}
