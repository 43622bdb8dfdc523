using System.Collections.Generic;
using VMOLibrary.Logger;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace VMOLibrary.ItemTracker
{
    /// <summary>
    /// The mail items each window wrapper (MailItemEventHandler) tracks; the last one added or
    /// activated is the handler's active item.
    /// </summary>
    public static class ItemTracking
    {
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("ItemTracking");
        private static readonly Dictionary<MailItemEventHandler, List<Outlook.MailItem>> m_TrackedItems = new Dictionary<MailItemEventHandler, List<Outlook.MailItem>>();
        private static readonly object m_Lock = new object();

        public static void AddMailItem(Outlook.MailItem item, MailItemEventHandler handler)
        {
            using (logger.LogMethod())
            {
                lock (m_Lock)
                {
                    List<Outlook.MailItem> items;
                    if (!m_TrackedItems.TryGetValue(handler, out items))
                    {
                        items = new List<Outlook.MailItem>();
                        m_TrackedItems.Add(handler, items);
                    }
                    if (!items.Contains(item))
                    {
                        items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Makes the item the handler's active item, tracking it first if it is not yet.
        /// </summary>
        public static void ActivateMailItem(Outlook.MailItem item, MailItemEventHandler handler)
        {
            using (logger.LogMethod())
            {
                lock (m_Lock)
                {
                    List<Outlook.MailItem> items;
                    if (m_TrackedItems.TryGetValue(handler, out items))
                    {
                        items.Remove(item);
                    }
                }
                AddMailItem(item, handler);
            }
        }

        public static void RemoveAllMailItems(MailItemEventHandler handler)
        {
            using (logger.LogMethod())
            {
                lock (m_Lock)
                {
                    m_TrackedItems.Remove(handler);
                }
            }
        }
    }
}
