// Stand-in for Add-in Express's ADXOlPropertyPage (AddinExpress.MSO), an add-in page in Outlook's Options dialog, and that dialog.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace AddinExpress.MSO
{
    public delegate void ADXDirty_EventHandler(object sender, ADXDirtyEventArgs e);

    public class ADXDirtyEventArgs : EventArgs
    {
        public ADXDirtyEventArgs(bool dirty) { Dirty = dirty; }
        public bool Dirty { get; set; }
    }

    /// <summary>
    /// The page tells Outlook its content changed with OnStatusChange(); Outlook then asks Dirty and, when the
    /// page is dirty, enables Apply and raises Apply on Apply or OK.
    /// </summary>
    public class ADXOlPropertyPage : UserControl
    {
        /// <summary>Raised when Outlook asks whether the page has changes to apply.</summary>
        public event ADXDirty_EventHandler Dirty;
        /// <summary>Raised when the user applies the page's changes (Apply or OK while dirty).</summary>
        public event EventHandler Apply;

        internal bool IsDirty { get; private set; }
        internal event EventHandler StatusChanged;

        protected void OnStatusChange()
        {
            ADXDirtyEventArgs e = new ADXDirtyEventArgs(false);
            if (Dirty != null)
                Dirty(this, e);
            IsDirty = e.Dirty;
            if (StatusChanged != null)
                StatusChanged(this, EventArgs.Empty);
        }

        internal void ApplyChanges()
        {
            if (!IsDirty)
                return;
            if (Apply != null)
                Apply(this, EventArgs.Empty);
            IsDirty = false;
            if (StatusChanged != null)
                StatusChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>Outlook's Options dialog holding one add-in page: a tab with the page, and OK, Cancel, Apply.</summary>
    internal class PropertyPageDialog : Form
    {
        public PropertyPageDialog(ADXAddinModule module, ADXOlPropertyPage page, string title)
        {
            Text = "Options";
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            TabPage tab = new TabPage(string.IsNullOrEmpty(title) ? page.Name : title);
            page.Dock = DockStyle.Fill;
            tab.Controls.Add(page);
            tabs.TabPages.Add(tab);

            Button ok = new Button { Text = "OK", Name = "OK" };
            Button cancel = new Button { Text = "Cancel", Name = "Cancel" };
            Button apply = new Button { Text = "Apply", Name = "Apply", Enabled = false };
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.AddRange(new Control[] { apply, cancel, ok });

            page.StatusChanged += (s, e) => apply.Enabled = page.IsDirty;
            apply.Click += (s, e) => module.Raise(page.ApplyChanges);
            ok.Click += (s, e) => { module.Raise(page.ApplyChanges); Close(); };
            cancel.Click += (s, e) => Close();

            Controls.Add(tabs);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            ClientSize = new Size(page.Width + 16, page.Height + 72);
        }
    }
}
