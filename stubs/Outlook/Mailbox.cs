// Stand-in for the Outlook profile and its mail store: loads the mailbox folder on disk into the in-memory object model.
//
// Mailbox folder format (the stand-in voicemail server reads and writes the same):
//   <mailbox>/accounts.txt    one account a line: DisplayName|AccountType|IncomingServer|LoginName|SmtpAddress
//                             AccountType is IMAP, Exchange or POP3 (OlAccountType); the first line is the default
//                             account; blank lines and lines starting with # are ignored.
//   <mailbox>/profile.txt     optional: the profile name (first line); "Outlook" without it. The host example reads
//                             its Name=Value lines as the profile's store settings (stubs/OutlookHost/Host.cs).
//   <mailbox>/<Folder>/<message-folder>/message.txt
//                             <Folder> is Inbox, Sent Items, Drafts, Deleted Items or Outbox (default folders); any other
//                             folder name is an extra folder. message.txt: RFC 822 style header lines "Name: value"
//                             (Subject, From: Name <addr>, To, Cc, Date, Message-Class, Sensitivity, any X- or other
//                             header; continuation lines start with a space or tab), a blank line, then the body (UTF-8).
//                             Every header becomes a named string property in PS_INTERNET_HEADERS (PropertyStore.HeaderName);
//                             the whole header block is PR_TRANSPORT_MESSAGE_HEADERS (0x007D001E); Message-Class sets
//                             MessageClass (default IPM.Note); the EntryID is the message folder's name. Items in Drafts and
//                             Outbox are unsent, all others sent.
//   <mailbox>/<Folder>/<message-folder>/<any other file>
//                             an attachment: file name = FileName/DisplayName; its store holds PR_ATTACH_DATA_BIN (0x37010102),
//                             PR_ATTACH_LONG_FILENAME (0x3707001F), PR_ATTACH_MIME_TAG (0x370E001F), PR_ATTACH_METHOD (1).
//                             A *.msg file is an embedded message (PR_ATTACH_METHOD 5, PropertyStore.EmbeddedMessage) in the
//                             message file format below.
// Message file (MailItem.SaveAs, *.msg attachments): the message.txt format; with attachments the body is MIME
// multipart/mixed (a text/plain part, then one base64 part per attachment, message/rfc822 for embedded messages).
// Sent messages are written to <mailbox>/Sent Items/<EntryID>/ (message.txt + attachment files).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn
{
    /// <summary>One line of accounts.txt.</summary>
    public class AccountRecord
    {
        public string DisplayName { get; set; }
        public OlAccountType AccountType { get; set; }
        public string IncomingServer { get; set; }
        public string LoginName { get; set; }
        public string SmtpAddress { get; set; }
    }

    public static class Mailbox
    {
        public const int MAPI_E_NOT_FOUND = unchecked((int)0x8004010F);

        /// <summary>Makes every Explorer (set by a host that needs its own subclass, e.g. one implementing IOleWindow).</summary>
        public static Func<Application, MAPIFolder, Explorer> CreateExplorer = (app, folder) => new Explorer(app, folder);

        /// <summary>Makes every Inspector (item is the MailItem shown).</summary>
        public static Func<Application, object, Inspector> CreateInspector = (app, item) => new Inspector(app, item);

        private static readonly string[][] DefaultFolders =
        {
            new[] { "Inbox", "olFolderInbox" }, new[] { "Sent Items", "olFolderSentMail" }, new[] { "Drafts", "olFolderDrafts" },
            new[] { "Deleted Items", "olFolderDeletedItems" }, new[] { "Outbox", "olFolderOutbox" },
        };

        /// <summary>Loads the mailbox folder: accounts, folders and messages, and one Explorer on the Inbox (active, no events).</summary>
        public static Application Load(string folder)
        {
            folder = Path.GetFullPath(folder);
            if (!Directory.Exists(folder)) throw new DirectoryNotFoundException("No mailbox folder " + folder);
            string profileFile = Path.Combine(folder, "profile.txt");
            string profile = File.Exists(profileFile) ? File.ReadAllLines(profileFile).Select(l => l.Trim()).FirstOrDefault(l => l != "") : null;
            ApplicationClass app = new ApplicationClass(folder, profile ?? "Outlook");

            List<AccountRecord> records = ReadAccounts(folder);
            string storeName = records.Count == 0 ? "Outlook" : string.IsNullOrEmpty(records[0].SmtpAddress) ? records[0].DisplayName : records[0].SmtpAddress;
            Store store = new Store(app, storeName, folder);
            app.Session.DefaultStore = store;
            foreach (AccountRecord r in records)
                app.Session.Accounts.Add(new Account(app.Session, r, store));

            MAPIFolder root = store.GetRootFolder();
            foreach (string[] d in DefaultFolders)
                new MAPIFolder(app, store, root, d[0], (OlDefaultFolders)Enum.Parse(typeof(OlDefaultFolders), d[1]));
            foreach (string dir in Directory.GetDirectories(folder).OrderBy(x => x, StringComparer.Ordinal))
            {
                string name = Path.GetFileName(dir);
                if (!DefaultFolders.Any(d => string.Equals(d[0], name, StringComparison.OrdinalIgnoreCase)))
                    new MAPIFolder(app, store, root, name, null);
            }
            LoadMessages(app);

            Explorer explorer = CreateExplorer(app, store.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
            app.Explorers.Add(explorer, false);
            app.AddWindow(explorer, true);
            return app;
        }

        public static List<AccountRecord> ReadAccounts(string folder)
        {
            List<AccountRecord> list = new List<AccountRecord>();
            string file = Path.Combine(folder, "accounts.txt");
            if (!File.Exists(file)) return list;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line == "" || line.StartsWith("#")) continue;
                string[] f = line.Split('|').Select(x => x.Trim()).Concat(Enumerable.Repeat("", 5)).ToArray();
                OlAccountType type;
                switch (f[1].ToUpperInvariant())
                {
                    case "IMAP": type = OlAccountType.olImap; break;
                    case "EXCHANGE": type = OlAccountType.olExchange; break;
                    case "POP3": type = OlAccountType.olPop3; break;
                    default: throw new FormatException("accounts.txt: unknown account type '" + f[1] + "' in: " + line);
                }
                list.Add(new AccountRecord { DisplayName = f[0], AccountType = type, IncomingServer = f[2], LoginName = f[3], SmtpAddress = f[4] });
            }
            return list;
        }

        /// <summary>The accounts.txt line behind an Outlook Account (null for anything else).</summary>
        public static AccountRecord RecordOf(object account)
        {
            Account a = account as Account;
            return a == null ? null : a.Record;
        }

        private static void LoadMessages(ApplicationClass app)
        {
            foreach (MAPIFolder f in app.Session.DefaultStore.AllFolders().Where(x => x.DiskPath != null).ToList())
            {
                if (!Directory.Exists(f.DiskPath)) continue;
                foreach (string dir in Directory.GetDirectories(f.DiskPath).OrderBy(x => x, StringComparer.Ordinal))
                {
                    if (!File.Exists(Path.Combine(dir, "message.txt"))) continue;
                    LoadMessage(app, dir, f).MoveTo(f);
                }
            }
        }

        private static MailItem LoadMessage(ApplicationClass app, string dir, MAPIFolder folder)
        {
            PropertyStore store = ParseMessage(File.ReadAllBytes(Path.Combine(dir, "message.txt")));
            foreach (string file in Directory.GetFiles(dir).OrderBy(x => x, StringComparer.Ordinal))
            {
                string name = Path.GetFileName(file);
                if (name == "message.txt") continue;
                byte[] data = File.ReadAllBytes(file);
                store.Attachments.Add(name.EndsWith(".msg", StringComparison.OrdinalIgnoreCase)
                    ? EmbeddedAttachmentStore(name, ParseMessage(data)) : AttachmentStore(name, data));
            }
            bool unsent = folder.DefaultFolderType == OlDefaultFolders.olFolderDrafts || folder.DefaultFolderType == OlDefaultFolders.olFolderOutbox;
            if (unsent)
            {
                store.Remove(Tags.PR_CLIENT_SUBMIT_TIME);
                store.Remove(Tags.PR_MESSAGE_DELIVERY_TIME);
            }
            else if (store.Get(Tags.PR_MESSAGE_DELIVERY_TIME) == null)
            {
                store.Set(Tags.PR_MESSAGE_DELIVERY_TIME, Directory.GetLastWriteTimeUtc(dir));
                store.Set(Tags.PR_CLIENT_SUBMIT_TIME, Directory.GetLastWriteTimeUtc(dir));
            }
            if (store.Get(Tags.PR_CREATION_TIME) == null) store.Set(Tags.PR_CREATION_TIME, Directory.GetLastWriteTimeUtc(dir));
            store.Set(Tags.PR_MESSAGE_FLAGS, Tags.MSGFLAG_READ | (unsent ? Tags.MSGFLAG_UNSENT : 0));

            MailItem item = new MailItem(app, store, Path.GetFileName(dir));
            item.DiskPath = dir;
            foreach (OlMailRecipientType t in new[] { OlMailRecipientType.olTo, OlMailRecipientType.olCC, OlMailRecipientType.olBCC })
            {
                string value = store.Get(PropertyStore.HeaderName(t == OlMailRecipientType.olTo ? "To" : t == OlMailRecipientType.olCC ? "Cc" : "Bcc")) as string;
                if (value != null) item.Recipients.Replace(t, value);
            }
            return item;
        }

        /// <summary>Writes a sent item to &lt;mailbox&gt;/Sent Items/&lt;EntryID&gt;/ (and removes the folder it was loaded from).</summary>
        internal static void WriteSent(MailItem item)
        {
            MAPIFolder sent = item.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
            string dir = Path.Combine(sent.DiskPath, SafeFileName(item.EntryID));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "message.txt"), ToMessageFile(item.PropertyStore, item.Recipients.Header(OlMailRecipientType.olTo), item.Recipients.Header(OlMailRecipientType.olCC), false));
            HashSet<string> used = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "message.txt" };
            foreach (PropertyStore a in item.PropertyStore.Attachments)
            {
                string name = SafeFileName(Tags.Get(a, Tags.PR_ATTACH_LONG_FILENAME) as string ?? "attachment");
                bool embedded = a.EmbeddedMessage != null;
                if (embedded && !name.EndsWith(".msg", StringComparison.OrdinalIgnoreCase)) name += ".msg";
                for (int n = 2; !used.Add(name); n++) name = n + "_" + name;
                File.WriteAllBytes(Path.Combine(dir, name), embedded ? ToMessageFile(a.EmbeddedMessage, null, null) : (a.Get(Tags.PR_ATTACH_DATA_BIN) as byte[] ?? new byte[0]));
            }
            if (item.DiskPath != null && item.DiskPath != dir && Directory.Exists(item.DiskPath)) Directory.Delete(item.DiskPath, true);
            item.DiskPath = dir;
        }

        // ---------------- message files ----------------

        private static readonly HashSet<string> WrittenHeaders = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        { "From", "To", "Cc", "Bcc", "Subject", "Date", "Message-Class", "Sensitivity", "MIME-Version", "Content-Type", "Content-Transfer-Encoding", "Content-Disposition" };

        internal static byte[] ToMessageFile(MailItem item)
        {
            return ToMessageFile(item.PropertyStore, item.Recipients.Header(OlMailRecipientType.olTo), item.Recipients.Header(OlMailRecipientType.olCC));
        }

        /// <summary>
        /// A message's file: headers, blank line, body; with mime and attachments, a multipart/mixed body.
        /// to/cc null: taken from the store's To/Cc headers.
        /// </summary>
        internal static byte[] ToMessageFile(PropertyStore s, string to, string cc, bool mime = true)
        {
            StringBuilder b = new StringBuilder();
            string sender = Tags.Get(s, Tags.PR_SENDER_EMAIL_ADDRESS) as string;
            if (!string.IsNullOrEmpty(sender)) Header(b, "From", FormatAddress(Tags.Get(s, Tags.PR_SENDER_NAME) as string, sender));
            Header(b, "To", to ?? s.Get(PropertyStore.HeaderName("To")) as string);
            Header(b, "Cc", cc ?? s.Get(PropertyStore.HeaderName("Cc")) as string);
            Header(b, "Subject", Tags.Get(s, Tags.PR_SUBJECT) as string ?? "");
            object date = s.Get(Tags.PR_CLIENT_SUBMIT_TIME) ?? s.Get(Tags.PR_CREATION_TIME) ?? DateTime.UtcNow;
            Header(b, "Date", ((DateTime)date).ToUniversalTime().ToString("ddd, dd MMM yyyy HH:mm:ss", CultureInfo.InvariantCulture) + " +0000");
            Header(b, "Message-Class", Tags.Get(s, Tags.PR_MESSAGE_CLASS) as string ?? "IPM.Note");
            int sensitivity = Convert.ToInt32(s.Get(Tags.PR_SENSITIVITY) ?? 0);
            if (sensitivity > 0 && sensitivity < 4) Header(b, "Sensitivity", new[] { "", "Personal", "Private", "Company-Confidential" }[sensitivity]);
            string prefix = PropertyStore.HeaderName("");
            foreach (KeyValuePair<string, object> p in s.Properties)
            {
                if (!p.Key.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || !(p.Value is string)) continue;
                string name = p.Key.Substring(prefix.Length);
                if (!WrittenHeaders.Contains(name)) Header(b, name, (string)p.Value);
            }
            string body = Tags.Get(s, Tags.PR_BODY) as string ?? "";
            if (!mime || s.Attachments.Count == 0)
                return Encoding.UTF8.GetBytes(b.Append("\r\n").Append(body).ToString());

            string boundary = "=_" + Guid.NewGuid().ToString("N");
            b.Append("MIME-Version: 1.0\r\nContent-Type: multipart/mixed; boundary=\"").Append(boundary).Append("\"\r\n\r\n");
            b.Append("--").Append(boundary).Append("\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n").Append(body).Append("\r\n");
            foreach (PropertyStore a in s.Attachments)
            {
                string name = (Tags.Get(a, Tags.PR_ATTACH_LONG_FILENAME) as string ?? "attachment").Replace("\"", "");
                bool embedded = a.EmbeddedMessage != null;
                byte[] data = embedded ? ToMessageFile(a.EmbeddedMessage, null, null) : (a.Get(Tags.PR_ATTACH_DATA_BIN) as byte[] ?? new byte[0]);
                string type = embedded ? "message/rfc822" : (Tags.Get(a, Tags.PR_ATTACH_MIME_TAG) as string ?? MimeType(name));
                b.Append("--").Append(boundary).Append("\r\nContent-Type: ").Append(type).Append("; name=\"").Append(name).Append("\"\r\n");
                b.Append("Content-Disposition: attachment; filename=\"").Append(name).Append("\"\r\nContent-Transfer-Encoding: base64\r\n\r\n");
                b.Append(Convert.ToBase64String(data, Base64FormattingOptions.InsertLineBreaks)).Append("\r\n");
            }
            b.Append("--").Append(boundary).Append("--\r\n");
            return Encoding.UTF8.GetBytes(b.ToString());
        }

        private static void Header(StringBuilder b, string name, string value)
        {
            if (string.IsNullOrEmpty(value)) return;
            b.Append(name).Append(": ").Append(value.Replace("\r", " ").Replace("\n", " ")).Append("\r\n");
        }

        /// <summary>Reads a message file (message.txt format, MIME multipart allowed) into a new store.</summary>
        internal static PropertyStore ParseMessage(byte[] data)
        {
            string text = Encoding.UTF8.GetString(data).Replace("\r\n", "\n");
            if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring(1);
            string headerBlock, body;
            List<KeyValuePair<string, string>> headers = SplitHeaders(text, out headerBlock, out body);

            PropertyStore s = new PropertyStore();
            s.Set(Tags.PR_MESSAGE_CLASS, "IPM.Note");
            s.Set(Tags.PR_SUBJECT, "");
            s.Set(Tags.PR_SENSITIVITY, 0);
            s.Set(Tags.PR_MESSAGE_FLAGS, Tags.MSGFLAG_READ);
            if (headerBlock != "") s.Set(Tags.PR_TRANSPORT_MESSAGE_HEADERS, headerBlock.Replace("\n", "\r\n") + "\r\n");
            string contentType = null;
            foreach (KeyValuePair<string, string> h in headers)
            {
                string key = PropertyStore.HeaderName(h.Key);
                if (s.Get(key) == null) s.Set(key, h.Value);
                switch (h.Key.ToLowerInvariant())
                {
                    case "subject": s.Set(Tags.PR_SUBJECT, h.Value); break;
                    case "message-class": if (h.Value != "") s.Set(Tags.PR_MESSAGE_CLASS, h.Value); break;
                    case "content-type": contentType = h.Value; break;
                    case "from":
                        string name, address;
                        SplitAddress(h.Value, out name, out address);
                        SetSender(s, name, address);
                        break;
                    case "sensitivity":
                        int sens = Array.FindIndex(new[] { "normal", "personal", "private", "company-confidential" }, x => x == h.Value.ToLowerInvariant());
                        s.Set(Tags.PR_SENSITIVITY, Math.Max(0, sens));
                        break;
                    case "date":
                        DateTime? date = ParseDate(h.Value);
                        if (date != null)
                        {
                            s.Set(Tags.PR_CLIENT_SUBMIT_TIME, date.Value);
                            s.Set(Tags.PR_MESSAGE_DELIVERY_TIME, date.Value);
                            s.Set(Tags.PR_CREATION_TIME, date.Value);
                        }
                        break;
                }
            }
            string boundary = contentType != null && contentType.TrimStart().StartsWith("multipart/", StringComparison.OrdinalIgnoreCase) ? Param(contentType, "boundary") : null;
            s.Set(Tags.PR_BODY, (boundary == null ? body : ParseParts(s, body, boundary)).Replace("\n", "\r\n"));
            return s;
        }

        /// <summary>Adds the attachment parts to the store; returns the text part (the body).</summary>
        private static string ParseParts(PropertyStore s, string body, string boundary)
        {
            string text = null;
            string[] parts = Regex.Split(body, "^--" + Regex.Escape(boundary) + "(?:--)?[ \t]*$", RegexOptions.Multiline);
            for (int i = 1; i < parts.Length - 1; i++)
            {
                string part = parts[i].StartsWith("\n") ? parts[i].Substring(1) : parts[i];
                if (part.EndsWith("\n")) part = part.Substring(0, part.Length - 1);
                string block, content;
                List<KeyValuePair<string, string>> h = SplitHeaders(part, out block, out content);
                Func<string, string> get = n => h.Where(x => string.Equals(x.Key, n, StringComparison.OrdinalIgnoreCase)).Select(x => x.Value).FirstOrDefault() ?? "";
                string type = get("Content-Type");
                string name = Param(get("Content-Disposition"), "filename") ?? Param(type, "name");
                byte[] data = get("Content-Transfer-Encoding").Trim().Equals("base64", StringComparison.OrdinalIgnoreCase)
                    ? Convert.FromBase64String(Regex.Replace(content, "\\s", "")) : Encoding.UTF8.GetBytes(content.Replace("\n", "\r\n"));
                if (name == null && text == null && (type == "" || type.StartsWith("text/plain", StringComparison.OrdinalIgnoreCase)))
                    text = Encoding.UTF8.GetString(data).Replace("\r\n", "\n");
                else if (type.StartsWith("message/rfc822", StringComparison.OrdinalIgnoreCase))
                    s.Attachments.Add(EmbeddedAttachmentStore(name ?? "Message.msg", ParseMessage(data)));
                else
                    s.Attachments.Add(AttachmentStore(name ?? "attachment", data, type.Split(';')[0].Trim()));
            }
            return text ?? "";
        }

        /// <summary>Header lines (unfolded, in order) up to the first blank line; the rest is the body.</summary>
        private static List<KeyValuePair<string, string>> SplitHeaders(string text, out string headerBlock, out string body)
        {
            int end = text.StartsWith("\n") ? 0 : text.IndexOf("\n\n", StringComparison.Ordinal);
            headerBlock = end < 0 ? text.TrimEnd('\n') : text.Substring(0, end);
            body = end < 0 ? "" : text.Substring(end + (end == 0 ? 1 : 2));
            List<KeyValuePair<string, string>> list = new List<KeyValuePair<string, string>>();
            foreach (string line in headerBlock.Split('\n'))
            {
                if ((line.StartsWith(" ") || line.StartsWith("\t")) && list.Count > 0)
                {
                    KeyValuePair<string, string> last = list[list.Count - 1];
                    list[list.Count - 1] = new KeyValuePair<string, string>(last.Key, last.Value + " " + line.Trim());
                    continue;
                }
                int colon = line.IndexOf(':');
                if (colon > 0) list.Add(new KeyValuePair<string, string>(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim()));
            }
            return list;
        }

        private static string Param(string value, string name)
        {
            Match m = Regex.Match(value ?? "", "(?:^|;)\\s*" + name + "\\s*=\\s*(?:\"([^\"]*)\"|([^;\\s]+))", RegexOptions.IgnoreCase);
            return m.Success ? (m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value) : null;
        }

        private static DateTime? ParseDate(string value)
        {
            string v = Regex.Replace(value, "\\([^)]*\\)", "").Trim();
            v = Regex.Replace(v, "\\s(GMT|UTC|UT|Z)$", " +00:00");
            v = Regex.Replace(v, "([+-]\\d\\d)(\\d\\d)$", "$1:$2");
            DateTimeOffset d;
            if (DateTimeOffset.TryParse(v, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out d)) return d.UtcDateTime;
            if (DateTimeOffset.TryParseExact(v, "ddd, d MMM yyyy H:mm:ss zzz", CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d.UtcDateTime;
            return null;
        }

        // ---------------- stores ----------------

        internal static PropertyStore NewDraftStore()
        {
            PropertyStore s = new PropertyStore();
            s.Set(Tags.PR_MESSAGE_CLASS, "IPM.Note");
            s.Set(Tags.PR_SUBJECT, "");
            s.Set(Tags.PR_BODY, "");
            s.Set(Tags.PR_SENSITIVITY, 0);
            s.Set(Tags.PR_MESSAGE_FLAGS, Tags.MSGFLAG_READ | Tags.MSGFLAG_UNSENT);
            s.Set(Tags.PR_CREATION_TIME, DateTime.UtcNow);
            return s;
        }

        internal static PropertyStore AttachmentStore(string fileName, byte[] data, string mimeType = null)
        {
            PropertyStore a = new PropertyStore();
            a.Set(Tags.PR_ATTACH_METHOD, Tags.ATTACH_BY_VALUE);
            a.Set(Tags.PR_ATTACH_DATA_BIN, data);
            a.Set(Tags.PR_ATTACH_SIZE, data.Length);
            a.Set(Tags.PR_ATTACH_LONG_FILENAME, fileName);
            a.Set(Tags.PR_ATTACH_EXTENSION, Path.GetExtension(fileName));
            a.Set(Tags.PR_ATTACH_MIME_TAG, string.IsNullOrEmpty(mimeType) ? MimeType(fileName) : mimeType);
            a.Set(Tags.PR_DISPLAY_NAME, fileName);
            return a;
        }

        internal static PropertyStore EmbeddedAttachmentStore(string fileName, PropertyStore message)
        {
            PropertyStore a = new PropertyStore();
            a.Set(Tags.PR_ATTACH_METHOD, Tags.ATTACH_EMBEDDED_MSG);
            a.Set(Tags.PR_ATTACH_LONG_FILENAME, fileName);
            a.Set(Tags.PR_ATTACH_MIME_TAG, "message/rfc822");
            a.Set(Tags.PR_DISPLAY_NAME, Path.GetFileNameWithoutExtension(fileName));
            a.EmbeddedMessage = message;
            return a;
        }

        internal static void SetSender(PropertyStore s, string name, string address)
        {
            string[] tags = { Tags.PR_SENDER_NAME, Tags.PR_SENDER_EMAIL_ADDRESS, Tags.PR_SENDER_ADDRTYPE, Tags.PR_SENDER_ENTRYID,
                Tags.PR_SENT_REPRESENTING_NAME, Tags.PR_SENT_REPRESENTING_EMAIL_ADDRESS, Tags.PR_SENT_REPRESENTING_ADDRTYPE, Tags.PR_SENT_REPRESENTING_ENTRYID };
            if (string.IsNullOrEmpty(address)) { foreach (string t in tags) s.Remove(t); return; }
            if (string.IsNullOrEmpty(name)) name = address;
            object[] values = { name, address, "SMTP", AddressEntry.IdBytes(name, address) };
            for (int i = 0; i < tags.Length; i++) s.Set(tags[i], values[i % 4]);
        }

        // ---------------- small helpers ----------------

        internal static string NewEntryID()
        {
            // EntryIDs here are timestamp-plus-random text, and PR_ENTRYID holds their UTF-8
            // bytes. Outlook's EntryID is the hex form of the item's binary entry identifier.
            return DateTime.UtcNow.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
        }

        /// <summary>"Name &lt;addr&gt;" or "addr" into its parts (the name is the address when there is none).</summary>
        internal static void SplitAddress(string value, out string name, out string address)
        {
            value = (value ?? "").Trim();
            int lt = value.LastIndexOf('<'), gt = value.LastIndexOf('>');
            if (lt >= 0 && gt > lt)
            {
                address = value.Substring(lt + 1, gt - lt - 1).Trim();
                name = value.Substring(0, lt).Trim().Trim('"').Trim();
            }
            else
            {
                address = value;
                name = "";
            }
            if (name == "") name = address;
        }

        /// <summary>Splits an address list at ',' and ';' outside quotes and angle brackets.</summary>
        internal static List<string> SplitAddressList(string value)
        {
            List<string> list = new List<string>();
            StringBuilder cur = new StringBuilder();
            bool quoted = false, angle = false;
            foreach (char c in value ?? "")
            {
                if (c == '"') quoted = !quoted;
                else if (c == '<' && !quoted) angle = true;
                else if (c == '>' && !quoted) angle = false;
                if ((c == ',' || c == ';') && !quoted && !angle) { list.Add(cur.ToString()); cur.Clear(); }
                else cur.Append(c);
            }
            list.Add(cur.ToString());
            return list.Select(x => x.Trim()).Where(x => x != "").ToList();
        }

        internal static string FormatAddress(string name, string address)
        {
            if (string.IsNullOrEmpty(name) || name == address) return address;
            return (name.IndexOfAny(",;<>\"".ToCharArray()) >= 0 ? "\"" + name.Replace("\"", "") + "\"" : name) + " <" + address + ">";
        }

        internal static string Hex(byte[] bytes)
        {
            StringBuilder b = new StringBuilder(bytes.Length * 2);
            foreach (byte x in bytes) b.Append(x.ToString("X2"));
            return b.ToString();
        }

        internal static byte[] FromHex(string hex)
        {
            if (hex == null || hex.Length % 2 != 0) throw new FormatException("Not a hex string.");
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber);
            return bytes;
        }

        internal static string SafeFileName(string name)
        {
            char[] bad = Path.GetInvalidFileNameChars().Concat("\\/:*?\"<>|".ToCharArray()).ToArray();
            string s = new string((name ?? "").Select(c => bad.Contains(c) ? '_' : c).ToArray()).Trim();
            return s == "" ? "_" : s;
        }

        private static string MimeType(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".wav": return "audio/wav";
                case ".txt": return "text/plain";
                case ".zip": return "application/zip";
                case ".msg": return "message/rfc822";
                default: return "application/octet-stream";
            }
        }
    }

    /// <summary>DASL names of the MAPI properties this stand-in keeps, and store access where 001E/001F name the same property.</summary>
    internal static class Tags
    {
        private const string P = PropertyStore.ProptagPrefix;
        public const string PR_SUBJECT = P + "0x0037001F";
        public const string PR_BODY = P + "0x1000001F";
        public const string PR_MESSAGE_CLASS = P + "0x001A001F";
        public const string PR_SENSITIVITY = P + "0x00360003";
        public const string PR_MESSAGE_FLAGS = P + "0x0E070003";
        public const string PR_MESSAGE_DELIVERY_TIME = P + "0x0E060040";
        public const string PR_CLIENT_SUBMIT_TIME = P + "0x00390040";
        public const string PR_CREATION_TIME = P + "0x30070040";
        public const string PR_SENDER_NAME = P + "0x0C1A001F";
        public const string PR_SENDER_EMAIL_ADDRESS = P + "0x0C1F001F";
        public const string PR_SENDER_ADDRTYPE = P + "0x0C1E001F";
        public const string PR_SENDER_ENTRYID = P + "0x0C190102";
        public const string PR_SENT_REPRESENTING_NAME = P + "0x0042001F";
        public const string PR_SENT_REPRESENTING_EMAIL_ADDRESS = P + "0x0065001F";
        public const string PR_SENT_REPRESENTING_ADDRTYPE = P + "0x0064001F";
        public const string PR_SENT_REPRESENTING_ENTRYID = P + "0x00410102";
        public const string PR_TRANSPORT_MESSAGE_HEADERS = P + "0x007D001E";
        public const string PR_ENTRYID = P + "0x0FFF0102";
        public const string PR_DISPLAY_NAME = P + "0x3001001F";
        public const string PR_EMAIL_ADDRESS = P + "0x3003001F";
        public const string PR_ADDRTYPE = P + "0x3002001F";
        public const string PR_SMTP_ADDRESS = P + "0x39FE001F";
        public const string PR_RECIPIENT_TYPE = P + "0x0C150003";
        public const string PR_SEND_RICH_INFO = P + "0x3A40000B";
        public const string PR_ATTACH_DATA_BIN = P + "0x37010102";
        public const string PR_ATTACH_LONG_FILENAME = P + "0x3707001F";
        public const string PR_ATTACH_MIME_TAG = P + "0x370E001F";
        public const string PR_ATTACH_METHOD = P + "0x37050003";
        public const string PR_ATTACH_EXTENSION = P + "0x3703001F";
        public const string PR_ATTACH_SIZE = P + "0x0E200003";
        public const int MSGFLAG_READ = 0x1, MSGFLAG_UNSENT = 0x8, ATTACH_BY_VALUE = 1, ATTACH_EMBEDDED_MSG = 5;

        /// <summary>The same tag with the other string type (001E ↔ 001F), or null.</summary>
        public static string Twin(string dasl)
        {
            if (dasl == null || !dasl.StartsWith(P, StringComparison.OrdinalIgnoreCase)) return null;
            if (dasl.EndsWith("001E", StringComparison.OrdinalIgnoreCase)) return dasl.Substring(0, dasl.Length - 4) + "001F";
            if (dasl.EndsWith("001F", StringComparison.OrdinalIgnoreCase)) return dasl.Substring(0, dasl.Length - 4) + "001E";
            return null;
        }

        public static object Get(PropertyStore s, string dasl)
        {
            object v = s.Get(dasl);
            string twin = v == null ? Twin(dasl) : null;
            return twin == null ? v : s.Get(twin);
        }

        public static void Set(PropertyStore s, string dasl, object value)
        {
            string twin = Twin(dasl);
            if (twin != null) s.Remove(twin);
            s.Set(dasl, value);
        }
    }
}
