using System.Runtime.InteropServices;

namespace VMOLibrary.Utils
{
    /// <summary>
    /// Releases Outlook objects the add-in holds. Only a COM object has a reference to release;
    /// an object that lives in this process (or none) is left to the garbage collector.
    /// </summary>
    public static class ComUtil
    {
        public static void ReleaseComObject(object o)
        {
            if (o != null && Marshal.IsComObject(o))
            {
                Marshal.ReleaseComObject(o);
            }
        }
    }
}
