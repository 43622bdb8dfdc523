// Stand-in for Outlook's Attachments and Attachment: a view over the item's PropertyStore.Attachments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using OutlookStandIn;

namespace Microsoft.Office.Interop.Outlook
{
    public class Attachments : IEnumerable
    {
        private readonly MailItem m_Item;
        private readonly Dictionary<PropertyStore, Attachment> m_Wrappers = new Dictionary<PropertyStore, Attachment>();

        internal Attachments(MailItem item) { m_Item = item; }

        private List<PropertyStore> Stores { get { return m_Item.PropertyStore.Attachments; } }

        public MailItem Parent { get { return m_Item; } }
        public int Count { get { return Stores.Count; } }

        /// <summary>1-based.</summary>
        public Attachment Item(object Index)
        {
            int i = Convert.ToInt32(Index);
            if (i < 1 || i > Stores.Count) throw new COMException("Array index out of bounds.");
            return Wrap(Stores[i - 1]);
        }

        /// <summary>1-based (the same as Item).</summary>
        [System.Runtime.CompilerServices.IndexerName("Index")]
        public Attachment this[object Index] { get { return Item(Index); } }

        /// <summary>
        /// Attaches a file: olByValue (default) copies its bytes; olEmbeddeditem reads it as a message file
        /// (what MailItem.SaveAs writes). Position is the 1-based place in the collection (default: last).
        /// </summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            string path = Source as string;
            // Only a file path is accepted as Source here, and anything else throws; Outlook's
            // Attachments.Add also takes an Outlook item such as a MailItem as the source.
            if (path == null) throw new COMException("Only files can be attached.");
            byte[] data = File.ReadAllBytes(path);
            string display = Missing(DisplayName) ? null : DisplayName.ToString();
            bool embedded = !Missing(Type) && Convert.ToInt32(Type) == (int)OlAttachmentType.olEmbeddeditem;
            PropertyStore store;
            if (embedded)
            {
                PropertyStore message = Mailbox.ParseMessage(data);
                string name = display ?? (Tags.Get(message, Tags.PR_SUBJECT) as string);
                store = Mailbox.EmbeddedAttachmentStore(Mailbox.SafeFileName(string.IsNullOrEmpty(name) ? "Message" : name) + ".msg", message);
            }
            else
            {
                store = Mailbox.AttachmentStore(System.IO.Path.GetFileName(path), data);
            }
            if (display != null) store.Set(Tags.PR_DISPLAY_NAME, display);

            Attachment a = Wrap(store);
            if (m_Item.RaiseBeforeAttachmentAdd(a)) { m_Wrappers.Remove(store); throw new COMException("The operation was cancelled."); }
            int at = Missing(Position) ? Stores.Count : Math.Max(0, Math.Min(Stores.Count, Convert.ToInt32(Position) - 1));
            Stores.Insert(at, store);
            m_Item.RaiseAttachmentAdd(a);
            return a;
        }

        public void Remove(int Index)
        {
            Item(Index).Delete();
        }

        public IEnumerator GetEnumerator() { return Stores.Select(Wrap).ToList().GetEnumerator(); }

        internal void Delete(Attachment a)
        {
            if (!Stores.Remove(a.Store)) return;
            m_Wrappers.Remove(a.Store);
            m_Item.RaiseAttachmentRemove(a);
        }

        internal int IndexOf(Attachment a) { return Stores.IndexOf(a.Store) + 1; }

        private Attachment Wrap(PropertyStore s)
        {
            Attachment a;
            if (!m_Wrappers.TryGetValue(s, out a)) m_Wrappers[s] = a = new Attachment(m_Item, this, s);
            return a;
        }

        private static bool Missing(object o) { return o == null || o is Missing; }
    }

    public class Attachment
    {
        private readonly Attachments m_Owner;

        internal Attachment(MailItem item, Attachments owner, PropertyStore store)
        {
            Parent = item;
            m_Owner = owner;
            Store = store;
            PropertyAccessor = new PropertyAccessor(store, null);
        }

        internal PropertyStore Store { get; }

        public MailItem Parent { get; }
        public Application Application { get { return Parent.Application; } }
        public NameSpace Session { get { return Parent.Session; } }
        public PropertyAccessor PropertyAccessor { get; }
        public int Index { get { return m_Owner.IndexOf(this); } }
        public string FileName { get { return Tags.Get(Store, Tags.PR_ATTACH_LONG_FILENAME) as string ?? ""; } }

        public string DisplayName
        {
            get { return Tags.Get(Store, Tags.PR_DISPLAY_NAME) as string ?? FileName; }
            set { Tags.Set(Store, Tags.PR_DISPLAY_NAME, value); }
        }

        public OlAttachmentType Type
        {
            get { return Convert.ToInt32(Store.Get(Tags.PR_ATTACH_METHOD) ?? 1) == Tags.ATTACH_EMBEDDED_MSG ? OlAttachmentType.olEmbeddeditem : OlAttachmentType.olByValue; }
        }

        public int Size { get { return Data().Length; } }

        /// <summary>Writes the attachment's bytes (an embedded message as a message file); BeforeAttachmentSave may cancel.</summary>
        public void SaveAsFile(string Path)
        {
            if (Parent.RaiseBeforeAttachmentSave(this)) return;
            File.WriteAllBytes(Path, Data());
        }

        public void Delete()
        {
            m_Owner.Delete(this);
        }

        private byte[] Data()
        {
            if (Type == OlAttachmentType.olEmbeddeditem && Store.EmbeddedMessage != null)
                return Mailbox.ToMessageFile(Store.EmbeddedMessage, null, null);
            return Store.Get(Tags.PR_ATTACH_DATA_BIN) as byte[] ?? new byte[0];
        }
    }
}
