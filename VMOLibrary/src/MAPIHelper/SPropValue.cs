using System;

namespace VMOLibrary.MAPIHelper
{
    /// <summary>
    /// A tag, a padding field and a 64-bit value slot, so Value starts at offset 8.
    /// </summary>
    public struct SPropValue
    {
        public uint ulPropTag;	// ULONG
        public uint dwAlignPad;	//ULONG
        public Int64 Value;
    }
}
