// Stand-in for Add-in Express's Outlook forms (AddinExpress.OL ADXOlFormsManager, ADXOlFormsCollectionItem, ADXOlForm): panes shown as windows for the explorer or inspector they belong to.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AddinExpress.MSO;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddinExpress.OL
{
    public enum ADXOlExplorerLayout { exlUnknown, exlTaskPane, exlTaskPaneWeb }
    public enum ADXOlInspectorLayout { inlUnknown, inlTaskPane, inlTaskPaneWeb }
    [Flags] public enum ADXOlExplorerItemTypes { olMail = 1 }
    [Flags] public enum ADXOlInspectorItemTypes { olMail = 1 }
    [Flags] public enum ADXOlExplorerAllowedDropRegions { drLeft = 1 }
    [Flags] public enum ADXOlInspectorAllowedDropRegions { drLeft = 1 }
    public enum ADXOlCachingStrategy { CacheForAddIn }
    public enum ADXOlSplitterBehavior { None }
    [Flags] public enum EmbeddedFormStates { Visible = 1 }

    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    /// <summary>Shows the forms of its Items for the windows of the module set with SetOwner.</summary>
    public class ADXOlFormsManager : Component
    {
        public delegate void Error_EventHandler(object sender, ErrorEventArgs args);

        public ADXOlFormsManager(IContainer container)
        {
            container.Add(this);
            Items = new ADXOlFormsCollection(this);
        }

        public ADXOlFormsCollection Items { get; private set; }
        public ADXAddinModule Owner { get; private set; }

        /// <summary>An exception from making or showing a form; unless handled it is reported on stderr.</summary>
        public event Error_EventHandler OnError;

        public void SetOwner(ADXAddinModule owner)
        {
            Owner = owner;
            owner.RegisterFormsManager(this);
        }

        internal void ShowForms(object window)
        {
            foreach (ADXOlFormsCollectionItem item in Items)
                Run(() => item.ShowFor(window));
        }

        internal void CloseForms(object window)
        {
            foreach (ADXOlFormsCollectionItem item in Items)
                Run(() => item.CloseFor(window));
        }

        internal void CloseAll()
        {
            foreach (ADXOlFormsCollectionItem item in Items)
                Run(() => item.CloseFor(null));
        }

        internal void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ErrorEventArgs e = new ErrorEventArgs(ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex);
                if (OnError != null)
                    OnError(this, e);
                if (!e.Handled)
                    Console.Error.WriteLine("Add-in Express forms manager: " + ex);
            }
        }
    }

    public class ADXOlFormsCollection : Collection<ADXOlFormsCollectionItem>
    {
        private readonly ADXOlFormsManager manager;

        internal ADXOlFormsCollection(ADXOlFormsManager manager)
        {
            this.manager = manager;
        }

        protected override void InsertItem(int index, ADXOlFormsCollectionItem item)
        {
            item.Manager = manager;
            base.InsertItem(index, item);
        }
    }

    /// <summary>
    /// One kind of pane: FormClassName is made (by type name, from the add-in's assembly) once per explorer
    /// (ExplorerLayout set) or mail inspector (InspectorLayout set) when that window activates, and closed with it.
    /// Layout, drop regions, caching and theme settings only describe docking, which a separate window does not have;
    /// ExplorerItemTypes is not checked (the stand-in's explorers show mail folders).
    /// </summary>
    public class ADXOlFormsCollectionItem : Component
    {
        private readonly List<ADXOlForm> forms = new List<ADXOlForm>();

        public ADXOlFormsCollectionItem(IContainer container)
        {
            container.Add(this);
        }

        public bool AlwaysShowHeader { get; set; }
        public ADXOlCachingStrategy Cached { get; set; }
        public ADXOlExplorerAllowedDropRegions ExplorerAllowedDropRegions { get; set; }
        public ADXOlExplorerItemTypes ExplorerItemTypes { get; set; }
        public ADXOlExplorerLayout ExplorerLayout { get; set; }
        public string FormClassName { get; set; }
        public ADXOlInspectorAllowedDropRegions InspectorAllowedDropRegions { get; set; }
        public ADXOlInspectorItemTypes InspectorItemTypes { get; set; }
        public ADXOlInspectorLayout InspectorLayout { get; set; }
        public bool IsDragDropAllowed { get; set; }
        public bool IsHiddenStateAllowed { get; set; }
        public ADXOlSplitterBehavior Splitter { get; set; }
        public bool UseOfficeThemeForBackground { get; set; }

        internal ADXOlFormsManager Manager;

        public int FormInstanceCount
        {
            get { forms.RemoveAll(f => f.IsDisposed); return forms.Count; }
        }

        public ADXOlForm FormInstances(int index)
        {
            forms.RemoveAll(f => f.IsDisposed);
            return forms[index];
        }

        /// <summary>The form of the window the user works in, if it is in one of the given states.</summary>
        public ADXOlForm GetCurrentForm(EmbeddedFormStates states)
        {
            object window = Manager == null || Manager.Owner == null ? null : Manager.Owner.ActiveWindow;
            ADXOlForm form = forms.FirstOrDefault(f => f.Window == window && !f.IsDisposed);
            if (form == null)
                return null;
            return (states & EmbeddedFormStates.Visible) != 0 && form.Visible ? form : null;
        }

        internal void ShowFor(object window)
        {
            if (!Fits(window))
                return;
            ADXOlForm form = forms.FirstOrDefault(f => f.Window == window && !f.IsDisposed);
            if (form == null)
            {
                Type type = Manager.Owner.GetType().Assembly.GetType(FormClassName, true);
                form = (ADXOlForm)Activator.CreateInstance(type);
                form.Window = window;
                forms.Add(form);
            }
            form.ShowForWindow();
        }

        /// <summary>Closes the forms of the window (all forms when window is null).</summary>
        internal void CloseFor(object window)
        {
            foreach (ADXOlForm form in forms.Where(f => window == null || f.Window == window).ToList())
            {
                forms.Remove(form);
                form.CloseByManager();
            }
        }

        private bool Fits(object window)
        {
            if (window is Outlook.Explorer)
                return ExplorerLayout != ADXOlExplorerLayout.exlUnknown;
            Outlook.Inspector inspector = window as Outlook.Inspector;
            if (inspector == null || InspectorLayout == ADXOlInspectorLayout.inlUnknown)
                return false;
            return (InspectorItemTypes & ADXOlInspectorItemTypes.olMail) == 0 || inspector.CurrentItem is Outlook.MailItem;
        }
    }

    /// <summary>
    /// A pane. Before it is shown for its window, ADXBeforeFormShow is raised; if the handler hides the
    /// form it stays hidden, otherwise it is shown (here as a window of its own).
    /// </summary>
    public class ADXOlForm : Form
    {
        public delegate void BeforeFormShow_EventHandler();

        private bool raisingBeforeShow;
        private bool hiddenByHandler;
        private bool closingByManager;

        public event BeforeFormShow_EventHandler ADXBeforeFormShow;

        /// <summary>The Explorer this pane belongs to, or null.</summary>
        public object ExplorerObj { get { return Window as Outlook.Explorer; } }

        /// <summary>The Inspector this pane belongs to, or null.</summary>
        public object InspectorObj { get { return Window as Outlook.Inspector; } }

        internal object Window;

        internal void ShowForWindow()
        {
            hiddenByHandler = false;
            raisingBeforeShow = true;
            try
            {
                if (ADXBeforeFormShow != null)
                    ADXBeforeFormShow();
            }
            finally
            {
                raisingBeforeShow = false;
            }
            if (!hiddenByHandler && !IsDisposed && !Visible)
                Show();
        }

        internal void CloseByManager()
        {
            closingByManager = true;
            if (!IsDisposed)
            {
                Close();
                Dispose();
            }
        }

        /// <summary>Hides the pane; called from ADXBeforeFormShow it keeps the pane from being shown (Mono skips SetVisibleCore on a form not yet shown).</summary>
        public new void Hide()
        {
            if (raisingBeforeShow)
                hiddenByHandler = true;
            base.Hide();
        }

        protected override void SetVisibleCore(bool value)
        {
            if (raisingBeforeShow)
                hiddenByHandler = !value;
            base.SetVisibleCore(value);
        }

        /// <summary>A pane closes with its window; a person closing it only hides it.</summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!closingByManager && e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }
    }
}
