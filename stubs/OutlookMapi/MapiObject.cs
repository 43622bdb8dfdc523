// Stand-in for the MAPI object behind an Outlook item (MailItem.MAPIOBJECT, an attachment, a message store):
// IMAPIProp/IMessage/IAttach over an OutlookStandIn.PropertyStore, with MAPI's memory layouts.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using OutlookStandIn;
using VMOLibrary.MAPIHelper;

namespace OutlookMapi
{
    /// <summary>
    /// Answers the MAPI property calls on one PropertyStore. Results (SPropValue arrays of 24-byte
    /// entries, SPropTagArrays) are allocated with the mapi32 stand-in's MAPIAllocateBuffer/More, so one
    /// MAPIFreeBuffer releases each. Named properties get ids from 0x8000 up, the same for every object.
    /// </summary>
    public class MapiObject : IMessage, IAttach
    {
        const int S_OK = 0, MAPI_W_ERRORS_RETURNED = 0x00040380;
        const int MAPI_E_NO_SUPPORT = unchecked((int)0x80040102), MAPI_E_NOT_FOUND = unchecked((int)0x8004010F);
        const int MAPI_E_INVALID_TYPE = unchecked((int)0x80040302), MAPI_E_INVALID_PARAMETER = unchecked((int)0x80070057);
        const uint MAPI_UNICODE = 0x80000000, MAPI_CREATE = 2;
        const int PT_UNSPECIFIED = 0, PT_LONG = 3, PT_ERROR = 0xA, PT_BOOLEAN = 0xB;
        const int PT_STRING8 = 0x1E, PT_UNICODE = 0x1F, PT_SYSTIME = 0x40, PT_BINARY = 0x102;
        const int SizeOfSPropValue = 24;

        static readonly Dictionary<string, int> namedIds = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        static readonly List<string> namedKeys = new List<string>();

        public PropertyStore Store { get; private set; }

        public MapiObject(PropertyStore store)
        {
            Store = store;
        }

        /// <summary>The MAPI object of a store: the one its MapiObject hook made, else a new one.</summary>
        public static MapiObject For(PropertyStore store)
        {
            return store.MapiObject as MapiObject ?? new MapiObject(store);
        }

        [DllImport("mapi32")]
        static extern int MAPIAllocateBuffer(uint cb, out IntPtr buffer);

        [DllImport("mapi32")]
        static extern int MAPIAllocateMore(uint cb, IntPtr parent, out IntPtr buffer);

        // ---- property keys: the DASL name of a tag, without its type for typed kinds
        /// <summary>DASL key of a property id; typed keys (proptag, named id) get the type appended.</summary>
        static string KeyOf(int id, out bool typed)
        {
            typed = true;
            if (id < 0x8000) return PropertyStore.ProptagPrefix + "0x" + id.ToString("X4");
            lock (namedKeys)
            {
                if (id - 0x8000 >= namedKeys.Count) return null;
                string key = namedKeys[id - 0x8000];
                typed = key.StartsWith(PropertyStore.IdPrefix, StringComparison.OrdinalIgnoreCase);
                return key;
            }
        }

        /// <summary>The stored key of a tag: the exact type first, then any type of the same id.</summary>
        string FindKey(uint tag)
        {
            bool typed;
            string key = KeyOf((int)(tag >> 16), out typed);
            if (key == null) return null;
            if (!typed) return Store.Properties.ContainsKey(key) ? key : null;
            string exact = key + (tag & 0xFFFF).ToString("X4");
            if (Store.Properties.ContainsKey(exact)) return exact;
            foreach (string k in Store.Properties.Keys)
                if (k.Length == key.Length + 4 && k.StartsWith(key, StringComparison.OrdinalIgnoreCase)) return k;
            return null;
        }

        // ---- IMAPIProp
        public int GetLastError(int hResult, uint ulFlags, out IntPtr lppMAPIError)
        {
            lppMAPIError = IntPtr.Zero;
            return S_OK;
        }

        /// <summary>The store is live, so there is nothing to write.</summary>
        public int SaveChanges(uint ulFlags)
        {
            // SetProps writes straight into the store, so changes stay even when this is never
            // called, unlike MAPI, where a message's unsaved changes are dropped when it is
            // released.
            return S_OK;
        }

