// Stand-in for Add-in Express's ADXAddinModule (AddinExpress.MSO): the module the host connects, its events, the ribbon load, and the calls the host uses to act for a person.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using AddinExpress.OL;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddinExpress.MSO
{
    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);
    public delegate void ADXError_EventHandler(ADXErrorEventArgs e);
    public delegate void ADXRibbonBeforeLoad_EventHandler(object sender, ADXRibbonBeforeLoadEventArgs e);
    public delegate void ADXRibbonLoaded_EventHandler(object sender, IRibbonUI ribbon);

    [Flags]
    public enum ADXOfficeHostApp { ohaOutlook = 4 }

    public class ADXErrorEventArgs : EventArgs
    {
        public ADXErrorEventArgs(Exception error) { ADXError = error; }
        public Exception ADXError { get; private set; }
        public bool Handled { get; set; }
    }

    public class ADXRibbonBeforeLoadEventArgs : EventArgs
    {
        public ADXRibbonBeforeLoadEventArgs(string xml) { Xml = xml; }
        /// <summary>The ribbon's customUI XML; a handler may rewrite it before it is loaded.</summary>
        public string Xml { get; set; }
    }

    /// <summary>
    /// The add-in module. The host calls Connect(application) once Outlook is up, then drives the
    /// add-in through Click, SelectItem, PressShortcut and ShowPropertyPage, and ends with Disconnect().
    /// </summary>
    public class ADXAddinModule : Component
    {
        private const string AddinsKey = @"Software\Microsoft\Office\Outlook\Addins\";
        private static readonly XNamespace CustomUI = "http://schemas.microsoft.com/office/2009/07/customui";
        private static readonly ADXRibbons[] RibbonKinds = { ADXRibbons.msrOutlookExplorer, ADXRibbons.msrOutlookMailRead, ADXRibbons.msrOutlookMailCompose };

        private readonly List<ADXOlFormsManager> formsManagers = new List<ADXOlFormsManager>();
        private readonly List<object> windows = new List<object>(); // open windows, last activated last
        private readonly RibbonUI ribbonUI = new RibbonUI();
        private bool connected;
        private Outlook.ExplorersEvents_Event explorersEvents;
        private Outlook.InspectorsEvents_Event inspectorsEvents;
        private Outlook.ApplicationEvents_11_Event applicationEvents;

        public ADXAddinModule()
        {
            CurrentInstance = this;
        }

        public static ADXAddinModule CurrentInstance { get; private set; }

        /// <summary>The host's Application object, set by Connect.</summary>
        public object HostApplication { get; private set; }

        /// <summary>The Explorer or Inspector the user works in (the last one activated that is still open).</summary>
        internal object ActiveWindow { get; private set; }

        public string AddinName { get; set; }
        public string Description { get; set; }
        public bool HandleShortcuts { get; set; }
        public string PageTitle { get; set; }
        public string PageType { get; set; }
        public bool RegisterForAllUsers { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }

        public event ADXEvents_EventHandler AddinInitialize;
        public event ADXEvents_EventHandler AddinFinalize;
        public event ADXError_EventHandler OnError;
        public event ADXRibbonBeforeLoad_EventHandler OnRibbonBeforeLoad;
        public event ADXRibbonLoaded_EventHandler OnRibbonLoaded;

        /// <summary>The container holding the module's components (ribbon, command bars, events, forms managers).</summary>
        public virtual IContainer GetContainer()
        {
            return null;
        }

        /// <summary>Command-bar controls exist only inside this module here, so there is nothing to remove from Office.</summary>
        public virtual void UninstallControls()
        {
        }

        /// <summary>Registers the add-in for Outlook: HKCU\Software\Microsoft\Office\Outlook\Addins\ProgId, LoadBehavior 3.</summary>
        public static void ADXRegister(Type t)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(AddinsKey + ProgId(t)))
            {
                key.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                key.SetValue("FriendlyName", ProgId(t));
            }
        }

        public static void ADXUnregister(Type t)
        {
            Registry.CurrentUser.DeleteSubKeyTree(AddinsKey + ProgId(t), false);
        }

        private static string ProgId(Type t)
        {
            ProgIdAttribute attr = (ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute));
            return attr != null ? attr.Value : t.FullName;
        }

        #region Host calls

        /// <summary>
        /// What Outlook and the framework do when the add-in loads: set HostApplication, raise AddinInitialize,
        /// load the ribbons (OnRibbonBeforeLoad, OnRibbonLoaded per ribbon), start listening to Outlook's
        /// windows and show the panes of the active explorer.
        /// </summary>
        public void Connect(object application)
        {
            HostApplication = application;
            CurrentInstance = this;
            connected = true;
            Raise(AddinInitialize);
            LoadRibbons();

            Outlook._Application app = application as Outlook._Application;
            if (app != null)
            {
                Outlook.Explorers explorers = app.Explorers;
                explorersEvents = (Outlook.ExplorersEvents_Event)explorers;
                explorersEvents.NewExplorer += Application_NewExplorer;
                Outlook.Inspectors inspectors = app.Inspectors;
                inspectorsEvents = (Outlook.InspectorsEvents_Event)inspectors;
                inspectorsEvents.NewInspector += Application_NewInspector;
                applicationEvents = application as Outlook.ApplicationEvents_11_Event;
                if (applicationEvents != null)
                    applicationEvents.ItemContextMenuDisplay += Application_ItemContextMenuDisplay;
                for (int i = 1; i <= explorers.Count; i++)
                    HookExplorer(explorers.Item(i));
                for (int i = 1; i <= inspectors.Count; i++)
                    HookInspector(inspectors.Item(i));
            }

            if (app != null)
            {
                Outlook.Explorer active = app.ActiveExplorer();
                if (active != null)
                    WindowActivated(active);
            }
        }

        /// <summary>What happens when Outlook unloads the add-in: panes closed, AddinFinalize.</summary>
        public void Disconnect()
        {
            if (!connected)
                return;
            foreach (ADXOlFormsManager manager in formsManagers)
                Raise(() => manager.CloseAll());
            if (explorersEvents != null)
                explorersEvents.NewExplorer -= Application_NewExplorer;
            if (inspectorsEvents != null)
                inspectorsEvents.NewInspector -= Application_NewInspector;
            if (applicationEvents != null)
                applicationEvents.ItemContextMenuDisplay -= Application_ItemContextMenuDisplay;
            connected = false;
            Raise(AddinFinalize);
        }

        /// <summary>Every ribbon or command-bar control whose Id, Caption or ControlTag equals key (case ignored).</summary>
        public List<Component> FindControls(string key)
        {
            List<Component> found = new List<Component>();
            foreach (IComponent c in Components())
            {
                ADXRibbonControl r = c as ADXRibbonControl;
                ADXCommandBarControl b = c as ADXCommandBarControl;
                if ((r != null && (Same(r.Id, key) || Same(r.Caption, key)))
                    || (b != null && (Same(b.Caption, key) || Same(b.ControlTag, key) || (b.Id != 0 && Same(b.Id.ToString(), key)))))
                    found.Add((Component)c);
            }
            return found;
        }

        /// <summary>Whether the control can be seen and used in the active window (its ribbon or command bar, visibility, enabled).</summary>
        public bool IsAvailable(Component control)
        {
            ADXRibbonControl r = control as ADXRibbonControl;
            if (r != null)
                return r.IsShownIn(CurrentRibbon());
            ADXCommandBarControl b = control as ADXCommandBarControl;
            return b != null && b.IsShownIn(ActiveWindow);
        }

        /// <summary>Clicks the first available button (ribbon or command bar) found by key; false if none is available.</summary>
        public bool Click(string key)
        {
            Component button = FindControls(key).FirstOrDefault(c => (c is ADXRibbonButton || c is ADXCommandBarButton) && IsAvailable(c));
            return button != null && Click(button);
        }

        /// <summary>
        /// Clicks a ribbon button (a toggle button flips Pressed first, then OnClick gets the new state)
        /// or a command-bar button (Click). False if the control is not available in the active window.
        /// </summary>
        public bool Click(Component control)
        {
            if (!IsAvailable(control))
                return false;
            ADXRibbonButton ribbonButton = control as ADXRibbonButton;
            if (ribbonButton != null)
            {
                if (ribbonButton.ToggleButton)
                    ribbonButton.Pressed = !ribbonButton.Pressed;
                Raise(() => ribbonButton.RaiseOnClick(new RibbonControl(ribbonButton.Id, ActiveWindow)));
                return true;
            }
            ADXCommandBarButton barButton = control as ADXCommandBarButton;
            if (barButton != null)
            {
                Raise(() => barButton.RaiseClick());
                return true;
            }
            return false;
        }

        /// <summary>Picks an item (by Id, Caption or 0-based index) in the first available drop-down found by key.</summary>
        public bool SelectItem(string key, string item)
        {
            ADXRibbonDropDown dropDown = FindControls(key).OfType<ADXRibbonDropDown>().FirstOrDefault(IsAvailable);
            if (dropDown == null)
                return false;
            int index = dropDown.Items.FindIndex(i => Same(i.Id, item) || Same(i.Caption, item));
            if (index < 0 && !int.TryParse(item, out index))
                return false;
            return SelectItem(dropDown, index);
        }

        /// <summary>Sets SelectedItemIndex and raises OnAction with the item's Id and index.</summary>
        public bool SelectItem(ADXRibbonDropDown dropDown, int index)
        {
            if (!IsAvailable(dropDown) || index < 0 || index >= dropDown.Items.Count)
                return false;
            dropDown.SelectedItemIndex = index;
            Raise(() => dropDown.RaiseOnAction(new RibbonControl(dropDown.Id, ActiveWindow), dropDown.Items[index].Id, index));
            return true;
        }

        /// <summary>Presses a keyboard shortcut such as "Ctrl+Shift+M"; raises Action of the matching ADXKeyboardShortcut when HandleShortcuts is on.</summary>
        public bool PressShortcut(string shortcutText)
        {
            if (!HandleShortcuts)
                return false;
            bool handled = false;
            foreach (ADXKeyboardShortcut shortcut in Components().OfType<ADXKeyboardShortcut>())
            {
                if (!string.IsNullOrWhiteSpace(shortcut.ShortcutText) && ADXKeyboardShortcut.Normalize(shortcut.ShortcutText) == ADXKeyboardShortcut.Normalize(shortcutText))
                {
                    Raise(() => shortcut.RaiseAction());
                    handled = true;
                }
            }
            return handled;
        }

        /// <summary>
        /// Outlook's Options dialog with the add-in's page: the PageType control, made by type name from the
        /// add-in's assembly, on a tab named PageTitle, with OK, Cancel and Apply buttons. Shown modeless; returned.
        /// </summary>
        public Form ShowPropertyPage()
        {
            Type pageType = GetType().Assembly.GetType(PageType, true);
            ADXOlPropertyPage page = (ADXOlPropertyPage)Activator.CreateInstance(pageType);
            Form dialog = new PropertyPageDialog(this, page, PageTitle);
            dialog.Show();
            return dialog;
        }

        #endregion

        #region Framework internals

        internal void RegisterFormsManager(ADXOlFormsManager manager)
        {
            if (!formsManagers.Contains(manager))
                formsManagers.Add(manager);
        }

        private IEnumerable<IComponent> Components()
        {
            IContainer container = GetContainer();
            return container == null ? Enumerable.Empty<IComponent>() : container.Components.Cast<IComponent>().ToList();
        }

        private static bool Same(string a, string b)
        {
            return !string.IsNullOrEmpty(a) && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Runs add-in code; an exception goes to OnError and, unless handled there, is reported on stderr.</summary>
        internal void Raise(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ReportError(ex);
            }
        }

        private void Raise(ADXEvents_EventHandler handler)
        {
            Raise(() => { if (handler != null) handler(this, EventArgs.Empty); });
        }

        internal void ReportError(Exception error)
        {
            ADXErrorEventArgs e = new ADXErrorEventArgs(error);
            try
            {
                if (OnError != null)
                    OnError(e);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Add-in Express: OnError handler failed: " + ex);
            }
            if (!e.Handled)
                Console.Error.WriteLine("Add-in Express: unhandled exception in add-in " + AddinName + ": " + error);
        }

        /// <summary>The ribbon of the active window: the explorer's, or a mail inspector's read (sent) or compose ribbon.</summary>
        private ADXRibbons CurrentRibbon()
        {
            if (ActiveWindow is Outlook.Explorer)
                return ADXRibbons.msrOutlookExplorer;
            Outlook.Inspector inspector = ActiveWindow as Outlook.Inspector;
            Outlook.MailItem mail = inspector == null ? null : inspector.CurrentItem as Outlook.MailItem;
            if (mail == null)
                return 0;
            return mail.Sent ? ADXRibbons.msrOutlookMailRead : ADXRibbons.msrOutlookMailCompose;
        }

        /// <summary>
        /// Builds each ribbon's customUI XML from the ribbon components, lets OnRibbonBeforeLoad rewrite it,
        /// then takes a fixed visible="..." written in it over the control's getVisible callback.
        /// </summary>
        private void LoadRibbons()
        {
            List<ADXRibbonControl> controls = Components().OfType<ADXRibbonControl>().ToList();
            foreach (ADXRibbons ribbon in RibbonKinds)
            {
                List<ADXRibbonTab> tabs = controls.OfType<ADXRibbonTab>().Where(t => (t.Ribbons & ribbon) != 0).ToList();
                if (tabs.Count == 0)
                    continue;
                XElement xml = new XElement(CustomUI + "customUI", new XAttribute("onLoad", "ribbonLoaded_Callback"),
                    new XElement(CustomUI + "ribbon", new XElement(CustomUI + "tabs", tabs.Select(t => t.ToXml(CustomUI, ribbon)))));
                ADXRibbonBeforeLoadEventArgs e = new ADXRibbonBeforeLoadEventArgs(xml.ToString());
                Raise(() => { if (OnRibbonBeforeLoad != null) OnRibbonBeforeLoad(this, e); });
                Raise(() =>
                {
                    foreach (XElement el in XDocument.Parse(e.Xml).Descendants())
                    {
                        string key = (string)el.Attribute("id") ?? (string)el.Attribute("idMso");
                        XAttribute visible = el.Attribute("visible");
                        if (key != null && visible != null)
                            foreach (ADXRibbonControl c in controls.Where(c => c.XmlKey == key))
                                c.XmlVisible = (bool)visible;
                    }
                });
                Raise(() => { if (OnRibbonLoaded != null) OnRibbonLoaded(this, ribbonUI); });
            }
        }

        private IEnumerable<ADXOutlookAppEvents> AppEvents()
        {
            return Components().OfType<ADXOutlookAppEvents>();
        }

        private void Application_NewExplorer(Outlook.Explorer explorer)
        {
            if (!connected)
                return;
            foreach (ADXOutlookAppEvents events in AppEvents())
                Raise(() => events.RaiseNewExplorer(explorer));
            HookExplorer(explorer);
        }

        private void Application_NewInspector(Outlook.Inspector inspector)
        {
            if (!connected)
                return;
            string folderName = string.Empty;
            Raise(() =>
            {
                Outlook.MailItem mail = inspector.CurrentItem as Outlook.MailItem;
                Outlook.MAPIFolder folder = mail == null ? null : mail.Parent as Outlook.MAPIFolder;
                if (folder != null)
                    folderName = folder.Name;
            });
            // The add-in's handlers run first, so whatever they hook on the inspector runs before the panes are made.
            foreach (ADXOutlookAppEvents events in AppEvents())
                Raise(() => events.RaiseNewInspector(inspector, folderName));
            HookInspector(inspector);
        }

        private void Application_ItemContextMenuDisplay(Microsoft.Office.Core.CommandBar commandBar, Outlook.Selection selection)
        {
            if (!connected)
                return;
            foreach (ADXOutlookAppEvents events in AppEvents())
                Raise(() => events.RaiseItemContextMenuDisplay(commandBar, selection));
        }

        private void HookExplorer(Outlook.Explorer explorer)
        {
            if (windows.Contains(explorer))
                return;
            windows.Insert(0, explorer);
            Outlook.ExplorerEvents_10_Event events = (Outlook.ExplorerEvents_10_Event)explorer;
            events.Activate += () => WindowActivated(explorer);
            events.Close += () => WindowClosed(explorer);
            events.SelectionChange += () =>
            {
                if (connected)
                    foreach (ADXOutlookAppEvents e in AppEvents())
                        Raise(() => e.RaiseExplorerSelectionChange(explorer));
            };
        }

        private void HookInspector(Outlook.Inspector inspector)
        {
            if (windows.Contains(inspector))
                return;
            windows.Insert(0, inspector);
            Outlook.InspectorEvents_10_Event events = (Outlook.InspectorEvents_10_Event)inspector;
            events.Activate += () => WindowActivated(inspector);
            events.Close += () => WindowClosed(inspector);
        }

        private void WindowActivated(object window)
        {
            if (!connected)
                return;
            windows.Remove(window);
            windows.Add(window);
            ActiveWindow = window;
            foreach (ADXOlFormsManager manager in formsManagers)
                manager.ShowForms(window);
        }

        private void WindowClosed(object window)
        {
            if (!connected)
                return;
            if (window is Outlook.Explorer)
                foreach (ADXOutlookAppEvents events in AppEvents())
                    Raise(() => events.RaiseExplorerClose(window));
            foreach (ADXOlFormsManager manager in formsManagers)
                Raise(() => manager.CloseForms(window));
            windows.Remove(window);
            if (ActiveWindow == window)
                ActiveWindow = windows.LastOrDefault();
        }

        /// <summary>Office's handle on a loaded ribbon. Control values are read from the components on every use, so there is nothing to refresh.</summary>
        private class RibbonUI : IRibbonUI
        {
            public void Invalidate() { }
            public void InvalidateControl(string controlID) { }
        }

        private class RibbonControl : IRibbonControl
        {
            public RibbonControl(string id, object context) { Id = id; Context = context; }
            public string Id { get; private set; }
            public object Context { get; private set; }
        }

        #endregion
    }
}
