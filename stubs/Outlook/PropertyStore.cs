// Stand-in for Outlook's per-item MAPI property storage: one store per item (and per attachment)
// that PropertyAccessor, MAPIOBJECT and the mailbox loader all read and write.
using System;
using System.Collections.Generic;

namespace OutlookStandIn
{
    /// <summary>
    /// Properties keyed by their DASL name, compared without case:
    ///   tagged:       http://schemas.microsoft.com/mapi/proptag/0xPPPPTTTT
    ///   named string: http://schemas.microsoft.com/mapi/string/{GUID}/Name
    ///   named id:     http://schemas.microsoft.com/mapi/id/{GUID}/0xIIIITTTT
    /// Values are string, int, bool, DateTime or byte[].
    /// </summary>
    public class PropertyStore
    {
        public const string ProptagPrefix = "http://schemas.microsoft.com/mapi/proptag/";
        public const string StringPrefix = "http://schemas.microsoft.com/mapi/string/";
        public const string IdPrefix = "http://schemas.microsoft.com/mapi/id/";
        /// <summary>PS_INTERNET_HEADERS: X- headers of a message are named string properties in this set.</summary>
        public const string PS_INTERNET_HEADERS = "{00020386-0000-0000-C000-000000000046}";

        public Dictionary<string, object> Properties { get; } = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Attachments of a message, in order; each has its own store (PR_ATTACH_DATA_BIN, PR_ATTACH_LONG_FILENAME, ...).</summary>
        public List<PropertyStore> Attachments { get; } = new List<PropertyStore>();

        /// <summary>For an attachment store whose PR_ATTACH_METHOD is 5 (ATTACH_EMBEDDED_MSG): the embedded message's own store.</summary>
        public PropertyStore EmbeddedMessage { get; set; }

        /// <summary>A deep copy (values, attachments, embedded message); the copy makes its own MapiObject.</summary>
        public PropertyStore Clone()
        {
            PropertyStore copy = new PropertyStore();
            foreach (KeyValuePair<string, object> p in Properties)
                copy.Properties[p.Key] = p.Value is byte[] ? ((byte[])p.Value).Clone() : p.Value;
            foreach (PropertyStore a in Attachments)
                copy.Attachments.Add(a.Clone());
            if (EmbeddedMessage != null)
                copy.EmbeddedMessage = EmbeddedMessage.Clone();
            return copy;
        }

        public object Get(string dasl)
        {
            object value;
            return Properties.TryGetValue(dasl, out value) ? value : null;
        }

        public void Set(string dasl, object value)
        {
            Properties[dasl] = value;
        }

        public bool Remove(string dasl)
        {
            return Properties.Remove(dasl);
        }

        /// <summary>The DASL name of an X- header (named string property in PS_INTERNET_HEADERS).</summary>
        public static string HeaderName(string header)
        {
            return StringPrefix + PS_INTERNET_HEADERS + "/" + header;
        }

        /// <summary>
        /// Made by the code that can see the project's own [ComImport] MAPI interfaces (the host
        /// example and the tests set it); MAPIOBJECT hands out what it makes, once per store.
        /// </summary>
        public static Func<PropertyStore, object> MapiObjectFactory;

        private object m_MapiObject;

        public object MapiObject
        {
            get
            {
                if (m_MapiObject == null)
                    m_MapiObject = MapiObjectFactory != null ? MapiObjectFactory(this) : this;
                return m_MapiObject;
            }
        }
    }
}
