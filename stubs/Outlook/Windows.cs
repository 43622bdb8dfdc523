// Stand-in for Outlook's windows: Explorer, Explorers, Selection, Inspector, Inspectors (no real windows; a host may subclass Explorer and Inspector).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using OfficeCore = Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>A folder window. Made through OutlookStandIn.Mailbox.CreateExplorer, so a host can subclass it (e.g. to add IOleWindow).</summary>
    public class Explorer : ExplorerEvents_10_Event
    {
        private static int s_NextHandle = 0x10000;
        private readonly ApplicationClass m_App;
        private readonly List<object> m_Selected = new List<object>();
        private MAPIFolder m_Folder;
        private ExplorerEvents_10_ActivateEventHandler m_Activate;
        private ExplorerEvents_10_CloseEventHandler m_Close;

        public Explorer(Application app, MAPIFolder folder)
        {
            m_App = (ApplicationClass)app;
            m_Folder = folder;
            WindowHandle = new IntPtr(Interlocked.Add(ref s_NextHandle, 4));
        }

        /// <summary>Stand-in only: a handle unique to this window (what a host's IOleWindow.GetWindow can return).</summary>
        public IntPtr WindowHandle { get; set; }
        internal bool IsOpen { get; set; }

        public event ExplorerEvents_10_DeactivateEventHandler Deactivate;
        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        event ExplorerEvents_10_ActivateEventHandler ExplorerEvents_10_Event.Activate { add { m_Activate += value; } remove { m_Activate -= value; } }
        event ExplorerEvents_10_CloseEventHandler ExplorerEvents_10_Event.Close { add { m_Close += value; } remove { m_Close -= value; } }

        public Application Application { get { return m_App; } }
        public NameSpace Session { get { return m_App.Session; } }
        public Selection Selection { get { return new Selection(m_Selected.ToList()); } }

        /// <summary>
        /// Outlook lets CurrentFolder be set to switch the window to another folder; here it is
        /// read-only.
        /// </summary>
        public MAPIFolder CurrentFolder { get { return m_Folder; } }

        /// <summary>Selects an item of the current folder (SelectionChange).</summary>
        public void AddToSelection(object Item)
        {
            if (!m_Folder.Items.Contains(Item)) throw new COMException("The item is not in the current folder.");
            if (m_Selected.Contains(Item)) return;
            m_Selected.Add(Item);
            if (SelectionChange != null) SelectionChange();
        }

        public void RemoveFromSelection(object Item)
        {
            if (m_Selected.Remove(Item) && SelectionChange != null) SelectionChange();
        }

        public void ClearSelection()
        {
            if (m_Selected.Count == 0) return;
            m_Selected.Clear();
            if (SelectionChange != null) SelectionChange();
        }

        public void Activate()
        {
            if (IsOpen) m_App.Focus(this);
        }

        /// <summary>Stand-in only: what a right-click on the selected items does (Application.ItemContextMenuDisplay).</summary>
        public void ShowItemContextMenu()
        {
            m_App.RaiseItemContextMenuDisplay(Selection);
        }

        public void Close()
        {
            if (!IsOpen) return;
            if (m_Close != null) m_Close();
            IsOpen = false;
            m_App.Explorers.Remove(this);
            m_App.RemoveWindow(this);
        }

        internal void RaiseActivate() { if (m_Activate != null) m_Activate(); }
        internal void RaiseDeactivate() { if (Deactivate != null) Deactivate(); }
    }

    /// <summary>
    /// Outlook's Explorers also has a public Add(Folder, DisplayMode) that opens a window; here
    /// windows join only through the internal Add.
    /// </summary>
    public class Explorers : IEnumerable, ExplorersEvents_Event
    {
        private readonly ApplicationClass m_App;
        private readonly List<Explorer> m_List = new List<Explorer>();

        internal Explorers(ApplicationClass app) { m_App = app; }

        public Application Application { get { return m_App; } }
        public int Count { get { return m_List.Count; } }
        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;

        /// <summary>1-based.</summary>
        public Explorer Item(object Index)
        {
            int i = Convert.ToInt32(Index);
            if (i < 1 || i > m_List.Count) throw new COMException("Array index out of bounds.");
            return m_List[i - 1];
        }

        public IEnumerator GetEnumerator() { return m_List.ToList().GetEnumerator(); }

        internal void Add(Explorer e, bool raise)
        {
            e.IsOpen = true;
            m_List.Add(e);
            if (raise && NewExplorer != null) NewExplorer(e);
        }

        internal void Remove(Explorer e) { m_List.Remove(e); }
    }

    public class Selection : IEnumerable
    {
        private readonly List<object> m_List;

        internal Selection(List<object> items) { m_List = items; }

        public int Count { get { return m_List.Count; } }

        /// <summary>1-based.</summary>
        public object Item(object Index)
        {
            int i = Convert.ToInt32(Index);
            if (i < 1 || i > m_List.Count) throw new COMException("Array index out of bounds.");
            return m_List[i - 1];
        }

        public IEnumerator GetEnumerator() { return m_List.GetEnumerator(); }
    }

    /// <summary>An item window. Made through OutlookStandIn.Mailbox.CreateInspector, so a host can subclass it (e.g. to add IOleWindow).</summary>
    public class Inspector : InspectorEvents_10_Event
    {
        private static int s_NextHandle = 0x20000;
        private readonly ApplicationClass m_App;
        private readonly MailItem m_Item;
        private InspectorEvents_10_ActivateEventHandler m_Activate;
        private InspectorEvents_10_CloseEventHandler m_Close;

        public Inspector(Application app, object item)
        {
            m_App = (ApplicationClass)app;
            m_Item = (MailItem)item;
            WindowHandle = new IntPtr(Interlocked.Add(ref s_NextHandle, 4));
            // Outlook 2003's "Accounts" button (id 31224): one entry per account; executing one sets SendUsingAccount.
            OfficeCore.CommandBarPopup accounts = new OfficeCore.CommandBarPopup(31224, "Accounts", null);
            foreach (Account a in app.Session.Accounts)
            {
                Account account = a;
                accounts.Controls.Add(new OfficeCore.CommandBarControl(0, a.DisplayName, () => m_Item.SendUsingAccount = account));
            }
            CommandBars = new OfficeCore.CommandBars(new List<OfficeCore.CommandBarControl> { accounts });
        }

        /// <summary>Stand-in only: a handle unique to this window (what a host's IOleWindow.GetWindow can return).</summary>
        public IntPtr WindowHandle { get; set; }
        internal bool Shown { get; private set; }

        public event InspectorEvents_10_DeactivateEventHandler Deactivate;
        event InspectorEvents_10_ActivateEventHandler InspectorEvents_10_Event.Activate { add { m_Activate += value; } remove { m_Activate -= value; } }
        event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close { add { m_Close += value; } remove { m_Close -= value; } }

        public Application Application { get { return m_App; } }
        public NameSpace Session { get { return m_App.Session; } }
        public object CurrentItem { get { return m_Item; } }
        public string Caption { get { return (m_Item.Subject == "" ? "Untitled" : m_Item.Subject) + " - Message"; } }
        public OfficeCore.CommandBars CommandBars { get; }

        /// <summary>
        /// Always false here; in Outlook 2007 and later Word is always the item editor and this
        /// returns true.
        /// </summary>
        public bool IsWordMail() { return false; }

        /// <summary>Shows the window: NewInspector, then the item's Open (may cancel) and Read, then Activate.</summary>
        public void Display(object Modal = null)
        {
            // Modal is ignored: Outlook's Display(true) blocks until the window is closed, while
            // this returns at once.
            if (Shown) { Activate(); return; }
            Shown = true;
            m_App.Inspectors.Add(this);
            if (m_Item.RaiseOpen()) { Finish(); return; }
            m_App.Focus(this);
        }

        /// <summary>Raises the item's Close (may cancel), saves unless olDiscard, then closes the window (Close).</summary>
        public void Close(OlInspectorClose SaveMode)
        {
            if (!Shown) return;
            if (m_Item.RaiseClose()) return;
            // olPromptForSave is treated like olSave: the item is saved without asking, where
            // Outlook would prompt the user.
            if (SaveMode != OlInspectorClose.olDiscard && !m_Item.Saved) m_Item.Save();
            Finish();
        }

        public void Activate()
        {
            if (Shown) m_App.Focus(this);
        }

        internal void CloseAfterSend()
        {
            if (Shown) Finish();
        }

        internal void RaiseActivate() { if (m_Activate != null) m_Activate(); }
        internal void RaiseDeactivate() { if (Deactivate != null) Deactivate(); }

        private void Finish()
        {
            if (m_Close != null) m_Close();
            Shown = false;
            m_App.Inspectors.Remove(this);
            m_App.RemoveWindow(this);
            m_Item.InspectorClosed();
        }
    }

    /// <summary>
    /// Outlook's Inspectors also has a public Add(Item) that makes a window for an item; here
    /// windows join only through the internal Add, which Inspector.Display calls.
    /// </summary>
    public class Inspectors : IEnumerable, InspectorsEvents_Event
    {
        private readonly ApplicationClass m_App;
        private readonly List<Inspector> m_List = new List<Inspector>();

        internal Inspectors(ApplicationClass app) { m_App = app; }

        public Application Application { get { return m_App; } }
        public int Count { get { return m_List.Count; } }
        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        /// <summary>1-based.</summary>
        public Inspector Item(object Index)
        {
            int i = Convert.ToInt32(Index);
            if (i < 1 || i > m_List.Count) throw new COMException("Array index out of bounds.");
            return m_List[i - 1];
        }

        public IEnumerator GetEnumerator() { return m_List.ToList().GetEnumerator(); }

        internal void Add(Inspector i)
        {
            m_List.Add(i);
            if (NewInspector != null) NewInspector(i);
        }

        internal void Remove(Inspector i) { m_List.Remove(i); }
    }
}
