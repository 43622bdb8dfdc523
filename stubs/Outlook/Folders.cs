// Stand-in for Outlook's MAPIFolder, Folders and Items (with ItemAdd), in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public class MAPIFolder
    {
        private readonly ApplicationClass m_App;
        private readonly MAPIFolder m_Parent;
        internal readonly List<MAPIFolder> FolderList = new List<MAPIFolder>();

        internal MAPIFolder(ApplicationClass app, Store store, MAPIFolder parent, string name, OlDefaultFolders? defaultType)
        {
            m_App = app;
            Store = store;
            m_Parent = parent;
            Name = name;
            DefaultFolderType = defaultType;
            Items = new Items(this);
            if (parent != null) parent.FolderList.Add(this);
            EntryID = OutlookStandIn.Mailbox.Hex(System.Text.Encoding.UTF8.GetBytes("FOLDER:" + FolderPath));
        }

        internal OlDefaultFolders? DefaultFolderType { get; }
        /// <summary>The folder's directory in the mailbox folder (null for the root).</summary>
        internal string DiskPath { get { return m_Parent == null ? null : System.IO.Path.Combine(Store.FilePath, Name); } }

        public Application Application { get { return m_App; } }
        public NameSpace Session { get { return m_App.Session; } }
        public string Name { get; }
        public string EntryID { get; }
        public Store Store { get; }
        public string StoreID { get { return Store.StoreID; } }
        public object Parent { get { return (object)m_Parent ?? m_App.Session; } }
        public Items Items { get; }
        public string FolderPath { get { return m_Parent == null ? "\\\\" + Name : m_Parent.FolderPath + "\\" + Name; } }
    }

    public class Items : IEnumerable, ItemsEvents_Event
    {
        private readonly List<object> m_List = new List<object>();

        internal Items(MAPIFolder folder) { Parent = folder; }

        public MAPIFolder Parent { get; }
        public int Count { get { return m_List.Count; } }

        /// <summary>1-based.</summary>
        public object this[object Index]
        {
            get
            {
                // Only a numeric index works here, because a non-numeric string fails in
                // Convert.ToInt32; Outlook's Items also accepts a value to match against each
                // item's default property, such as its Subject.
                int i = Convert.ToInt32(Index);
                if (i < 1 || i > m_List.Count) throw new COMException("Array index out of bounds.");
                return m_List[i - 1];
            }
        }

        public event ItemsEvents_ItemAddEventHandler ItemAdd;

        public IEnumerator GetEnumerator() { return m_List.ToList().GetEnumerator(); }

        internal bool Contains(object item) { return m_List.Contains(item); }

        internal void Add(object item)
        {
            m_List.Add(item);
            if (ItemAdd != null) ItemAdd(item);
        }

        internal void Remove(object item)
        {
            if (!m_List.Remove(item)) return;
            ((ApplicationClass)Parent.Application).ItemLeftFolder(item, Parent);
        }
    }
}
