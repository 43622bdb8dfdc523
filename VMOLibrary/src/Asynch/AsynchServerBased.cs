/*
 * Attaches a server to an asynchronous operation and drops done and error notifications if that
 * server is no longer in the global server list when the work finishes.
 */
using System;
using VMOLibrary.Logger;
using VMOLibrary.Servers;

namespace VMOLibrary.Asynch
{
    public class AsynchServerBased : AsynchBase
    {
        private BaseServer m_Server;

        protected AsynchServerBased(BaseServer server)
        {
            m_Server = server;
        }

        protected AsynchServerBased(BaseServer server, AsynchOnWork OnWork, AsynchOnDone OnDone, AsynchOnError OnError)
            : base(OnWork, OnDone, OnError)
        {
            if (null == server)
            {
                throw new ArgumentNullException("server");
            }
            m_Server = server;
        }

        public static void CreateAndStart(BaseServer server, AsynchOnWork OnWork, AsynchOnDone OnDone, AsynchOnError OnError)
        {
            AsynchServerBased async = new AsynchServerBased(server, OnWork, OnDone, OnError);

            async.Start();
        }

        public bool IsValidServer
        {
            // Checked at notification time, not at Start, so removing a server while work runs
            // silences its handlers.
            get { return Servers.Servers.Instance.ServerList.Contains(m_Server); }
        }

        public BaseServer Server
        {
            get { return m_Server; }
        }

        protected override void NotifyDone(AsynchArgs args)
        {
            if (IsValidServer)
            {
                base.NotifyDone(args);
            }
        }

        protected override void NotifyError(AsynchArgs args)
        {
            if (IsValidServer)
            {
                base.NotifyError(args);
            }
        }
    }
}
