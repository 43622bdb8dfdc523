/*
 * This interface lets asynchronous operations report an error or completion back to a tracked mail
 * item. The tracker exposes its original message, its server, and whether it is active or open.
 */
using Outlook = Microsoft.Office.Interop.Outlook;
using VMOLibrary.Asynch;
using VMOLibrary.Servers;

namespace VMOLibrary.ItemTracker
{
    public interface MailItemEventHandler
    {
        void AsynchNotifyOnError(object sender, AsynchArgs e);
        void AsynchNotifyWhenDone(object sender, AsynchArgs e);
        void GetOriginalItemAndServer(out Outlook.MailItem msg, out BaseServer server);
        bool IsActiveTracker();
        bool IsOpen();
    }
}
