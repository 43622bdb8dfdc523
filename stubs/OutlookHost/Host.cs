// The host example: stands in for Outlook loading the add-in. It builds the Outlook stand-in from a
// mailbox folder, creates VMOAddIn.AddinModule, hands it the application and raises what Outlook and
// the add-in framework raise at start; then each command stands for a person's action in Outlook
// or in the add-in's windows.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AlexPilotti.OutlookAccountManager;
using OutlookStandIn;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
    /// <summary>Outlook's windows answer IOleWindow with their handle, as the add-in asks.</summary>
    public class HostExplorer : Outlook.Explorer, VMOAddIn.IOleWindow
    {
        public HostExplorer(Outlook.Application app, Outlook.MAPIFolder folder) : base(app, folder) { }
        public void GetWindow(out IntPtr phwnd) { phwnd = WindowHandle; }
        public void ContextSensitiveHelp(bool fEnterMode) { }
    }

    public class HostInspector : Outlook.Inspector, VMOAddIn.IOleWindow
    {
        public HostInspector(Outlook.Application app, object item) : base(app, item) { }
        public void GetWindow(out IntPtr phwnd) { phwnd = WindowHandle; }
        public void ContextSensitiveHelp(bool fEnterMode) { }
    }

    public class Host
    {
        public readonly Outlook.Application Application;
        public readonly VMOAddIn.AddinModule Module;

        /// <summary>Loads the mailbox into the Outlook stand-in and starts the add-in in it.</summary>
        public Host(string mailbox)
        {
            Mailbox.CreateExplorer = (app, folder) => new HostExplorer(app, folder);
            Mailbox.CreateInspector = (app, item) => new HostInspector(app, item);
            OutlookMapi.MapiStandIn.Install();
            Application = Mailbox.Load(mailbox);
            AccountManager.AddProfile(Application);
            OutlookMapi.MapiStandIn.RegisterProfileStore(Application.Session.CurrentProfileName, ProfileStore(mailbox));
            Module = new VMOAddIn.AddinModule();
            Module.Connect(Application);
        }

        /// <summary>
        /// The store that a logon to the profile opens: its named properties (e.g. a single-inbox
        /// server's SIBServer, SIBToken, TRaPCallbackNumber) are profile.txt's Name=Value lines.
        /// </summary>
        private static PropertyStore ProfileStore(string mailbox)
        {
            PropertyStore store = new PropertyStore();
            string profile = Path.Combine(mailbox, "profile.txt");
            if (File.Exists(profile))
                foreach (string[] setting in File.ReadAllLines(profile).Select(l => l.Split(new[] { '=' }, 2)).Where(s => s.Length == 2))
                    store.Set(PropertyStore.StringPrefix + "{00020329-0000-0000-C000-000000000046}/" + setting[0].Trim(), setting[1].Trim());
            return store;
        }

        public Outlook.MAPIFolder Inbox
        {
            get { return Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox); }
        }

        public Outlook.MailItem InboxItem(int index)
        {
            return (Outlook.MailItem)Inbox.Items[index];
        }

        /// <summary>The mail item of the active window: the open item, else the selected one.</summary>
        public Outlook.MailItem CurrentItem
        {
            get
            {
                Outlook.Inspector inspector = Application.ActiveInspector();
                if (inspector != null)
                    return inspector.CurrentItem as Outlook.MailItem;
                Outlook.Selection selection = Application.ActiveExplorer().Selection;
                return selection.Count > 0 ? selection.Item(1) as Outlook.MailItem : null;
            }
        }

        /// <summary>Carries out one command; returns what it has to say.</summary>
        public string Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return "";
            string arg = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "list":
                    return string.Join(Environment.NewLine, Enumerable.Range(1, Inbox.Items.Count).Select(i => i + " " + InboxItem(i).Subject));
                case "select":
                case "rightclick":
                    Outlook.Explorer explorer = Application.ActiveExplorer();
                    explorer.ClearSelection();
                    explorer.AddToSelection(InboxItem(int.Parse(arg)));
                    if (words[0] == "rightclick")
                        explorer.ShowItemContextMenu();
                    return words[0] + "ed " + InboxItem(int.Parse(arg)).Subject;
                case "new":
                    ((Outlook.MailItem)Application.CreateItem(Outlook.OlItemType.olMailItem)).Display();
                    return "new message";
                case "open":
                    InboxItem(int.Parse(arg)).Display();
                    return "opened " + InboxItem(int.Parse(arg)).Subject;
                case "click":
                    return Module.Click(arg) ? "clicked " + arg : "no control " + arg + " here";
                case "pick":
                    string[] pick = arg.Split(new[] { ' ' }, 2);
                    return Module.SelectItem(pick[0], pick[1]) ? "picked " + pick[1] : "cannot pick " + arg;
                case "key":
                    return Module.PressShortcut(arg) ? "pressed " + arg : "no shortcut " + arg;
                case "to":
                    CurrentItem.To = arg;
                    return "to " + arg;
                case "reply":
                    CurrentItem.Reply().Display();
                    return "replying";
                case "replyall":
                    CurrentItem.ReplyAll().Display();
                    return "replying to all";
                case "forward":
                    CurrentItem.Forward().Display();
                    return "forwarding";
                case "send":
                    CurrentItem.Send();
                    return "sent";
                case "close":
                    Application.ActiveInspector().Close(Outlook.OlInspectorClose.olSave);
                    return "closed";
                case "forms":
                    return string.Join(Environment.NewLine, OpenForms().Select(f => f.GetType().Name + ": " + f.Text));
                case "show":
                    // A message box draws its text itself; Mono keeps it in msgbox_text.
                    FieldInfo boxText = OpenForms().First().GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                    if (boxText != null)
                        return "text: " + boxText.GetValue(OpenForms().First());
                    return string.Join(Environment.NewLine, Controls(OpenForms().First()).Where(c => c.Visible && (c.Text.Length > 0 || c is ListView))
                        .Select(c => c.Name + ": " + (c is ListView ? string.Join(", ", ((ListView)c).Items.Cast<ListViewItem>().Select(i => i.Text)) : c.Text)));
                case "press":
                    Control pressed = FindControl(arg);
                    if (pressed == null)
                        return "nothing to press named " + arg;
                    // A click gives the control the focus: the field left behind is validated.
                    pressed.Focus();
                    if (pressed is Button)
                        ((Button)pressed).PerformClick();
                    else
                        typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pressed, new object[] { EventArgs.Empty });
                    return "pressed " + arg;
                case "set":
                    string[] set = arg.Split(new[] { ' ' }, 2);
                    Control field = FindControl(set[0]);
                    if (field == null)
                        return "no field " + set[0];
                    field.Focus();
                    ComboBox combo = field as ComboBox;
                    if (field is ListView)
                        foreach (ListViewItem item in ((ListView)field).Items)
                            item.Selected = item.Name == (set.Length > 1 ? set[1] : "");
                    else if (combo != null && combo.DropDownStyle == ComboBoxStyle.DropDownList)
                        combo.SelectedIndex = combo.FindStringExact(set.Length > 1 ? set[1] : "");
                    else
                        field.Text = set.Length > 1 ? set[1] : "";
                    return set[0] + " = " + field.Text;
                case "slide":
                    // A person clicks a slider at PERCENT of its length (a track bar takes the value there).
                    int cut = arg.LastIndexOf(' ');
                    Control slider = FindControl(arg.Substring(0, cut));
                    if (slider == null)
                        return "nothing to slide named " + arg.Substring(0, cut);
                    int percent = int.Parse(arg.Substring(cut + 1));
                    TrackBar bar = slider as TrackBar;
                    if (bar != null)
                        bar.Value = bar.Minimum + (bar.Maximum - bar.Minimum) * percent / 100;
                    else
                        foreach (string raise in new[] { "OnMouseDown", "OnMouseUp" })
                            typeof(Control).GetMethod(raise, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(slider,
                                new object[] { new MouseEventArgs(MouseButtons.Left, 1, slider.Width * percent / 100, slider.Height / 2, 0) });
                    return "slid " + arg;
                case "type":
                    // A person presses a key combination (e.g. Ctrl+Alt+A) in a field.
                    string[] typed = arg.Split(new[] { ' ' }, 2);
                    Control keyField = FindControl(typed[0]);
                    if (keyField == null)
                        return "no field " + typed[0];
                    KeyEventArgs keys = new KeyEventArgs((Keys)new KeysConverter().ConvertFromInvariantString(typed[1]));
                    foreach (string raise in new[] { "OnKeyDown", "OnKeyUp" })
                        typeof(Control).GetMethod(raise, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(keyField, new object[] { keys });
                    return typed[0] + " = " + keyField.Text;
                case "options":
                    Module.ShowPropertyPage();
                    return "options page";
                case "quit":
                    Module.Disconnect();
                    System.Windows.Forms.Application.ExitThread();
                    return "bye";
                default:
                    return "commands: list, select N, rightclick N, open N, new, click CONTROL, pick CONTROL ITEM, key SHORTCUT, to ADDRESS, reply, replyall, forward, send, close, options, " +
                        "forms, show, press NAME, set NAME VALUE, type NAME KEYS, slide NAME PERCENT, wait MS, quit";
            }
        }

        /// <summary>The visible windows of the add-in, the newest first.</summary>
        private static Form[] OpenForms()
        {
            return System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => f.Visible).Reverse().ToArray();
        }

        private static System.Collections.Generic.IEnumerable<Control> Controls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in Controls(child))
                    yield return grandChild;
            }
        }

        /// <summary>A visible, enabled control of the newest window that has it, by name, text or accessible name.</summary>
        private static Control FindControl(string name)
        {
            return OpenForms().SelectMany(f => Controls(f)).FirstOrDefault(c => c.Visible && c.Enabled &&
                (c.Name == name || c.Text == name || c.AccessibleName == name));
        }
    }
}
