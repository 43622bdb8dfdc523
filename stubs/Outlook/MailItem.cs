// Stand-in for Outlook's MailItem (with its ItemEvents_10 events), UserProperties and PropertyAccessor, over one PropertyStore per item.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using OutlookStandIn;

namespace Microsoft.Office.Interop.Outlook
{
    public class MailItem : _MailItem, ItemEvents_10_Event
    {
        private readonly ApplicationClass m_App;
        private readonly PropertyStore m_Store;
        private MAPIFolder m_Folder;
        private Inspector m_Inspector;
        private Account m_SendUsingAccount;
        private bool m_Saved;
        private string m_EntryID = "";

        private ItemEvents_10_CloseEventHandler m_Close;
        private ItemEvents_10_SendEventHandler m_Send;
        private ItemEvents_10_ReplyEventHandler m_Reply;
        private ItemEvents_10_ReplyAllEventHandler m_ReplyAll;
        private ItemEvents_10_ForwardEventHandler m_Forward;

        internal MailItem(ApplicationClass app, PropertyStore store, string entryId)
        {
            m_App = app;
            m_Store = store;
            Recipients = new Recipients(this);
            Attachments = new Attachments(this);
            UserProperties = new UserProperties();
            PropertyAccessor = new PropertyAccessor(store, () => m_Saved = false);
            if (!string.IsNullOrEmpty(entryId)) SetEntryID(entryId);
            m_Saved = entryId != null;
        }

        /// <summary>The item's property store (what PropertyAccessor and MAPIOBJECT work on).</summary>
        public PropertyStore PropertyStore { get { return m_Store; } }
        /// <summary>The item's message folder on disk, when it was loaded from or written to the mailbox folder.</summary>
        internal string DiskPath { get; set; }
        internal MAPIFolder Folder { get { return m_Folder; } set { m_Folder = value; } }

        // ---- events ----
        public event ItemEvents_10_OpenEventHandler Open;
        public event ItemEvents_10_CustomActionEventHandler CustomAction;
        public event ItemEvents_10_CustomPropertyChangeEventHandler CustomPropertyChange;
        public event ItemEvents_10_PropertyChangeEventHandler PropertyChange;
        public event ItemEvents_10_ReadEventHandler Read;
        public event ItemEvents_10_WriteEventHandler Write;
        public event ItemEvents_10_BeforeCheckNamesEventHandler BeforeCheckNames;
        public event ItemEvents_10_AttachmentAddEventHandler AttachmentAdd;
        public event ItemEvents_10_AttachmentReadEventHandler AttachmentRead;
        public event ItemEvents_10_BeforeAttachmentSaveEventHandler BeforeAttachmentSave;
        public event ItemEvents_10_BeforeDeleteEventHandler BeforeDelete;
        public event ItemEvents_10_AttachmentRemoveEventHandler AttachmentRemove;
        public event ItemEvents_10_BeforeAttachmentAddEventHandler BeforeAttachmentAdd;
        public event ItemEvents_10_BeforeAttachmentPreviewEventHandler BeforeAttachmentPreview;
        public event ItemEvents_10_BeforeAttachmentReadEventHandler BeforeAttachmentRead;
        public event ItemEvents_10_BeforeAttachmentWriteToTempFileEventHandler BeforeAttachmentWriteToTempFile;
        public event ItemEvents_10_UnloadEventHandler Unload;
        public event ItemEvents_10_BeforeAutoSaveEventHandler BeforeAutoSave;
        event ItemEvents_10_CloseEventHandler ItemEvents_10_Event.Close { add { m_Close += value; } remove { m_Close -= value; } }
        event ItemEvents_10_SendEventHandler ItemEvents_10_Event.Send { add { m_Send += value; } remove { m_Send -= value; } }
        event ItemEvents_10_ReplyEventHandler ItemEvents_10_Event.Reply { add { m_Reply += value; } remove { m_Reply -= value; } }
        event ItemEvents_10_ReplyAllEventHandler ItemEvents_10_Event.ReplyAll { add { m_ReplyAll += value; } remove { m_ReplyAll -= value; } }
        event ItemEvents_10_ForwardEventHandler ItemEvents_10_Event.Forward { add { m_Forward += value; } remove { m_Forward -= value; } }

        // ---- properties ----
        public Application Application { get { return m_App; } }
        public NameSpace Session { get { return m_App.Session; } }
        /// <summary>The folder holding the item; Drafts for a new item not saved yet.</summary>
        public object Parent { get { return m_Folder ?? m_App.Session.GetDefaultFolder(OlDefaultFolders.olFolderDrafts); } }
        public string EntryID { get { return m_EntryID; } }
        public bool Saved { get { return m_Saved; } }
        public Recipients Recipients { get; }
        public Attachments Attachments { get; }
        public UserProperties UserProperties { get; }
        public PropertyAccessor PropertyAccessor { get; }
        public object MAPIOBJECT { get { return m_Store.MapiObject; } }