        public int GetProps(IntPtr lpPropTagArray, uint ulFlags, out uint lpcValues, out IntPtr lppPropArray)
        {
            lpcValues = 0;
            lppPropArray = IntPtr.Zero;
            // A null tag array gives MAPI_E_NO_SUPPORT in this stub, unlike MAPI, where it asks
            // for every property the object has.
            if (lpPropTagArray == IntPtr.Zero) return MAPI_E_NO_SUPPORT;
            int count = Marshal.ReadInt32(lpPropTagArray);
            IntPtr array;
            if (MAPIAllocateBuffer((uint)(Math.Max(count, 1) * SizeOfSPropValue), out array) != S_OK) return unchecked((int)0x8007000E);
            bool errors = false;
            for (int i = 0; i < count; i++)
            {
                uint tag = (uint)Marshal.ReadInt32(lpPropTagArray, 4 + 4 * i);
                string key = FindKey(tag);
                if (!WriteValue(array, array + i * SizeOfSPropValue, tag, key == null ? null : Store.Properties[key], ulFlags))
                {
                    errors = true;
                    Marshal.WriteInt32(array + i * SizeOfSPropValue, (int)(tag & 0xFFFF0000) | PT_ERROR);
                    Marshal.WriteInt32(array + i * SizeOfSPropValue + 8, MAPI_E_NOT_FOUND);
                }
            }
            lpcValues = (uint)count;
            lppPropArray = array;
            return errors ? MAPI_W_ERRORS_RETURNED : S_OK;
        }

        /// <summary>Writes one SPropValue at p (more memory linked to root); false when value has no such type.</summary>
        static bool WriteValue(IntPtr root, IntPtr p, uint tag, object value, uint flags)
        {
            int type = (int)(tag & 0xFFFF);
            if (value == null) return false;
            if (type == PT_UNSPECIFIED)
            {
                if (value is int) type = PT_LONG;
                else if (value is bool) type = PT_BOOLEAN;
                else if (value is string) type = (flags & MAPI_UNICODE) != 0 ? PT_UNICODE : PT_STRING8;
                else if (value is DateTime) type = PT_SYSTIME;
                else if (value is byte[]) type = PT_BINARY;
                else return false;
            }
            byte[] bytes = null;
            if (type == PT_LONG && value is int) Marshal.WriteInt32(p + 8, (int)value);
            else if (type == PT_BOOLEAN && value is bool) Marshal.WriteInt16(p + 8, (short)((bool)value ? 1 : 0));
            else if (type == PT_SYSTIME && value is DateTime) Marshal.WriteInt64(p + 8, ((DateTime)value).ToFileTimeUtc());
            else if (type == PT_UNICODE && value is string) bytes = Encoding.Unicode.GetBytes((string)value + "\0");
            else if (type == PT_STRING8 && value is string) bytes = Encoding.UTF8.GetBytes((string)value + "\0");
            else if (type == PT_BINARY && value is byte[]) bytes = (byte[])value;
            else return false;
            if (bytes != null)
            {
                IntPtr data;
                if (MAPIAllocateMore((uint)bytes.Length, root, out data) != S_OK) return false;
                Marshal.Copy(bytes, 0, data, bytes.Length);
                if (type == PT_BINARY)
                {
                    Marshal.WriteInt32(p + 8, bytes.Length);
                    Marshal.WriteIntPtr(p + 16, data);
                }
                else Marshal.WriteIntPtr(p + 8, data);
            }
            Marshal.WriteInt32(p, (int)(tag & 0xFFFF0000) | type);
            return true;
        }

        public int GetPropList(uint ulFlags, out IntPtr lppPropTagArray)
        {
            lppPropTagArray = IntPtr.Zero;
            // No tag list is given in this stub, unlike MAPI, which returns the tags of all the
            // object's properties.
            return MAPI_E_NO_SUPPORT;
        }

        /// <summary>Opens PR_ATTACH_DATA_OBJ (0x3701000D): the attachment's Store.EmbeddedMessage.</summary>
        public int OpenProperty(uint ulPropTag, ref Guid lpiid, uint ulInterfaceOptions, uint ulFlags, out IntPtr lppUnk)
        {
            lppUnk = IntPtr.Zero;
            // Only PR_ATTACH_DATA_OBJ opens here and any other tag gives MAPI_E_NO_SUPPORT, unlike
            // MAPI, which also opens properties such as the body as streams.
            if (ulPropTag != 0x3701000D) return MAPI_E_NO_SUPPORT;
            return Store.EmbeddedMessage == null ? MAPI_E_NOT_FOUND : Query(For(Store.EmbeddedMessage), lpiid, out lppUnk);
        }

