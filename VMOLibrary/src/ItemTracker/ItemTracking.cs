using System.Collections.Generic;
using VMOLibrary.Logger;
using VMOLibrary.Servers;
using VMOLibrary.Utils;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace VMOLibrary.ItemTracker
{
    /// <summary>
    /// The mail items each window wrapper (MailItemEventHandler) tracks; the last one added or
    /// activated is the handler's active item. A tracked item's Reply, ReplyAll and Forward reach
    /// the server of the active handler's original item, which prepares the new message.
    /// </summary>
    public static class ItemTracking
    {
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("ItemTracking");
        private static readonly Dictionary<MailItemEventHandler, List<TrackedItem>> m_TrackedItems = new Dictionary<MailItemEventHandler, List<TrackedItem>>();
        private static readonly object m_Lock = new object();

        private enum Response { Reply, ReplyAll, Forward }

        /// <summary>One handler's item with the event handlers it has hooked on it.</summary>
        private class TrackedItem
        {
            public Outlook.MailItem Item;
            public Outlook.ItemEvents_10_ReplyEventHandler Reply;
            public Outlook.ItemEvents_10_ReplyAllEventHandler ReplyAll;
            public Outlook.ItemEvents_10_ForwardEventHandler Forward;

            public TrackedItem(Outlook.MailItem item, MailItemEventHandler handler)
            {
                Item = item;
                Reply = delegate (object response, ref bool cancel) { Respond(handler, response, ref cancel, Response.Reply); };
                ReplyAll = delegate (object response, ref bool cancel) { Respond(handler, response, ref cancel, Response.ReplyAll); };
                Forward = delegate (object response, ref bool cancel) { Respond(handler, response, ref cancel, Response.Forward); };
                Outlook.ItemEvents_10_Event events = (Outlook.ItemEvents_10_Event)item;
                events.Reply += Reply;
                events.ReplyAll += ReplyAll;
                events.Forward += Forward;
            }

            public void Unhook()
            {
                Outlook.ItemEvents_10_Event events = (Outlook.ItemEvents_10_Event)Item;
                events.Reply -= Reply;
                events.ReplyAll -= ReplyAll;
                events.Forward -= Forward;
            }
        }

        public static void AddMailItem(Outlook.MailItem item, MailItemEventHandler handler)
        {
            using (logger.LogMethod())
            {
                lock (m_Lock)
                {
                    List<TrackedItem> items;
                    if (!m_TrackedItems.TryGetValue(handler, out items))
                    {
                        items = new List<TrackedItem>();
                        m_TrackedItems.Add(handler, items);
                    }
                    if (!items.Exists(t => t.Item == item))
                    {
                        items.Add(new TrackedItem(item, handler));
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
                    List<TrackedItem> items;
                    if (m_TrackedItems.TryGetValue(handler, out items))
                    {
                        TrackedItem tracked = items.Find(t => t.Item == item);
                        if (tracked != null)
                        {
                            items.Remove(tracked);
                            items.Add(tracked);
                            return;
                        }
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
                    List<TrackedItem> items;
                    if (m_TrackedItems.TryGetValue(handler, out items))
                    {
                        items.ForEach(t => t.Unhook());
                        m_TrackedItems.Remove(handler);
                    }
                }
            }
        }

        /// <summary>
        /// An item the handler tracks is being replied to or forwarded. An item tracked by several
        /// windows answers once, through the window the user works in.
        /// </summary>
        private static void Respond(MailItemEventHandler handler, object response, ref bool cancel, Response kind)
        {
            using (logger.LogMethod())
            {
                Outlook.MailItem newMsg = response as Outlook.MailItem;
                if (newMsg == null || !handler.IsActiveTracker())
                {
                    return;
                }

                Outlook.MailItem original;
                BaseServer server;
                handler.GetOriginalItemAndServer(out original, out server);
                try
                {
                    if (original == null || server == null)
                    {
                        return;
                    }
                    logger.Info("{0} of a voice message through {1}", kind, server.AccountName);
                    if (kind == Response.Reply)
                    {
                        server.MessageReply(original, newMsg, ref cancel);
                    }
                    else if (kind == Response.ReplyAll)
                    {
                        server.MessageReplyAll(original, newMsg, ref cancel);
                    }
                    else
                    {
                        server.MessageForward(original, newMsg, ref cancel);
                    }
                }
                finally
                {
                    ComUtil.ReleaseComObject(original);
                }
            }
        }
    }
}
