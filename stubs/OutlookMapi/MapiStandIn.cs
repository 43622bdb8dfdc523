// Stand-in wiring for Outlook's MAPI: makes MapiObject the MAPIOBJECT of every stand-in item and tells the
// mapi32 stand-in which store a profile logon opens.
using System;
using System.Runtime.InteropServices;
using OutlookStandIn;

namespace OutlookMapi
{
    public static class MapiStandIn
    {
        [DllImport("mapi32", CharSet = CharSet.Unicode)]
        static extern int StandInRegisterProfileStore(string profile, IntPtr store);

        /// <summary>From now on PropertyStore.MapiObject is a MapiObject (IMAPIProp, IMessage, IAttach).</summary>
        public static void Install()
        {
            PropertyStore.MapiObjectFactory = store => new MapiObject(store);
        }

        /// <summary>
        /// Makes store the default message store that a MAPILogonEx to profileName opens (its named
        /// properties are what GetUCxNDataNamedPropertyForSSO reads); a null store removes the profile.
        /// </summary>
        public static void RegisterProfileStore(string profileName, PropertyStore store)
        {
            IntPtr unk = store == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(MapiObject.For(store));
            try
            {
                int hr = StandInRegisterProfileStore(profileName, unk);
                if (hr != 0) Marshal.ThrowExceptionForHR(hr);
            }
            finally
            {
                if (unk != IntPtr.Zero) Marshal.Release(unk);
            }
        }
    }
}
