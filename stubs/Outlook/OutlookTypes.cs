// Stand-in for the Outlook object model's enums, event delegates, event interfaces and the _Application/_MailItem interfaces.
using System;

namespace Microsoft.Office.Interop.Outlook
{
    /// <summary>
    /// Each enum here holds only some of Outlook's members, with the same values: OlItemType lacks
    /// olAppointmentItem and the other item kinds, and OlAccountType lacks olHttp, olEas and
    /// olOtherAccount.
    /// </summary>
    public enum OlItemType { olMailItem = 0 }
    public enum OlAttachmentType { olByValue = 1, olEmbeddeditem = 5 }
    public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }
    public enum OlSensitivity { olNormal = 0, olPersonal = 1, olPrivate = 2, olConfidential = 3 }
    public enum OlSaveAsType { olMSG = 3 }
    public enum OlAddressEntryUserType { olExchangeUserAddressEntry = 0, olExchangeRemoteUserAddressEntry = 5, olSmtpAddressEntry = 30 }
    public enum OlCategoryColor { olCategoryColorNone = -1, olCategoryColorBlue = 8 }
    public enum OlAccountType { olExchange = 0, olImap = 1, olPop3 = 2 }
    public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }
    public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderDrafts = 16 }

    // Item events (ItemEvents_10), raised by the MailItem's actions.
    public delegate void ItemEvents_10_OpenEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_CloseEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_SendEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_WriteEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_ReplyEventHandler(object Response, ref bool Cancel);
    public delegate void ItemEvents_10_ReplyAllEventHandler(object Response, ref bool Cancel);
    public delegate void ItemEvents_10_ForwardEventHandler(object Forward, ref bool Cancel);
    public delegate void ItemEvents_10_CustomActionEventHandler(object Action, object Response, ref bool Cancel);
    public delegate void ItemEvents_10_CustomPropertyChangeEventHandler(string Name);
    public delegate void ItemEvents_10_PropertyChangeEventHandler(string Name);
    public delegate void ItemEvents_10_ReadEventHandler();
    public delegate void ItemEvents_10_UnloadEventHandler();
    public delegate void ItemEvents_10_BeforeCheckNamesEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_BeforeAutoSaveEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_BeforeDeleteEventHandler(object Item, ref bool Cancel);
    public delegate void ItemEvents_10_AttachmentAddEventHandler(Attachment Attachment);
    public delegate void ItemEvents_10_AttachmentReadEventHandler(Attachment Attachment);
    public delegate void ItemEvents_10_AttachmentRemoveEventHandler(Attachment Attachment);
    public delegate void ItemEvents_10_BeforeAttachmentAddEventHandler(Attachment Attachment, ref bool Cancel);
    public delegate void ItemEvents_10_BeforeAttachmentPreviewEventHandler(Attachment Attachment, ref bool Cancel);
    public delegate void ItemEvents_10_BeforeAttachmentReadEventHandler(Attachment Attachment, ref bool Cancel);
    public delegate void ItemEvents_10_BeforeAttachmentSaveEventHandler(Attachment Attachment, ref bool Cancel);
    public delegate void ItemEvents_10_BeforeAttachmentWriteToTempFileEventHandler(Attachment Attachment, ref bool Cancel);

    /// <summary>
    /// Outlook's interface also has BeforeRead, AfterWrite and ReadComplete, which this stub does
    /// not declare.
    /// </summary>
    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_OpenEventHandler Open;
        event ItemEvents_10_CustomActionEventHandler CustomAction;
        event ItemEvents_10_CustomPropertyChangeEventHandler CustomPropertyChange;
        event ItemEvents_10_ForwardEventHandler Forward;
        event ItemEvents_10_CloseEventHandler Close;
        event ItemEvents_10_PropertyChangeEventHandler PropertyChange;
        event ItemEvents_10_ReadEventHandler Read;
        event ItemEvents_10_ReplyEventHandler Reply;
        event ItemEvents_10_ReplyAllEventHandler ReplyAll;
        event ItemEvents_10_SendEventHandler Send;
        event ItemEvents_10_WriteEventHandler Write;
        event ItemEvents_10_BeforeCheckNamesEventHandler BeforeCheckNames;
        event ItemEvents_10_AttachmentAddEventHandler AttachmentAdd;
        event ItemEvents_10_AttachmentReadEventHandler AttachmentRead;
        event ItemEvents_10_BeforeAttachmentSaveEventHandler BeforeAttachmentSave;
        event ItemEvents_10_BeforeDeleteEventHandler BeforeDelete;
        event ItemEvents_10_AttachmentRemoveEventHandler AttachmentRemove;
        event ItemEvents_10_BeforeAttachmentAddEventHandler BeforeAttachmentAdd;
        event ItemEvents_10_BeforeAttachmentPreviewEventHandler BeforeAttachmentPreview;
        event ItemEvents_10_BeforeAttachmentReadEventHandler BeforeAttachmentRead;
        event ItemEvents_10_BeforeAttachmentWriteToTempFileEventHandler BeforeAttachmentWriteToTempFile;
        event ItemEvents_10_UnloadEventHandler Unload;
        event ItemEvents_10_BeforeAutoSaveEventHandler BeforeAutoSave;
    }

    // Folder contents events.
    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    /// <summary>
    /// Outlook's ItemsEvents_Event also has ItemChange and ItemRemove; here only ItemAdd can be
    /// handled.
    /// </summary>
    public interface ItemsEvents_Event
    {
        event ItemsEvents_ItemAddEventHandler ItemAdd;
    }

    // Window events.
    public delegate void ExplorerEvents_10_ActivateEventHandler();
    public delegate void ExplorerEvents_10_DeactivateEventHandler();
    public delegate void ExplorerEvents_10_CloseEventHandler();
    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();

    /// <summary>
    /// Outlook's explorer events also include FolderSwitch, BeforeFolderSwitch, ViewSwitch and
    /// others that this stub does not declare.
    /// </summary>
    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_ActivateEventHandler Activate;
        event ExplorerEvents_10_DeactivateEventHandler Deactivate;
        event ExplorerEvents_10_CloseEventHandler Close;
        event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
    }

    public delegate void InspectorEvents_10_ActivateEventHandler();
    public delegate void InspectorEvents_10_DeactivateEventHandler();
    public delegate void InspectorEvents_10_CloseEventHandler();

    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_ActivateEventHandler Activate;
        event InspectorEvents_10_DeactivateEventHandler Deactivate;
        event InspectorEvents_10_CloseEventHandler Close;
    }

    public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);
    public interface ExplorersEvents_Event { event ExplorersEvents_NewExplorerEventHandler NewExplorer; }

    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
    public interface InspectorsEvents_Event { event InspectorsEvents_NewInspectorEventHandler NewInspector; }

    // Application events.
    public delegate void ApplicationEvents_11_ItemContextMenuDisplayEventHandler(Microsoft.Office.Core.CommandBar CommandBar, Selection Selection);

    /// <summary>
    /// Outlook's ApplicationEvents_11_Event also has ItemSend, NewMail, Startup, Quit and many
    /// more; this stub declares only ItemContextMenuDisplay.
    /// </summary>
    public interface ApplicationEvents_11_Event
    {
        event ApplicationEvents_11_ItemContextMenuDisplayEventHandler ItemContextMenuDisplay;
    }

    /// <summary>
    /// Outlook's _Application and _MailItem have far more members than these, so code that uses any
    /// other member will not compile against this stub.
    /// </summary>
    public interface _Application
    {
        Application Application { get; }
        NameSpace Session { get; }
        string Name { get; }
        string Version { get; }
        Explorers Explorers { get; }
        Inspectors Inspectors { get; }
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        object CreateItem(OlItemType ItemType);
        NameSpace GetNamespace(string Type);
    }

    public interface _MailItem
    {
        Application Application { get; }
        NameSpace Session { get; }
        object Parent { get; }
        string EntryID { get; }
        string Subject { get; set; }
        string Body { get; set; }
        string To { get; set; }
        string CC { get; set; }
        string BCC { get; set; }
        string MessageClass { get; set; }
        OlSensitivity Sensitivity { get; set; }
        bool UnRead { get; set; }
        bool Sent { get; }
        bool Saved { get; }
        DateTime ReceivedTime { get; }
        DateTime CreationTime { get; }
        string SenderName { get; }
        string SenderEmailAddress { get; }
        string SenderEmailType { get; }
        AddressEntry Sender { get; set; }
        Account SendUsingAccount { get; set; }
        Recipients Recipients { get; }
        Attachments Attachments { get; }
        UserProperties UserProperties { get; }
        PropertyAccessor PropertyAccessor { get; }
        object MAPIOBJECT { get; }
        Inspector GetInspector { get; }
        void Save();
        void Send();
        void Close(OlInspectorClose SaveMode);
        void Display(object Modal = null);
        void Delete();
        MailItem Reply();
        MailItem ReplyAll();
        MailItem Forward();
        void SaveAs(string Path, object Type = null);
    }
}
