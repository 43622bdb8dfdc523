// Stand-in for Outlook's Recipients, Recipient, AddressEntry and ExchangeUser (SMTP addresses only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using OutlookStandIn;

namespace Microsoft.Office.Interop.Outlook
{
    public class Recipients : IEnumerable
    {
        private readonly MailItem m_Item;
        internal readonly List<Recipient> List = new List<Recipient>();

        internal Recipients(MailItem item) { m_Item = item; }

        public MailItem Parent { get { return m_Item; } }
        public int Count { get { return List.Count; } }

        /// <summary>1-based index or name.</summary>
        public Recipient Item(object Index)
        {
            Recipient r = Index is string
                ? List.FirstOrDefault(x => string.Equals(x.Name, (string)Index, StringComparison.OrdinalIgnoreCase))
                : (Convert.ToInt32(Index) >= 1 && Convert.ToInt32(Index) <= List.Count ? List[Convert.ToInt32(Index) - 1] : null);
            if (r == null) throw new COMException("Array index out of bounds.");
            return r;
        }

        /// <summary>Adds a To recipient from "Name &lt;address&gt;" or "address".</summary>
        public Recipient Add(string Name)
        {
            string name, address;
            Mailbox.SplitAddress(Name, out name, out address);
            Recipient r = Add(name, address, (int)OlMailRecipientType.olTo);
            m_Item.Changed("To");
            return r;
        }

        public void Remove(int Index)
        {
            Item(Index).Delete();
        }

        public IEnumerator GetEnumerator() { return List.ToList().GetEnumerator(); }

        internal Recipient Add(string name, string address, int type)
        {
            Recipient r = new Recipient(m_Item, this, name, address, type);
            List.Add(r);
            return r;
        }

        internal void Delete(Recipient r)
        {
            if (List.Remove(r)) m_Item.Changed(r.Type == (int)OlMailRecipientType.olCC ? "CC" : r.Type == (int)OlMailRecipientType.olBCC ? "BCC" : "To");
        }

        internal string Names(OlMailRecipientType type)
        {
            return string.Join("; ", List.Where(r => r.Type == (int)type).Select(r => r.Name));
        }

        /// <summary>Sets the recipients of one type from a list such as "A &lt;a@x&gt;; b@y".</summary>
        internal void Replace(OlMailRecipientType type, string value)
        {
            List.RemoveAll(r => r.Type == (int)type);
            foreach (string one in Mailbox.SplitAddressList(value))
            {
                string name, address;
                Mailbox.SplitAddress(one, out name, out address);
                Add(name, address, (int)type);
            }
        }

        /// <summary>"Name &lt;address&gt;, ..." of one type, as a header line writes it.</summary>
        internal string Header(OlMailRecipientType type)
        {
            return string.Join(", ", List.Where(r => r.Type == (int)type).Select(r => Mailbox.FormatAddress(r.Name, r.Address)));
        }
    }

    public class Recipient
    {
        private readonly Recipients m_Owner;
        private readonly PropertyStore m_Store;

        internal Recipient(MailItem item, Recipients owner, string name, string address, int type)
        {
            Parent = item;
            m_Owner = owner;
            Name = name;
            Address = address;
            m_Store = AddressEntry.MakeStore(name, address);
            m_Store.Set(Tags.PR_RECIPIENT_TYPE, type);
            m_Store.Set(Tags.PR_SEND_RICH_INFO, false);
            PropertyAccessor = new PropertyAccessor(m_Store, null);
        }

        public MailItem Parent { get; }
        public Application Application { get { return Parent.Application; } }
        public NameSpace Session { get { return Parent.Session; } }
        public string Name { get; }
        public string Address { get; }
        public int Index { get { return m_Owner.List.IndexOf(this) + 1; } }
        public PropertyAccessor PropertyAccessor { get; }
        public AddressEntry AddressEntry { get { return new AddressEntry(Parent.Application, Name, Address); } }
        /// <summary>
        /// Outlook sets Resolved after an address-book lookup by Resolve or CheckNames; here it
        /// only tests whether Address contains '@', and Resolve does no lookup, returning the same
        /// test.
        /// </summary>
        public bool Resolved { get { return Address.Contains("@"); } }

        public int Type
        {
            get { return Convert.ToInt32(m_Store.Get(Tags.PR_RECIPIENT_TYPE)); }
            set { m_Store.Set(Tags.PR_RECIPIENT_TYPE, value); }
        }

        /// <summary>True when the recipient has an SMTP address.</summary>
        public bool Resolve() { return Resolved; }

        public void Delete() { m_Owner.Delete(this); }
    }

    public class AddressEntry
    {
        internal AddressEntry(Application app, string name, string address)
        {
            Application = app;
            Name = name;
            Address = address;
            PropertyAccessor = new PropertyAccessor(MakeStore(name, address), null);
        }

        public Application Application { get; }
        public string Name { get; }
        public string Address { get; }
        public string Type { get { return "SMTP"; } }
        /// <summary>Hex of the entry ID (display name and address); NameSpace.GetAddressEntryFromID reads it back.</summary>
        public string ID { get { return Mailbox.Hex(IdBytes(Name, Address)); } }
        /// <summary>
        /// Always SMTP here, with Type fixed to "SMTP" and GetExchangeUser always null; Outlook
        /// gives Exchange types and an ExchangeUser for Exchange entries, so Exchange branches are
        /// never taken against this stub.
        /// </summary>
        public OlAddressEntryUserType AddressEntryUserType { get { return OlAddressEntryUserType.olSmtpAddressEntry; } }
        public PropertyAccessor PropertyAccessor { get; }

        /// <summary>Only Exchange entries have an Exchange user; these entries are SMTP ones.</summary>
        public ExchangeUser GetExchangeUser() { return null; }

        internal static byte[] IdBytes(string name, string address)
        {
            return Encoding.UTF8.GetBytes("SMTP\0" + name + "\0" + address);
        }

        internal static AddressEntry FromID(Application app, string hex)
        {
            try
            {
                string[] parts = Encoding.UTF8.GetString(Mailbox.FromHex(hex)).Split('\0');
                return parts.Length == 3 && parts[0] == "SMTP" ? new AddressEntry(app, parts[1], parts[2]) : null;
            }
            catch (FormatException) { return null; }
        }

        internal static PropertyStore MakeStore(string name, string address)
        {
            PropertyStore s = new PropertyStore();
            s.Set(Tags.PR_DISPLAY_NAME, name);
            s.Set(Tags.PR_EMAIL_ADDRESS, address);
            s.Set(Tags.PR_SMTP_ADDRESS, address);
            s.Set(Tags.PR_ADDRTYPE, "SMTP");
            s.Set(Tags.PR_ENTRYID, IdBytes(name, address));
            return s;
        }
    }

    /// <summary>
    /// Holds only PrimarySmtpAddress; Outlook's ExchangeUser also has Name, Alias, JobTitle and
    /// other directory properties.
    /// </summary>
    public class ExchangeUser
    {
        internal ExchangeUser(string primarySmtpAddress) { PrimarySmtpAddress = primarySmtpAddress; }
        public string PrimarySmtpAddress { get; }
    }
}
