// Stand-in for Add-in Express's Outlook event components (AddinExpress.MSO ADXOutlookAppEvents, ADXOutlookItemEvents).
using System;
using System.ComponentModel;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddinExpress.MSO
{
    public delegate void ADXOlInspector_EventHandler(object sender, object inspector, string folderName);
    public delegate void ADXOlExplorer_EventHandler(object sender, object explorer);
    public delegate void ADXOlContextMenu_EventHandler(object sender, object commandBar, object target);

    public class ADXCancelEventArgs : EventArgs
    {
        public ADXCancelEventArgs(bool cancel) { Cancel = cancel; }
        public bool Cancel { get; set; }
    }

    /// <summary>Outlook application-level events; the module raises them from the host's Outlook objects once connected.</summary>
    public class ADXOutlookAppEvents : Component
    {
        public ADXOutlookAppEvents(IContainer container)
        {
            container.Add(this);
        }

        /// <summary>An inspector opened; folderName is the name of the folder of its item.</summary>
        public event ADXOlInspector_EventHandler NewInspector;
        /// <summary>
        /// Only inspector, explorer and item context menu events exist in this stub, and they fire
        /// only when the module calls the internal Raise methods; the Add-in Express component also
        /// exposes Outlook application events such as ItemSend and Quit.
        /// </summary>
        public event ADXOlExplorer_EventHandler NewExplorer;
        public event ADXOlExplorer_EventHandler ExplorerClose;
        public event ADXOlExplorer_EventHandler ExplorerSelectionChange;
        /// <summary>The context menu of items is shown; target is the Selection.</summary>
        public event ADXOlContextMenu_EventHandler ItemContextMenuDisplay;

        internal void RaiseNewInspector(object inspector, string folderName) { if (NewInspector != null) NewInspector(this, inspector, folderName); }
        internal void RaiseNewExplorer(object explorer) { if (NewExplorer != null) NewExplorer(this, explorer); }
        internal void RaiseExplorerClose(object explorer) { if (ExplorerClose != null) ExplorerClose(this, explorer); }
        internal void RaiseExplorerSelectionChange(object explorer) { if (ExplorerSelectionChange != null) ExplorerSelectionChange(this, explorer); }
        internal void RaiseItemContextMenuDisplay(object commandBar, object target) { if (ItemContextMenuDisplay != null) ItemContextMenuDisplay(this, commandBar, target); }
    }

    /// <summary>
    /// Listens to one Outlook item's events (ConnectTo) and hands each to the matching Process* method;
    /// setting Cancel on the ADXCancelEventArgs cancels Outlook's action. Exceptions go to the module's OnError.
    /// </summary>
    public abstract class ADXOutlookItemEvents : IDisposable
    {
        private readonly ADXAddinModule module;
        private Outlook.ItemEvents_10_Event item;
        private bool autoDisconnect;

        protected ADXOutlookItemEvents(ADXAddinModule module)
        {
            this.module = module;
        }

        /// <summary>Starts listening to the item's events (a connection made before is removed). With autoDisconnect the connection ends when the item closes.</summary>
        public void ConnectTo(object anItem, bool autoDisconnect)
        {
            RemoveConnection();
            Outlook.ItemEvents_10_Event events = (Outlook.ItemEvents_10_Event)anItem;
            item = events;
            this.autoDisconnect = autoDisconnect;
            events.AttachmentAdd += Item_AttachmentAdd;
            events.AttachmentRead += Item_AttachmentRead;
            events.AttachmentRemove += Item_AttachmentRemove;
            events.BeforeAttachmentAdd += Item_BeforeAttachmentAdd;
            events.BeforeAttachmentPreview += Item_BeforeAttachmentPreview;
            events.BeforeAttachmentRead += Item_BeforeAttachmentRead;
            events.BeforeAttachmentSave += Item_BeforeAttachmentSave;
            events.BeforeAttachmentWriteToTempFile += Item_BeforeAttachmentWriteToTempFile;
            events.BeforeAutoSave += Item_BeforeAutoSave;
            events.BeforeCheckNames += Item_BeforeCheckNames;
            events.BeforeDelete += Item_BeforeDelete;
            events.Close += Item_Close;
            events.CustomAction += Item_CustomAction;
            events.CustomPropertyChange += Item_CustomPropertyChange;
            events.Forward += Item_Forward;
            events.Open += Item_Open;
            events.PropertyChange += Item_PropertyChange;
            events.Read += Item_Read;
            events.Reply += Item_Reply;
            events.ReplyAll += Item_ReplyAll;
            events.Send += Item_Send;
            events.Unload += Item_Unload;
            events.Write += Item_Write;
        }

        /// <summary>Stops listening to the connected item.</summary>
        public void RemoveConnection()
        {
            Outlook.ItemEvents_10_Event events = item;
            if (events == null)
                return;
            item = null;
            events.AttachmentAdd -= Item_AttachmentAdd;
            events.AttachmentRead -= Item_AttachmentRead;
            events.AttachmentRemove -= Item_AttachmentRemove;
            events.BeforeAttachmentAdd -= Item_BeforeAttachmentAdd;
            events.BeforeAttachmentPreview -= Item_BeforeAttachmentPreview;
            events.BeforeAttachmentRead -= Item_BeforeAttachmentRead;
            events.BeforeAttachmentSave -= Item_BeforeAttachmentSave;
            events.BeforeAttachmentWriteToTempFile -= Item_BeforeAttachmentWriteToTempFile;
            events.BeforeAutoSave -= Item_BeforeAutoSave;
            events.BeforeCheckNames -= Item_BeforeCheckNames;
            events.BeforeDelete -= Item_BeforeDelete;
            events.Close -= Item_Close;
            events.CustomAction -= Item_CustomAction;
            events.CustomPropertyChange -= Item_CustomPropertyChange;
            events.Forward -= Item_Forward;
            events.Open -= Item_Open;
            events.PropertyChange -= Item_PropertyChange;
            events.Read -= Item_Read;
            events.Reply -= Item_Reply;
            events.ReplyAll -= Item_ReplyAll;
            events.Send -= Item_Send;
            events.Unload -= Item_Unload;
            events.Write -= Item_Write;
        }

        public void Dispose()
        {
            RemoveConnection();
        }

        public abstract void ProcessAttachmentAdd(object attachment);
        public abstract void ProcessAttachmentRead(object attachment);
        public abstract void ProcessAttachmentRemove(object attachment);
        public abstract void ProcessBeforeAttachmentAdd(object attachment, ADXCancelEventArgs e);
        public abstract void ProcessBeforeAttachmentPreview(object attachment, ADXCancelEventArgs e);
        public abstract void ProcessBeforeAttachmentRead(object attachment, ADXCancelEventArgs e);
        public abstract void ProcessBeforeAttachmentSave(object attachment, ADXCancelEventArgs e);
        public abstract void ProcessBeforeAttachmentWriteToTempFile(object attachment, ADXCancelEventArgs e);
        public abstract void ProcessBeforeAutoSave(ADXCancelEventArgs e);
        public abstract void ProcessBeforeCheckNames(ADXCancelEventArgs e);
        public abstract void ProcessBeforeDelete(object item, ADXCancelEventArgs e);
        public abstract void ProcessClose(ADXCancelEventArgs e);
        public abstract void ProcessCustomAction(object action, object response, ADXCancelEventArgs e);
        public abstract void ProcessCustomPropertyChange(string name);
        public abstract void ProcessForward(object forward, ADXCancelEventArgs e);
        public abstract void ProcessOpen(ADXCancelEventArgs e);
        public abstract void ProcessPropertyChange(string name);
        public abstract void ProcessRead();
        public abstract void ProcessReply(object response, ADXCancelEventArgs e);
        public abstract void ProcessReplyAll(object response, ADXCancelEventArgs e);
        public abstract void ProcessSend(ADXCancelEventArgs e);
        public abstract void ProcessUnload();
        public abstract void ProcessWrite(ADXCancelEventArgs e);

        private void Run(Action action)
        {
            if (module != null)
                module.Raise(action);
            else
                action();
        }

        private bool Run(bool cancel, Action<ADXCancelEventArgs> action)
        {
            ADXCancelEventArgs e = new ADXCancelEventArgs(cancel);
            Run(() => action(e));
            return e.Cancel;
        }

        private void Item_AttachmentAdd(Outlook.Attachment attachment) { Run(() => ProcessAttachmentAdd(attachment)); }
        private void Item_AttachmentRead(Outlook.Attachment attachment) { Run(() => ProcessAttachmentRead(attachment)); }
        private void Item_AttachmentRemove(Outlook.Attachment attachment) { Run(() => ProcessAttachmentRemove(attachment)); }
        private void Item_BeforeAttachmentAdd(Outlook.Attachment attachment, ref bool cancel) { cancel = Run(cancel, e => ProcessBeforeAttachmentAdd(attachment, e)); }
        private void Item_BeforeAttachmentPreview(Outlook.Attachment attachment, ref bool cancel) { cancel = Run(cancel, e => ProcessBeforeAttachmentPreview(attachment, e)); }
        private void Item_BeforeAttachmentRead(Outlook.Attachment attachment, ref bool cancel) { cancel = Run(cancel, e => ProcessBeforeAttachmentRead(attachment, e)); }
        private void Item_BeforeAttachmentSave(Outlook.Attachment attachment, ref bool cancel) { cancel = Run(cancel, e => ProcessBeforeAttachmentSave(attachment, e)); }
        private void Item_BeforeAttachmentWriteToTempFile(Outlook.Attachment attachment, ref bool cancel) { cancel = Run(cancel, e => ProcessBeforeAttachmentWriteToTempFile(attachment, e)); }
        private void Item_BeforeAutoSave(ref bool cancel) { cancel = Run(cancel, ProcessBeforeAutoSave); }
        private void Item_BeforeCheckNames(ref bool cancel) { cancel = Run(cancel, ProcessBeforeCheckNames); }
        private void Item_BeforeDelete(object deleted, ref bool cancel) { cancel = Run(cancel, e => ProcessBeforeDelete(deleted, e)); }
        private void Item_CustomAction(object action, object response, ref bool cancel) { cancel = Run(cancel, e => ProcessCustomAction(action, response, e)); }
        private void Item_CustomPropertyChange(string name) { Run(() => ProcessCustomPropertyChange(name)); }
        private void Item_Forward(object forward, ref bool cancel) { cancel = Run(cancel, e => ProcessForward(forward, e)); }
        private void Item_Open(ref bool cancel) { cancel = Run(cancel, ProcessOpen); }
        private void Item_PropertyChange(string name) { Run(() => ProcessPropertyChange(name)); }
        private void Item_Read() { Run(ProcessRead); }
        private void Item_Reply(object response, ref bool cancel) { cancel = Run(cancel, e => ProcessReply(response, e)); }
        private void Item_ReplyAll(object response, ref bool cancel) { cancel = Run(cancel, e => ProcessReplyAll(response, e)); }
        private void Item_Send(ref bool cancel) { cancel = Run(cancel, ProcessSend); }
        private void Item_Unload() { Run(ProcessUnload); }
        private void Item_Write(ref bool cancel) { cancel = Run(cancel, ProcessWrite); }

        private void Item_Close(ref bool cancel)
        {
            cancel = Run(cancel, ProcessClose);
            if (!cancel && autoDisconnect)
                RemoveConnection();
        }
    }
}