        public string Subject { get { return Str(Tags.PR_SUBJECT); } set { Set(Tags.PR_SUBJECT, value ?? "", "Subject"); } }
        public string Body { get { return Str(Tags.PR_BODY); } set { Set(Tags.PR_BODY, value ?? "", "Body"); } }
        public string MessageClass { get { string c = Str(Tags.PR_MESSAGE_CLASS); return c == "" ? "IPM.Note" : c; } set { Set(Tags.PR_MESSAGE_CLASS, value, "MessageClass"); } }
        public OlSensitivity Sensitivity { get { object v = Tags.Get(m_Store, Tags.PR_SENSITIVITY); return v == null ? OlSensitivity.olNormal : (OlSensitivity)Convert.ToInt32(v); } set { Set(Tags.PR_SENSITIVITY, (int)value, "Sensitivity"); } }
        public string SenderName { get { return Str(Tags.PR_SENDER_NAME); } }
        public string SenderEmailAddress { get { return Str(Tags.PR_SENDER_EMAIL_ADDRESS); } }
        public string SenderEmailType { get { return Str(Tags.PR_SENDER_ADDRTYPE); } }
        public DateTime ReceivedTime { get { return Time(Tags.PR_MESSAGE_DELIVERY_TIME); } }
        public DateTime CreationTime { get { return Time(Tags.PR_CREATION_TIME); } }
        public bool Sent { get { return (Flags & Tags.MSGFLAG_UNSENT) == 0; } }

        public bool UnRead
        {
            get { return (Flags & Tags.MSGFLAG_READ) == 0; }
            set { Set(Tags.PR_MESSAGE_FLAGS, value ? Flags & ~Tags.MSGFLAG_READ : Flags | Tags.MSGFLAG_READ, "UnRead"); }
        }

        public string To { get { return Recipients.Names(OlMailRecipientType.olTo); } set { Recipients.Replace(OlMailRecipientType.olTo, value); Changed("To"); } }
        public string CC { get { return Recipients.Names(OlMailRecipientType.olCC); } set { Recipients.Replace(OlMailRecipientType.olCC, value); Changed("CC"); } }
        public string BCC { get { return Recipients.Names(OlMailRecipientType.olBCC); } set { Recipients.Replace(OlMailRecipientType.olBCC, value); Changed("BCC"); } }

        /// <summary>The sender's address entry (null when there is no sender yet).</summary>
        public AddressEntry Sender
        {
            get { return SenderEmailAddress == "" ? null : new AddressEntry(m_App, SenderName, SenderEmailAddress); }
            set { SetSender(value == null ? null : value.Name, value == null ? null : value.Address); Changed("Sender"); }
        }

        /// <summary>The account the item is sent with; null means the default account.</summary>
        public Account SendUsingAccount { get { return m_SendUsingAccount; } set { m_SendUsingAccount = value; Changed("SendUsingAccount"); } }

        /// <summary>The item's inspector (made on first use; shown by Display).</summary>
        public Inspector GetInspector
        {
            get
            {
                if (m_Inspector == null) m_Inspector = Mailbox.CreateInspector(m_App, this);
                return m_Inspector;
            }
        }

        // ---- actions ----
        public void Save()
        {
            bool cancel = false;
            if (Write != null) Write(ref cancel);
            if (cancel) return;
            if (m_EntryID == "") SetEntryID(Mailbox.NewEntryID());
            m_Saved = true;
            if (m_Folder == null) MoveTo(DefaultFolder(OlDefaultFolders.olFolderDrafts));
        }

        /// <summary>
        /// Raises Send (may cancel), closes the inspector, puts the item
        /// in the Outbox (unsent), then, unless a handler took it from there, marks it sent, moves it to
        /// Sent Items and writes it under &lt;mailbox&gt;/Sent Items.
        /// </summary>
        public void Send()
        {
            if (Sent) throw new COMException("The item has already been sent.");
            if (Recipients.Count == 0) throw new COMException("There must be at least one name or contact group in the To, Cc, or Bcc box.");
            bool cancel = false;
            if (m_Send != null) m_Send(ref cancel);
            if (cancel) return;

            if (m_EntryID == "") SetEntryID(Mailbox.NewEntryID());
            Account account = m_SendUsingAccount ?? m_App.Session.Accounts.List.FirstOrDefault();
            if (account != null) SetSender(account.DisplayName, account.SmtpAddress);
            m_Saved = true;
            if (m_Inspector != null) m_Inspector.CloseAfterSend();

            MAPIFolder outbox = DefaultFolder(OlDefaultFolders.olFolderOutbox);
            MoveTo(outbox);
            if (m_Folder != outbox) return;

            // Unlike Outlook, where the transport delivers the message later, the item here is
            // marked sent, moved to Sent Items and written to disk before Send returns.
            DateTime now = DateTime.UtcNow;
            m_Store.Set(Tags.PR_CLIENT_SUBMIT_TIME, now);
            m_Store.Set(Tags.PR_MESSAGE_DELIVERY_TIME, now);
            m_Store.Set(Tags.PR_MESSAGE_FLAGS, (Flags & ~Tags.MSGFLAG_UNSENT) | Tags.MSGFLAG_READ);
            MoveTo(DefaultFolder(OlDefaultFolders.olFolderSentMail));
            Mailbox.WriteSent(this);
        }

