/*
 * Runs a unit of work on a thread-pool thread and reports the outcome through events and optional
 * delegates, which can be marshalled to the UI thread. Initialize must be called once on the UI
 * thread before any notification that marshals, because it creates the hidden control used for
 * Invoke and records which thread is the UI thread. Start queues PerformWork, which raises the
 * work hooks and, on an exception, raises the error notification. In every case it then raises the
 * done notification, carrying that exception or null. Subclasses can override DoWork,
 * ErrorOccurred, WorkDone, NotifyDone and NotifyError to add work or filter notifications.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using VMOLibrary.Logger;

namespace VMOLibrary.Asynch
{
    public class AsynchBase
    {
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("AsynchOperations");
        private static Control m_SynchControl = null;
        private static Thread m_UIThread = null;
        /// <summary>
        /// Signature used to wrap the private handler methods so Control.Invoke can call them with
        /// a single AsynchArgs argument.
        /// </summary>
        private delegate void AsynchNotify(AsynchArgs args);
        private AsynchOnDone m_AsynchOnDone;
        private AsynchOnError m_AsynchOnError;
        private AsynchOnWork m_AsynchOnWork;

        /// <summary>
        /// Defaults to true, so notifications go through the hidden control unless a caller turns
        /// this off before Start.
        /// </summary>
        private bool m_NotifyOnUIThread = true;

        protected AsynchBase()
        {
        }

        protected AsynchBase(AsynchOnWork OnWork, AsynchOnDone OnDone, AsynchOnError OnError)
        {
            m_AsynchOnWork = OnWork;
            m_AsynchOnDone = OnDone;
            m_AsynchOnError = OnError;
        }

        /// <summary>
        /// The instance is not returned, so only the three delegates, not the events, can observe
        /// the result.
        /// </summary>
        public static void CreateAndStart(AsynchOnWork OnWork, AsynchOnDone OnDone, AsynchOnError OnError)
        {
            AsynchBase async = new AsynchBase(OnWork, OnDone, OnError);

            async.Start();
        }

        public event EventHandler<EventArgs> NotifyOnAsynchDoWork;
        public event EventHandler<AsynchArgs> NotifyOnError;
        public bool NotifyOnUIThread
        {
            get { return m_NotifyOnUIThread; }
            set { m_NotifyOnUIThread = value; }
        }
        public event EventHandler<AsynchArgs> NotifyWhenDone;
        public static Thread UIThread
        {
            get { return m_UIThread; }
        }

        protected virtual void DoWork()
        {
        }

        protected virtual void ErrorOccurred(Exception e)
        {
            NotifyError(new AsynchArgs(this, e));
        }

        /// <summary>
        /// Blocks the caller until the UI thread has run the method; if Initialize has not run, the
        /// control is still null and this throws.
        /// </summary>
        public static void ExecuteOnUIThread(AsynchToUIThread method, object[] args)
        {
            m_SynchControl.Invoke(method, args);
        }

        public static void Initialize()
        {
            // Creating the control's handle here binds it to the calling thread, which is the
            // thread later Invoke calls marshal to.
            m_SynchControl = new Control();
            m_SynchControl.CreateControl();

            m_UIThread = Thread.CurrentThread;
        }

        public static bool IsUIThread()
        {
            return (m_UIThread == Thread.CurrentThread);
        }

        protected virtual void NotifyDone(AsynchArgs args)
        {
            if (m_NotifyOnUIThread)
            {
                // Invoke is synchronous, so the worker waits until the done handlers finish;
                // unlike NotifyError there is no InvokeRequired check, and Invoke from the UI
                // thread itself runs inline.
                m_SynchControl.Invoke(new AsynchNotify(NotifyDoneOnUIThread), new object[] { args });
            }
            else
            {
                NotifyDoneHandlers(args);
            }
        }

        private void NotifyDoneHandlers(AsynchArgs args)
        {
            try
            {
                // Copying the event to a local means a handler removed on another thread cannot
                // leave a null delegate between the check and the call.
                EventHandler<AsynchArgs> workDone = NotifyWhenDone;

                if (workDone != null)
                {
                    workDone(this, args);
                }

                if (m_AsynchOnDone != null)
                {
                    // Both handlers share one try, so if an event handler throws, this delegate is
                    // skipped and the exception is only logged.
                    m_AsynchOnDone(args.Asynch, args.Exception);
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("Exception while notifying of a done event", e);
            }
        }

        private void NotifyDoneOnUIThread(AsynchArgs args)
        {
            NotifyDoneHandlers(args);
        }

        protected virtual void NotifyError(AsynchArgs args)
        {
            // Marshals only when the caller is off the UI thread; on the UI thread, handlers run
            // directly.
            if (m_NotifyOnUIThread && m_SynchControl.InvokeRequired)
            {
                m_SynchControl.Invoke(new AsynchNotify(NotifyErrorOnUIThread), new object[] { args });
            }
            else
            {
                NotifyErrorHandlers(args);
            }
        }

        private void NotifyErrorHandlers(AsynchArgs args)
        {
            EventHandler<AsynchArgs> error = NotifyOnError;

            try
            {
                if (error != null)
                {
                    error(this, args);
                }

                if (m_AsynchOnError != null)
                {
                    m_AsynchOnError(this, args.Exception);
                }
            }
            catch (Exception e)
            {
                logger.ErrorException("Exception while notifying of a error event", e);
            }
        }

        private void NotifyErrorOnUIThread(AsynchArgs args)
        {
            NotifyErrorHandlers(args);
        }

        private void PerformWork(Object asynchObject)
        {
            Exception exception = null;

            try
            {
                EventHandler<EventArgs> doWork = NotifyOnAsynchDoWork;

                if (doWork != null)
                {
                    // Subscribers get null rather than EventArgs.Empty; the event runs first, then
                    // the OnWork delegate, then the virtual DoWork, all on the pool thread.
                    doWork(this, null);
                }

                if (m_AsynchOnWork != null)
                {
                    m_AsynchOnWork(this);
                }

                DoWork();
            }
            catch (Exception e)
            {
                // Kept so WorkDone reports the failure as well; a failure therefore produces an
                // error notification followed by a done notification carrying the same exception.
                exception = e;

                try
                {
                    ErrorOccurred(e);
                }
                catch (Exception notificationException)
                {
                    logger.ErrorException("Exception occurred while notifying that an exception had occurred", notificationException);
                }
            }
            finally
            {
                // Each failure in the notification path is caught and logged, so nothing escapes
                // onto the thread-pool thread.
                try
                {
                    // Notify we are done with this work
                    WorkDone(exception);
                }
                catch (Exception notificationException)
                {
                    logger.ErrorException("Caught an exception while notifying that work was done", notificationException);
                }
            }
        }

        public void Start()
        {
            // Returns at once; the work runs later on a thread-pool thread.
            ThreadPool.QueueUserWorkItem(new WaitCallback(PerformWork), this);
        }

        protected virtual void WorkDone(Exception e)
        {
            NotifyDone(new AsynchArgs(this, e));
        }
    }
}
