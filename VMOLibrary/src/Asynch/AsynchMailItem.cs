/*
 * Ties an asynchronous server operation to one mail item's event handler. That handler is wired to
 * receive the error and done events, and both notifications are suppressed once the item is no
 * longer the same open item. At construction the item's EntryID is recorded, and at notification
 * time the item is read again and compared. These overrides run before the server check in
 * AsynchServerBased, so a notification reaches handlers only if both the item and the server are
 * still valid.
 */
using System;
using VMOLibrary.ItemTracker;
using VMOLibrary.Logger;
using VMOLibrary.Servers;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace VMOLibrary.Asynch
{
    public class AsynchMailItem : AsynchServerBased
    {
        private MailItemEventHandler m_ItemHandler;
        private String m_MessageEntryID = "";

        public AsynchMailItem(BaseServer server, MailItemEventHandler itemHandler)
            : base(server)
        {
            PostCreate(itemHandler);
        }

        protected AsynchMailItem(BaseServer server, MailItemEventHandler itemHandler, AsynchOnWork OnWork, AsynchOnDone OnDone, AsynchOnError OnError)
            : base(server, OnWork, OnDone, OnError)
        {
            PostCreate(itemHandler);
        }

        public static void CreateAndStart(BaseServer server, MailItemEventHandler itemHandler, AsynchOnWork OnWork, AsynchOnDone OnDone, AsynchOnError OnError)
        {
            AsynchMailItem async = new AsynchMailItem(server, itemHandler, OnWork, OnDone, OnError);

            async.Start();
        }

        public bool IsValidMailItemHandler
        {
            get
            {
                BaseServer server = null;
                Outlook.MailItem item = null;
                // The item is fetched again on each check rather than cached, so the comparison
                // sees the handler's current item.
                m_ItemHandler.GetOriginalItemAndServer(out item, out server);

                if (null == item)
                {
                    return false;
                }

                String EntryID = item.EntryID;
                
                bool sameItem = false;

                // Equal IDs, including both empty, count as the same item; an item that had no ID
                // at construction but has one now is also accepted. Example: captured "" and
                // current "A1" passes; captured "A1" and current "B2" fails.
                if (EntryID == m_MessageEntryID)
                {
                    sameItem = true;
                }
                if (!String.IsNullOrEmpty(EntryID) && String.IsNullOrEmpty(m_MessageEntryID))
                {
                    sameItem = true;
                }

                // Even a matching item is rejected once its handler reports it is closed.
                return (sameItem && m_ItemHandler.IsOpen());
            }
        }

        public MailItemEventHandler ItemHandler
        {
            get { return m_ItemHandler; }
        }

        protected override void NotifyDone(AsynchArgs args)
        {
            if (IsValidMailItemHandler)
            {
                base.NotifyDone(args);
            }
        }

        protected override void NotifyError(AsynchArgs args)
        {
            if (IsValidMailItemHandler)
            {
                base.NotifyError(args);
            }
        }

        private void PostCreate(MailItemEventHandler itemHandler)
        {
            if (null == itemHandler)
            {
                throw new ArgumentNullException("itemHandler");
            }
            m_ItemHandler = itemHandler;
            // Subscribing here means the handler hears results through the events, in addition to
            // any OnDone or OnError delegates.
            NotifyOnError += m_ItemHandler.AsynchNotifyOnError;
            NotifyWhenDone += m_ItemHandler.AsynchNotifyWhenDone;

            BaseServer server = null;
            Outlook.MailItem item = null;
            m_ItemHandler.GetOriginalItemAndServer(out item, out server);                
            
            if(null != item)
            {
                // Stays the empty string when no item is available, which IsValidMailItemHandler
                // then treats as matching any item.
                m_MessageEntryID = item.EntryID;
            }
        }
    }
}