        /// <summary>Closes the item's inspector, or (with none shown) raises Close; olSave / olPromptForSave save an unsaved item.</summary>
        public void Close(OlInspectorClose SaveMode)
        {
            if (m_Inspector != null && m_Inspector.Shown) { m_Inspector.Close(SaveMode); return; }
            if (RaiseClose()) return;
            if (SaveMode != OlInspectorClose.olDiscard && !m_Saved) Save();
        }

        public void Display(object Modal = null)
        {
            GetInspector.Display(Modal);
        }

        /// <summary>Raises BeforeDelete; moves the item to Deleted Items, or removes it when it is already there.</summary>
        public void Delete()
        {
            bool cancel = false;
            if (BeforeDelete != null) BeforeDelete(this, ref cancel);
            if (cancel || m_Folder == null) return;
            MAPIFolder deleted = DefaultFolder(OlDefaultFolders.olFolderDeletedItems);
            if (m_Folder != deleted) { MoveTo(deleted); return; }
            MAPIFolder f = m_Folder;
            m_Folder = null;
            f.Items.Remove(this);
        }

        public MailItem Reply()
        {
            MailItem r = Response("RE: ", false);
            if (SenderEmailAddress != "") r.Recipients.Add(SenderName, SenderEmailAddress, (int)OlMailRecipientType.olTo);
            bool cancel = false;
            if (m_Reply != null) m_Reply(r, ref cancel);
            return cancel ? null : r;
        }

        /// <summary>Reply to the sender and every To/Cc recipient, leaving out the profile's own accounts.</summary>
        public MailItem ReplyAll()
        {
            MailItem r = Response("RE: ", false);
            HashSet<string> own = new HashSet<string>(m_App.Session.Accounts.List.Select(a => a.SmtpAddress), StringComparer.OrdinalIgnoreCase);
            HashSet<string> added = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (SenderEmailAddress != "" && added.Add(SenderEmailAddress))
                r.Recipients.Add(SenderName, SenderEmailAddress, (int)OlMailRecipientType.olTo);
            foreach (Recipient x in Recipients.List)
                if (x.Type != (int)OlMailRecipientType.olBCC && !own.Contains(x.Address) && added.Add(x.Address))
                    r.Recipients.Add(x.Name, x.Address, x.Type);
            bool cancel = false;
            if (m_ReplyAll != null) m_ReplyAll(r, ref cancel);
            return cancel ? null : r;
        }

        /// <summary>A forward with copies of the attachments and no recipients.</summary>
        public MailItem Forward()
        {
            MailItem r = Response("FW: ", true);
            bool cancel = false;
            if (m_Forward != null) m_Forward(r, ref cancel);
            return cancel ? null : r;
        }

        /// <summary>Writes the item as one message file (the mailbox's message.txt format, MIME multipart when it has attachments).</summary>
        public void SaveAs(string Path, object Type = null)
        {
            File.WriteAllBytes(Path, Mailbox.ToMessageFile(this));
        }

        // ---- used by the other stand-in classes ----
        internal bool RaiseClose()
        {
            bool cancel = false;
            if (m_Close != null) m_Close(ref cancel);
            return cancel;
        }

        internal bool RaiseOpen()
        {
            bool cancel = false;
            if (Open != null) Open(ref cancel);
            if (cancel) return true;
            m_Store.Set(Tags.PR_MESSAGE_FLAGS, Flags | Tags.MSGFLAG_READ);
            if (Read != null) Read();
            return false;
        }

        internal void InspectorClosed()
        {
            m_Inspector = null;
            if (Unload != null) Unload();
        }

