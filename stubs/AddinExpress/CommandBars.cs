// Stand-in for Add-in Express's command-bar components and keyboard shortcut (AddinExpress.MSO ADXOl*MainMenu, ADXOlInspectorCommandBar, ADXCommandBarPopup/Button, ADXKeyboardShortcut).
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddinExpress.MSO
{
    public delegate void ADXClick_EventHandler(object sender);
    public delegate void ADXAction_EventHandler(object sender);

    public enum ADXMsoButtonStyle { msoButtonIcon = 1, msoButtonIconAndCaption = 3 }

    public enum ADXMsoButtonState { msoButtonUp = 0, msoButtonDown = -1 }

    /// <summary>A command bar (menu bar or toolbar) of Outlook's explorer or inspector windows.</summary>
    public abstract class ADXCommandBar : Component
    {
        protected ADXCommandBar(IContainer container)
        {
            container.Add(this);
            Controls = new ADXCommandBarControls(this);
        }

        public string CommandBarName { get; set; }
        public string CommandBarTag { get; set; }
        public string Description { get; set; }
        public ADXCommandBarControls Controls { get; private set; }
        public bool Temporary { get; set; }
        public int UpdateCounter { get; set; }
        public bool UseForRibbon { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;

        /// <summary>Whether this bar is part of the given window.</summary>
        internal abstract bool BelongsTo(object window);
    }

    public class ADXOlExplorerMainMenu : ADXCommandBar
    {
        public ADXOlExplorerMainMenu(IContainer container) : base(container) { }
        internal override bool BelongsTo(object window) { return window is Outlook.Explorer; }
    }

    public class ADXOlInspectorMainMenu : ADXCommandBar
    {
        public ADXOlInspectorMainMenu(IContainer container) : base(container) { }
        internal override bool BelongsTo(object window) { return window is Outlook.Inspector; }
    }

    public class ADXOlInspectorCommandBar : ADXCommandBar
    {
        public ADXOlInspectorCommandBar(IContainer container) : base(container) { }
        internal override bool BelongsTo(object window) { return window is Outlook.Inspector; }
    }

    /// <summary>The controls of a command bar or popup; adding a control makes the owner its parent.</summary>
    public class ADXCommandBarControls : Collection<ADXCommandBarControl>
    {
        private readonly Component owner;

        internal ADXCommandBarControls(Component owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, ADXCommandBarControl item)
        {
            item.Owner = owner;
            base.InsertItem(index, item);
        }
    }

    public abstract class ADXCommandBarControl : Component
    {
        protected ADXCommandBarControl(IContainer container)
        {
            container.Add(this);
        }

        public string Caption { get; set; }
        public string ControlTag { get; set; }
        /// <summary>Office control ID; a non-zero one names a built-in control.</summary>
        public int Id { get; set; }
        public bool Temporary { get; set; }
        public int UpdateCounter { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;

        /// <summary>The command bar or popup holding this control.</summary>
        internal Component Owner;

        /// <summary>Shown and usable: it and each popup above it are visible and enabled, on a visible, enabled bar of that window.</summary>
        internal bool IsShownIn(object window)
        {
            for (Component c = this; ; )
            {
                ADXCommandBarControl control = c as ADXCommandBarControl;
                if (control != null)
                {
                    if (!control.Visible || !control.Enabled || control.Owner == null)
                        return false;
                    c = control.Owner;
                    continue;
                }
                ADXCommandBar bar = (ADXCommandBar)c;
                return bar.Visible && bar.Enabled && bar.BelongsTo(window);
            }
        }
    }

    public class ADXCommandBarPopup : ADXCommandBarControl
    {
        public ADXCommandBarPopup(IContainer container) : base(container)
        {
            Controls = new ADXCommandBarControls(this);
        }

        public ADXCommandBarControls Controls { get; private set; }
        /// <summary>Office control ID the popup is placed before.</summary>
        public int BeforeID { get; set; }
    }

    public class ADXCommandBarButton : ADXCommandBarControl
    {
        public ADXCommandBarButton(IContainer container) : base(container)
        {
        }

        /// <summary>Office control ID the button is placed after.</summary>
        public int AfterID { get; set; }
        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
        public string ShortcutText { get; set; }
        public ADXMsoButtonStyle Style { get; set; }
        public string TooltipText { get; set; }
        /// <summary>Up or down; Office does not change it on a click, the add-in sets it.</summary>
        public ADXMsoButtonState State { get; set; }

        public event ADXClick_EventHandler Click;

        internal void RaiseClick()
        {
            if (Click != null)
                Click(this);
        }
    }

    public class ADXKeyboardShortcut : Component
    {
        public ADXKeyboardShortcut(IContainer container)
        {
            container.Add(this);
        }

        /// <summary>Key combination such as "Ctrl+Shift+M".</summary>
        public string ShortcutText { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }

        public event ADXAction_EventHandler Action;

        internal void RaiseAction()
        {
            if (Action != null)
                Action(this);
        }

        /// <summary>"Ctrl + Shift+M" and "shift+ctrl+m" compare equal.</summary>
        internal static string Normalize(string text)
        {
            return string.Join("+", (text ?? string.Empty).Split('+').Select(p => p.Trim().ToLowerInvariant()).OrderBy(p => p, StringComparer.Ordinal));
        }
    }
}