        public int SetProps(uint cValues, IntPtr lpPropArray, out IntPtr lppProblems)
        {
            lppProblems = IntPtr.Zero;
            var problems = new List<int>();
            for (int i = 0; i < cValues; i++)
            {
                IntPtr p = lpPropArray + i * SizeOfSPropValue;
                uint tag = (uint)Marshal.ReadInt32(p);
                bool typed;
                string key = KeyOf((int)(tag >> 16), out typed);
                object value = ReadValue(p, (int)(tag & 0xFFFF));
                if (key == null || value == null)
                {
                    problems.Add(i);
                    continue;
                }
                if (typed)
                {
                    string old;
                    while ((old = FindKey(tag & 0xFFFF0000)) != null) Store.Properties.Remove(old);
                    key += (tag & 0xFFFF).ToString("X4");
                }
                Store.Properties[key] = value;
            }
            if (problems.Count > 0 && MAPIAllocateBuffer((uint)(4 + 12 * problems.Count), out lppProblems) == S_OK)
            {
                Marshal.WriteInt32(lppProblems, problems.Count);
                for (int j = 0; j < problems.Count; j++)
                {
                    Marshal.WriteInt32(lppProblems, 4 + 12 * j, problems[j]);
                    Marshal.WriteInt32(lppProblems, 8 + 12 * j, Marshal.ReadInt32(lpPropArray + problems[j] * SizeOfSPropValue));
                    Marshal.WriteInt32(lppProblems, 12 + 12 * j, MAPI_E_INVALID_TYPE);
                }
            }
            return S_OK;
        }

        static object ReadValue(IntPtr p, int type)
        {
            switch (type)
            {
                case PT_LONG: return Marshal.ReadInt32(p + 8);
                case PT_BOOLEAN: return Marshal.ReadInt16(p + 8) != 0;
                case PT_SYSTIME: return DateTime.FromFileTimeUtc(Marshal.ReadInt64(p + 8));
                case PT_STRING8: return Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(p + 8));
                case PT_UNICODE: return Marshal.PtrToStringUni(Marshal.ReadIntPtr(p + 8));
                case PT_BINARY:
                    var bytes = new byte[Marshal.ReadInt32(p + 8)];
                    if (bytes.Length > 0) Marshal.Copy(Marshal.ReadIntPtr(p + 16), bytes, 0, bytes.Length);
                    return bytes;
                default: return null;
            }
        }

        public int DeleteProps(IntPtr lpPropTagArray, out IntPtr lppProblems)
        {
            lppProblems = IntPtr.Zero;
            if (lpPropTagArray == IntPtr.Zero) return MAPI_E_INVALID_PARAMETER;
            int count = Marshal.ReadInt32(lpPropTagArray);
            for (int i = 0; i < count; i++)
            {
                uint tag = (uint)Marshal.ReadInt32(lpPropTagArray, 4 + 4 * i);
                string key;
                while ((key = FindKey(tag)) != null) Store.Properties.Remove(key);
            }
            return S_OK;
        }

        public int CopyTo(uint ciidExclude, ref Guid rgiidExclude, IntPtr lpExcludeProps, uint ulUIParam, IntPtr lpProgress, ref Guid lpInterface, IntPtr lpDestObj, uint ulFlags, out IntPtr lppProblems)
        {
            lppProblems = IntPtr.Zero;
            // Nothing is copied in this stub (CopyProps below likewise), unlike MAPI, where both
            // copy properties to the destination object.
            return MAPI_E_NO_SUPPORT;
        }

        public int CopyProps(IntPtr lpIncludeProps, uint ulUIParam, IntPtr lpProgress, ref Guid lpInterface, IntPtr lpDestObj, uint ulFlags, out IntPtr lppProblems)
        {
            lppProblems = IntPtr.Zero;
            return MAPI_E_NO_SUPPORT;
        }

        public int GetNamesFromIDs(out IntPtr lppPropTags, ref Guid lpPropSetGuid, uint ulFlags, out uint lpcPropNames, out IntPtr lpppPropNames)
        {
            lppPropTags = lpppPropNames = IntPtr.Zero;
            lpcPropNames = 0;
            // Ids are not mapped back to names in this stub, unlike MAPI.
            return MAPI_E_NO_SUPPORT;
        }