        internal bool RaiseBeforeAttachmentAdd(Attachment a) { bool c = false; if (BeforeAttachmentAdd != null) BeforeAttachmentAdd(a, ref c); return c; }
        internal bool RaiseBeforeAttachmentSave(Attachment a) { bool c = false; if (BeforeAttachmentSave != null) BeforeAttachmentSave(a, ref c); return c; }
        internal void RaiseAttachmentAdd(Attachment a) { m_Saved = false; if (AttachmentAdd != null) AttachmentAdd(a); }
        internal void RaiseAttachmentRemove(Attachment a) { m_Saved = false; if (AttachmentRemove != null) AttachmentRemove(a); }

        internal void Changed(string name)
        {
            m_Saved = false;
            if (PropertyChange != null) PropertyChange(name);
        }

        internal void SetSender(string name, string address)
        {
            Mailbox.SetSender(m_Store, name, address);
        }

        internal void MoveTo(MAPIFolder folder)
        {
            if (m_Folder == folder) return;
            MAPIFolder old = m_Folder;
            m_Folder = folder;
            if (old != null) old.Items.Remove(this);
            if (folder != null) folder.Items.Add(this);
        }

        private void SetEntryID(string id)
        {
            m_EntryID = id;
            m_Store.Set(Tags.PR_ENTRYID, Encoding.UTF8.GetBytes(id));
        }

        private MAPIFolder DefaultFolder(OlDefaultFolders f) { return m_App.Session.GetDefaultFolder(f); }
        private int Flags { get { object v = m_Store.Get(Tags.PR_MESSAGE_FLAGS); return v == null ? 0 : Convert.ToInt32(v); } }
        private string Str(string tag) { return Tags.Get(m_Store, tag) as string ?? ""; }

        private DateTime Time(string tag)
        {
            object v = m_Store.Get(tag);
            return v is DateTime ? ((DateTime)v).ToLocalTime() : new DateTime(4501, 1, 1);
        }

        private void Set(string tag, object value, string name)
        {
            Tags.Set(m_Store, tag, value);
            Changed(name);
        }

        private MailItem Response(string prefix, bool withAttachments)
        {
            MailItem r = new MailItem(m_App, Mailbox.NewDraftStore(), null);
            string subject = Subject;
            r.m_Store.Set(Tags.PR_SUBJECT, subject.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? subject : prefix + subject);
            StringBuilder b = new StringBuilder("\r\n\r\n-----Original Message-----\r\n");
            b.Append("From: ").Append(SenderName).Append(" <").Append(SenderEmailAddress).Append(">\r\n");
            if (Sent) b.Append("Sent: ").Append(Time(Tags.PR_CLIENT_SUBMIT_TIME).ToString("f", System.Globalization.CultureInfo.InvariantCulture)).Append("\r\n");
            b.Append("To: ").Append(To).Append("\r\n");
            if (CC != "") b.Append("Cc: ").Append(CC).Append("\r\n");
            b.Append("Subject: ").Append(subject).Append("\r\n\r\n").Append(Body);
            r.m_Store.Set(Tags.PR_BODY, b.ToString());
            if (withAttachments)
                foreach (PropertyStore a in m_Store.Attachments) r.m_Store.Attachments.Add(a.Clone());
            return r;
        }
    }

    /// <summary>The item's custom properties (none are added by this stand-in; the add-in only counts and removes them).</summary>
    public class UserProperties
    {
        /// <summary>
        /// This class has no Add, Find or Item, so Count is always 0 and Remove always throws;
        /// Outlook's UserProperties can also add, find and index custom properties.
        /// </summary>
        private readonly List<string> m_Names = new List<string>();

        public int Count { get { return m_Names.Count; } }

        public void Remove(int Index)
        {
            if (Index < 1 || Index > m_Names.Count) throw new COMException("Array index out of bounds.");
            m_Names.RemoveAt(Index - 1);
        }
    }

    /// <summary>Reads and writes a PropertyStore by DASL name; PT_STRING8 (001E) and PT_UNICODE (001F) tags name the same property.</summary>
    public class PropertyAccessor
    {
        private readonly PropertyStore m_Store;
        private readonly System.Action m_OnChange;

        internal PropertyAccessor(PropertyStore store, System.Action onChange)
        {
            m_Store = store;
            m_OnChange = onChange;
        }

        public object GetProperty(string SchemaName)
        {
            object v = Tags.Get(m_Store, SchemaName);
            if (v == null)
                throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.", Mailbox.MAPI_E_NOT_FOUND);
            return v;
        }

        public void SetProperty(string SchemaName, object Value)
        {
            Tags.Set(m_Store, SchemaName, Value);
            if (m_OnChange != null) m_OnChange();
        }

        /// <summary>Hex digits (upper case) of a byte array.</summary>
        public string BinaryToString(object Value)
        {
            return Mailbox.Hex((byte[])Value);
        }
    }
}
