namespace VMOLibrary.MAPIHelper
{
    /// <summary>
    /// This pairs a count with a managed array of property tags.
    /// </summary>
    public struct SPropTagArray
    {
        public uint cValues;    //ULONG
        public uint[] aulPropTag;
    }
}