        /// <summary>
        /// Tags (PT_UNSPECIFIED) of MAPINAMEIDs (lpguid, ulKind, then lID or lpwstrName at offset 16). A name
        /// this store does not hold maps to PT_ERROR unless MAPI_CREATE is set.
        /// </summary>
        public unsafe int GetIDsFromNames(uint cPropNames, ref IntPtr lppPropNames, uint ulFlags, out IntPtr lppPropTags)
        {
            lppPropTags = IntPtr.Zero;
            // A zero count gives MAPI_E_NO_SUPPORT in this stub, unlike MAPI, where it asks for
            // the ids of every named property the object holds.
            if (cPropNames == 0) return MAPI_E_NO_SUPPORT;
            IntPtr tags;
            if (MAPIAllocateBuffer(4 + 4 * cPropNames, out tags) != S_OK) return unchecked((int)0x8007000E);
            Marshal.WriteInt32(tags, (int)cPropNames);
            bool errors = false;
            fixed (IntPtr* names = &lppPropNames)
            {
                for (int i = 0; i < cPropNames; i++)
                {
                    IntPtr name = names[i];
                    string set = ((Guid)Marshal.PtrToStructure(Marshal.ReadIntPtr(name), typeof(Guid))).ToString("B").ToUpperInvariant();
                    string key = Marshal.ReadInt32(name + 8) == 0
                        ? PropertyStore.IdPrefix + set + "/0x" + Marshal.ReadInt32(name + 16).ToString("X4")
                        : PropertyStore.StringPrefix + set + "/" + Marshal.PtrToStringUni(Marshal.ReadIntPtr(name + 16));
                    int id;
                    lock (namedKeys)
                    {
                        if (!namedIds.TryGetValue(key, out id) && namedKeys.Count < 0x7FFF)
                        {
                            // Ids come from one static table shared by every MapiObject in the
                            // process, unlike MAPI, where the name-to-id mapping belongs to each
                            // message store.
                            id = 0x8000 + namedKeys.Count;
                            namedIds[key] = id;
                            namedKeys.Add(key);
                        }
                    }
                    bool known = id != 0 && ((ulFlags & MAPI_CREATE) != 0 || FindKey((uint)id << 16) != null);
                    errors |= !known;
                    Marshal.WriteInt32(tags, 4 + 4 * i, known ? id << 16 : PT_ERROR);
                }
            }
            lppPropTags = tags;
            return errors ? MAPI_W_ERRORS_RETURNED : S_OK;
        }

        // ---- IMessage
        public int GetAttachmentTable(uint ulFlags, ref IntPtr lppTable)
        {
            // The attachment table, DeleteAttach, the recipient table, ModifyRecipients,
            // SubmitMessage and SetReadFlag all give MAPI_E_NO_SUPPORT in this stub, whereas a
            // MAPI message carries each of them out.
            return MAPI_E_NO_SUPPORT;
        }

        /// <summary>Attachment numbers are the indexes in Store.Attachments.</summary>
        public int OpenAttach(uint ulAttachmentNum, ref Guid lpInterface, uint ulFlags, out IntPtr lppAttach)
        {
            lppAttach = IntPtr.Zero;
            if (ulAttachmentNum >= Store.Attachments.Count) return MAPI_E_NOT_FOUND;
            return Query(For(Store.Attachments[(int)ulAttachmentNum]), lpInterface, out lppAttach);
        }

        public int CreateAttach(ref Guid lpInterface, uint ulFlags, out uint lulAttachmentNumb, out IntPtr lppAttach)
        {
            var attachment = new PropertyStore();
            Store.Attachments.Add(attachment);
            lulAttachmentNumb = (uint)(Store.Attachments.Count - 1);
            return Query(For(attachment), lpInterface, out lppAttach);
        }

        public int DeleteAttach(uint ulAttachmentNum, uint ulUIParam, IntPtr lpProgress, uint ulFlags)
        {
            return MAPI_E_NO_SUPPORT;
        }

        public int GetRecipientTable(uint ulFlags, out IntPtr lppTable)
        {
            lppTable = IntPtr.Zero;
            return MAPI_E_NO_SUPPORT;
        }

        public int ModifyRecipients(uint ulFlags, IntPtr lpMods)
        {
            return MAPI_E_NO_SUPPORT;
        }

        public int SubmitMessage(uint ulFlags)
        {
            return MAPI_E_NO_SUPPORT;
        }

        public int SetReadFlag(uint ulFlags)
        {
            return MAPI_E_NO_SUPPORT;
        }

        /// <summary>An AddRef'd interface pointer of obj for iid (the caller releases it).</summary>
        static int Query(object obj, Guid iid, out IntPtr ptr)
        {
            IntPtr unk = Marshal.GetIUnknownForObject(obj);
            try
            {
                return Marshal.QueryInterface(unk, ref iid, out ptr);
            }
            finally
            {
                Marshal.Release(unk);
            }
        }
    }
}
