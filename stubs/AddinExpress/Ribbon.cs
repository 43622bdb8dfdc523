// Stand-in for Add-in Express's ribbon components (AddinExpress.MSO ADXRibbonTab/Group/Box/Button/DropDown/Item) and Office's IRibbonControl/IRibbonUI.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace AddinExpress.MSO
{
    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);
    public delegate void ADXRibbonOnActionSelected_EventHandler(object sender, IRibbonControl control, string selectedId, int selectedIndex);
    public delegate void ADXRibbonPropertyChanging_EventHandler(object sender, ADXRibbonPropertyChangingEventArgs e);

    /// <summary>Which Outlook ribbons a control belongs to.</summary>
    [Flags]
    public enum ADXRibbons
    {
        msrOutlookExplorer = 1,
        msrOutlookMailRead = 2,
        msrOutlookMailCompose = 4
    }

    public enum ADXRibbonXControlSize { Regular, Large }

    public enum ADXRibbonXBoxStyle { Horizontal, Vertical }

    public enum ADXRibbonControlPropertyType { ribcptVisible }

    /// <summary>The control a ribbon callback is about; Context is the Explorer or Inspector it was used in.</summary>
    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string controlID);
    }

    public class ADXRibbonPropertyChangingEventArgs : EventArgs
    {
        public ADXRibbonPropertyChangingEventArgs(ADXRibbonControlPropertyType propertyType, object value)
        {
            PropertyType = propertyType;
            Value = value;
        }

        public ADXRibbonControlPropertyType PropertyType { get; private set; }
        /// <summary>The value handed to Office; a handler may replace it.</summary>
        public object Value { get; set; }
    }

    /// <summary>Base of the ribbon components: the properties they share and how Office decides they are shown.</summary>
    public abstract class ADXRibbonControl : Component
    {
        protected ADXRibbonControl(IContainer container)
        {
            container.Add(this);
        }

        public string Caption { get; set; }
        public string Id { get; set; }
        public ADXRibbons Ribbons { get; set; }
        public Color ImageTransparentColor { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;

        /// <summary>Raised when Office asks for a property value (here: Visible); the handler may change the value.</summary>
        public event ADXRibbonPropertyChanging_EventHandler PropertyChanging;

        /// <summary>The tab, group or box holding this control.</summary>
        public ADXRibbonControl Parent { get; internal set; }

        /// <summary>A fixed visible="..." left in the loaded ribbon XML; it replaces the getVisible callback.</summary>
        internal bool? XmlVisible;

        internal virtual string XmlKey { get { return Id; } }

        internal abstract string XmlName { get; }

        internal virtual IEnumerable<ADXRibbonControl> Children { get { return Enumerable.Empty<ADXRibbonControl>(); } }

        internal virtual void AddXmlAttributes(XElement element) { }

        internal XElement ToXml(XNamespace ns, ADXRibbons ribbon)
        {
            XElement element = new XElement(ns + XmlName, new XAttribute("getVisible", "getVisible_Callback"));
            ADXRibbonTab tab = this as ADXRibbonTab;
            element.Add(tab != null && !string.IsNullOrEmpty(tab.IdMso) ? new XAttribute("idMso", tab.IdMso) : new XAttribute("id", Id ?? string.Empty));
            AddXmlAttributes(element);
            element.Add(Children.Where(c => (c.Ribbons & ribbon) != 0).Select(c => c.ToXml(ns, ribbon)));
            return element;
        }

        /// <summary>Shown and usable on the given ribbon: this control and every container up to a tab belong to it, are visible, and the control is enabled.</summary>
        internal bool IsShownIn(ADXRibbons ribbon)
        {
            if (!Enabled)
                return false;
            for (ADXRibbonControl c = this; c != null; c = c.Parent)
            {
                if ((c.Ribbons & ribbon) == 0 || !c.QueryVisible())
                    return false;
                if (c.Parent == null)
                    return c is ADXRibbonTab;
            }
            return false;
        }

        private bool QueryVisible()
        {
            if (XmlVisible.HasValue)
                return XmlVisible.Value;
            ADXRibbonPropertyChangingEventArgs e = new ADXRibbonPropertyChangingEventArgs(ADXRibbonControlPropertyType.ribcptVisible, Visible);
            try
            {
                if (PropertyChanging != null)
                    PropertyChanging(this, e);
            }
            catch (Exception ex)
            {
                if (ADXAddinModule.CurrentInstance != null)
                    ADXAddinModule.CurrentInstance.ReportError(ex);
            }
            return e.Value is bool ? (bool)e.Value : Visible;
        }
    }

    /// <summary>The controls of a tab, group or box; adding a control makes the owner its Parent.</summary>
    public class ADXRibbonControls : Collection<ADXRibbonControl>
    {
        private readonly ADXRibbonControl owner;

        internal ADXRibbonControls(ADXRibbonControl owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, ADXRibbonControl item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }
    }

    public class ADXRibbonTab : ADXRibbonControl
    {
        public ADXRibbonTab(IContainer container) : base(container)
        {
            Controls = new ADXRibbonControls(this);
        }

        /// <summary>A built-in tab to add to instead of a new one.</summary>
        public string IdMso { get; set; }
        public ADXRibbonControls Controls { get; private set; }

        /// <summary>Values are read from the components whenever Office needs them, so nothing is cached to drop.</summary>
        public void Invalidate() { }

        internal override string XmlKey { get { return string.IsNullOrEmpty(IdMso) ? Id : IdMso; } }
        internal override string XmlName { get { return "tab"; } }
        internal override IEnumerable<ADXRibbonControl> Children { get { return Controls; } }
        internal override void AddXmlAttributes(XElement element) { element.Add(new XAttribute("getLabel", "getLabel_Callback")); }
    }

    public class ADXRibbonGroup : ADXRibbonControl
    {
        public ADXRibbonGroup(IContainer container) : base(container)
        {
            Controls = new ADXRibbonControls(this);
        }

        public ADXRibbonControls Controls { get; private set; }
        public string InsertAfterIdMso { get; set; }

        internal override string XmlName { get { return "group"; } }
        internal override IEnumerable<ADXRibbonControl> Children { get { return Controls; } }
        internal override void AddXmlAttributes(XElement element)
        {
            element.Add(new XAttribute("getLabel", "getLabel_Callback"));
            if (!string.IsNullOrEmpty(InsertAfterIdMso))
                element.Add(new XAttribute("insertAfterMso", InsertAfterIdMso));
        }
    }

    public class ADXRibbonBox : ADXRibbonControl
    {
        public ADXRibbonBox(IContainer container) : base(container)
        {
            Controls = new ADXRibbonControls(this);
        }

        public ADXRibbonXBoxStyle BoxStyle { get; set; }
        public ADXRibbonControls Controls { get; private set; }

        internal override string XmlName { get { return "box"; } }
        internal override IEnumerable<ADXRibbonControl> Children { get { return Controls; } }
        internal override void AddXmlAttributes(XElement element)
        {
            element.Add(new XAttribute("boxStyle", BoxStyle == ADXRibbonXBoxStyle.Vertical ? "vertical" : "horizontal"));
        }
    }

    public class ADXRibbonButton : ADXRibbonControl
    {
        public ADXRibbonButton(IContainer container) : base(container)
        {
        }

        /// <summary>Index of the image in ImageList.</summary>
        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public string KeyTip { get; set; }
        public string ScreenTip { get; set; }
        public string SuperTip { get; set; }
        public ADXRibbonXControlSize Size { get; set; }
        public bool ToggleButton { get; set; }
        public bool Pressed { get; set; }

        public event ADXRibbonOnAction_EventHandler OnClick;

        internal void RaiseOnClick(IRibbonControl control)
        {
            if (OnClick != null)
                OnClick(this, control, Pressed);
        }

        internal override string XmlName { get { return ToggleButton ? "toggleButton" : "button"; } }
        internal override void AddXmlAttributes(XElement element)
        {
            element.Add(new XAttribute("getLabel", "getLabel_Callback"), new XAttribute("onAction", "onAction_Callback"));
            if (ToggleButton)
                element.Add(new XAttribute("getPressed", "getPressed_Callback"));
            if (Size == ADXRibbonXControlSize.Large)
                element.Add(new XAttribute("size", "large"));
        }
    }

    public class ADXRibbonDropDown : ADXRibbonControl
    {
        public ADXRibbonDropDown(IContainer container) : base(container)
        {
        }

        public string ScreenTip { get; set; }
        public string SuperTip { get; set; }
        public string SizeString { get; set; }
        public int SelectedItemIndex { get; set; }
        public List<ADXRibbonItem> Items { get; } = new List<ADXRibbonItem>();

        /// <summary>Raised when the user picks an item, after SelectedItemIndex is set to it.</summary>
        public event ADXRibbonOnActionSelected_EventHandler OnAction;

        /// <summary>Values are read from the component whenever Office needs them, so nothing is cached to drop.</summary>
        public void Invalidate() { }

        internal void RaiseOnAction(IRibbonControl control, string selectedId, int selectedIndex)
        {
            if (OnAction != null)
                OnAction(this, control, selectedId, selectedIndex);
        }

        internal override string XmlName { get { return "dropDown"; } }
        internal override void AddXmlAttributes(XElement element)
        {
            element.Add(new XAttribute("getLabel", "getLabel_Callback"), new XAttribute("onAction", "onAction_Callback"),
                new XAttribute("getItemCount", "getItemCount_Callback"), new XAttribute("getSelectedItemIndex", "getSelectedItemIndex_Callback"));
        }
    }

    public class ADXRibbonItem
    {
        public string Caption { get; set; }
        public string Id { get; set; }
    }
}
