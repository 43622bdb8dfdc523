using System;

namespace VMOLibrary.Asynch
{
    /// <summary>
    /// The work item that finished or failed, and the exception it raised (null when none).
    /// </summary>
    public class AsynchArgs : EventArgs
    {
        private readonly AsynchBase m_Asynch;
        private readonly Exception m_Exception;

        public AsynchArgs(AsynchBase asynch, Exception exception)
        {
            m_Asynch = asynch;
            m_Exception = exception;
        }

        public AsynchBase Asynch
        {
            get { return m_Asynch; }
        }

        public Exception Exception
        {
            get { return m_Exception; }
        }
    }

    public delegate void AsynchOnWork(AsynchBase asynch);
    public delegate void AsynchOnDone(AsynchBase asynch, Exception exception);
    public delegate void AsynchOnError(AsynchBase asynch, Exception exception);
    /// <summary>
    /// A method that ExecuteOnUIThread runs on the UI thread with its argument array.
    /// </summary>
    public delegate void AsynchToUIThread(params object[] args);
}
