/*
 * Outlook add-in module built on Add-in Express. It declares ribbon tabs, classic command bars, a
 * keyboard shortcut and two form regions for audio and transcription, and wires their events to
 * the handlers below. At startup it initializes the library singletons, watches the Deleted Items
 * folder, wraps the active explorer and may run the first-time wizard. After that, each new
 * explorer and mail inspector is wrapped into lists that the other handlers search. Device
 * drop-downs are filled once from the audio device manager, and compose selections are checked
 * against the current server before the active inspector receives them. Creating a voice message
 * sets a one-shot flag that the next inspector consumes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using AddinExpress.MSO;
using AddinExpress.OL;
using AlexPilotti.OutlookAccountManager;
using Microsoft.Win32;

using Outlook = Microsoft.Office.Interop.Outlook;

using VMOLibrary;
using VMOLibrary.Audio;
using VMOLibrary.Constants;
using VMOLibrary.HelpAboutDialog;
using VMOLibrary.Logger;
using VMOLibrary.Servers;
using VMOLibrary.TaskPanes;
using VMOLibrary.Utils;
using VMOLibrary.Wizard;
using VMOLibrary.ItemTracker;
using System.Runtime.InteropServices;
using System.Linq;

namespace VMOAddIn
{
    [
      ProgId("VMOAddIn.AddinModule"),
      Guid("F11B0056-4E75-4A0E-B72E-C949F068CB50")
    ]
    public partial class AddinModule : ADXAddinModule
    {
        /// <summary>
        /// Source of the explorer, inspector, selection and context-menu events that
        /// InitializeComponent routes to the handlers in this class.
        /// </summary>
        private AddinExpress.MSO.ADXOutlookAppEvents adxOutlookEvents;
        internal AddinExpress.MSO.ADXRibbonTab adxRibbonCompose;
        /// <summary>
        /// Hosts the audio and transcription panes. Its OnError handler marks every error handled,
        /// so pane failures do not reach Outlook.
        /// </summary>
        private AddinExpress.OL.ADXOlFormsManager adxOlFormsManager1;
        /// <summary>
        /// Each window that shows the audio pane gets its own instance.
        /// UpdateAudioDeviceOnAllAudioControls walks these instances, and the compose device
        /// handlers ask for the visible one.
        /// </summary>
        private AddinExpress.OL.ADXOlFormsCollectionItem adxOlFormsAudioPane;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup2;
        private AddinExpress.MSO.ADXRibbonDropDown adxRibbonDropDown3;
        internal AddinExpress.MSO.ADXRibbonGroup adxRibbonComposeVoiceMessageGroup;
        internal AddinExpress.MSO.ADXRibbonButton adxButtonVoiceMail;
        private AddinExpress.MSO.ADXRibbonTab adxRibbonVMOTab;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonEmailLogsButton;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonSettingsGroup;
        private AddinExpress.MSO.ADXRibbonBox adxRibbonSettingsBox;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonOptionsButton;
        internal AddinExpress.MSO.ADXRibbonTab adxRibbonComposeDevices;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup1;
        /// <summary>
        /// Compose playback list. A rejected selection is set back to
        /// m_selectedComposePlaybackDeviceIndex, so the list shows the device that was last
        /// applied.
        /// </summary>
        internal AddinExpress.MSO.ADXRibbonDropDown adxComposePlaybackDevices;
        /// <summary>
        /// Compose record list. It is checked together with the playback list, because neither
        /// handler accepts a record and playback pair unless the server approves it.
        /// </summary>
        internal AddinExpress.MSO.ADXRibbonDropDown adxComposeRecordDevices;
        internal AddinExpress.MSO.ADXRibbonTab adxRibbonRead;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup3;
        /// <summary>
        /// Read-window playback list. It holds every playback device in the same order as the
        /// compose playback list.
        /// </summary>
        internal AddinExpress.MSO.ADXRibbonDropDown adxReadPlaybackDevice;
        /// <summary>
        /// Classic explorer menu. AddExplorer hides it and stops using it for the ribbon from
        /// Outlook 2007 onward.
        /// </summary>
        private AddinExpress.MSO.ADXOlExplorerMainMenu adxOlExplorerVMOMainMenu;
        private AddinExpress.MSO.ADXCommandBarPopup adxCommandBarVMOPopup;
        private AddinExpress.MSO.ADXCommandBarPopup adxCommandBarPopup1;
        private AddinExpress.MSO.ADXCommandBarButton adxCommandBarEmailLogFilesButton;
        private AddinExpress.MSO.ADXRibbonGroup adxRibbonGroup4;
        private AddinExpress.MSO.ADXRibbonBox adxRibbonHelpBox;
        private AddinExpress.MSO.ADXRibbonButton adxRibbonHelpAboutButton;
        private AddinExpress.MSO.ADXCommandBarButton adxCommandBarAboutButton;
        /// <summary>
        /// The Image numbers on 32-pixel ribbon buttons are positions in this list, as named by
        /// SetKeyName in InitializeComponent. Reordering the images changes which icon each button
        /// shows.
        /// </summary>
        private System.Windows.Forms.ImageList vmoImageList32;
        private AddinExpress.MSO.ADXCommandBarPopup adxCommandBarPopup2;
        private AddinExpress.MSO.ADXCommandBarPopup adxCommandBarPopup3;
        internal AddinExpress.MSO.ADXCommandBarButton NewVoiceMessageCommandBarButton;
        /// <summary>
        /// 16-pixel images used by the small ribbon buttons and command-bar buttons. Their Image
        /// numbers refer to positions 0 to 5 here.
        /// </summary>
        private System.Windows.Forms.ImageList vmoImageList16;
        internal AddinExpress.MSO.ADXRibbonTab adxNewVoiceMessageRibbonTab;
        internal AddinExpress.MSO.ADXRibbonGroup adxRibbonGroupNewVoiceMessage;
        internal AddinExpress.MSO.ADXRibbonButton adxNewVoiceMessageRibbonButton;
        /// <summary>
        /// Its Action is wired to the same handler as the command-bar button, so the shortcut and
        /// the menu item both end in createNewVoiceMessage.
        /// </summary>
        private AddinExpress.MSO.ADXKeyboardShortcut adxNewVoiceMessageKeyboardShortcut;
        private AddinExpress.MSO.ADXRibbonButton adxButtonWizard;
        private AddinExpress.MSO.ADXCommandBarButton adxCommandBarWizard;
        internal AddinExpress.MSO.ADXRibbonGroup adxRibbonMessageOptions;
        internal AddinExpress.MSO.ADXRibbonButton adxMarkSecure;
        internal AddinExpress.MSO.ADXRibbonButton adxMarkPrivateButton;
        private AddinExpress.OL.ADXOlFormsCollectionItem adxOlFormsTranscriptionPane;
        private AddinExpress.MSO.ADXOlInspectorMainMenu adxOL2003InspectorMainMenu;
        internal AddinExpress.MSO.ADXCommandBarPopup adxOL2003InspectorViewMailMenu;
        internal AddinExpress.MSO.ADXCommandBarButton adxMarkSecureOL2003ViewMailMenu;
        internal AddinExpress.MSO.ADXCommandBarButton adxMarkPrivateOL2003ViewMailMenu;
        internal AddinExpress.MSO.ADXOlInspectorCommandBar adxOL2003InspectorToolbar;
        internal AddinExpress.MSO.ADXCommandBarButton adxMarkPrivateOL2003Toolbar;
        internal AddinExpress.MSO.ADXCommandBarButton adxMarkSecureOL2003Toolbar;
        internal AddinExpress.MSO.ADXRibbonTab adxRibbonReadNoTrap;
        internal AddinExpress.MSO.ADXRibbonGroup adxRibbonGroupReadNoTrap;
        /// <summary>
        /// Read-window playback list that LoadAudioDevices fills without the localized "Phone"
        /// entry. It has its own handler, so its indexes are never applied to the other lists.
        /// </summary>
        internal AddinExpress.MSO.ADXRibbonDropDown adxReadPlaybackDeviceNoTrap;
        /// <summary>
        /// Owns every designer component. GetContainer creates it on demand if it is still null.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// One logger for the whole module. LogMethod scopes wrap most handlers so that entry and
        /// exit appear in the log.
        /// </summary>
        private readonly NLoggerEndPoint logger = NLogger.GetLoggerModule("VMOAddIn.AddInModule");
        /// <summary>
        /// One wrapper per distinct explorer window. AddExplorer compares window handles before
        /// adding, FindExplorer searches here, and AddinModule_AddinFinalize clears the list.
        /// </summary>
        internal List<ExplorerWrapperBase> m_ExplorerWrappers = new List<ExplorerWrapperBase>();
        /// <summary>
        /// Filled by AddInspector, and only for mail items. FindMessagesPlayingOrRecording reads
        /// it, and AddinModule_AddinFinalize clears it.
        /// </summary>
        internal List<InspectorWrapper> m_InspectorWrappers = new List<InspectorWrapper>();
        /// <summary>
        /// Keeps the Deleted Items Items collection referenced. An Outlook Items object held only
        /// in a local variable can be collected, and its ItemAdd event then stops firing.
        /// </summary>
        private List<Outlook.Items> m_DeletedItems = new List<Outlook.Items>();
        /// <summary>
        /// One-shot hand-off from createNewVoiceMessage to AddInspector. It is set just before the
        /// new item is displayed, and the first mail inspector that follows clears it.
        /// </summary>
        private bool m_NextMessageIsANewVoiceMessage = false;
        /// <summary>
        /// Guards LoadAudioDevices so the device lists are built only once, even though
        /// OnRibbonLoaded can fire for each ribbon.
        /// </summary>
        private bool m_RibbonsInitialized = false;
        /// <summary>
        /// Last compose playback index that was accepted or set from a server. The handlers restore
        /// it when the user picks a combination that is not allowed.
        /// </summary>
        private int m_selectedComposePlaybackDeviceIndex;
        /// <summary>
        /// Last accepted compose record index. It is updated in the same places as the playback
        /// index and restored the same way.
        /// </summary>
        private int m_selectedComposeRecordDeviceIndex;

        #region VS ADD-IN GENERATED METHODS


      /// <summary>
      /// Only builds the designer components. Work that needs Outlook waits for
      /// AddinModule_AddinInitialize, which reads the host through OutlookApp.
      /// </summary>
      public AddinModule()
      {
        InitializeComponent();
      }

      /// <summary>
      /// Creates every component in the container first, then sets properties and event handlers
      /// per component. The last block configures the module itself, including the options page
      /// type and a localized description. Several compose controls start hidden, and captions set
      /// here are later replaced by LocalizeUIComponents.
      /// </summary>
      private void InitializeComponent()
      {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddinModule));
        this.adxOutlookEvents = new AddinExpress.MSO.ADXOutlookAppEvents(this.components);
        this.adxRibbonCompose = new AddinExpress.MSO.ADXRibbonTab(this.components);
        this.adxRibbonComposeVoiceMessageGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
        this.adxButtonVoiceMail = new AddinExpress.MSO.ADXRibbonButton(this.components);
        this.vmoImageList32 = new System.Windows.Forms.ImageList(this.components);
        this.vmoImageList16 = new System.Windows.Forms.ImageList(this.components);
        this.adxOlFormsManager1 = new AddinExpress.OL.ADXOlFormsManager(this.components);
        this.adxOlFormsAudioPane = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
        this.adxOlFormsTranscriptionPane = new AddinExpress.OL.ADXOlFormsCollectionItem(this.components);
        this.adxRibbonGroup2 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
        this.adxRibbonDropDown3 = new AddinExpress.MSO.ADXRibbonDropDown(this.components);
        this.adxRibbonVMOTab = new AddinExpress.MSO.ADXRibbonTab(this.components);
        this.adxRibbonSettingsGroup = new AddinExpress.MSO.ADXRibbonGroup(this.components);
        this.adxRibbonSettingsBox = new AddinExpress.MSO.ADXRibbonBox(this.components);
        this.adxRibbonOptionsButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
        this.adxRibbonGroup4 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
        this.adxRibbonHelpBox = new AddinExpress.MSO.ADXRibbonBox(this.components);
        this.adxRibbonEmailLogsButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
        this.adxButtonWizard = new AddinExpress.MSO.ADXRibbonButton(this.components);
        this.adxRibbonHelpAboutButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
        this.adxRibbonComposeDevices = new AddinExpress.MSO.ADXRibbonTab(this.components);
        this.adxRibbonGroup1 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
        this.adxComposeRecordDevices = new AddinExpress.MSO.ADXRibbonDropDown(this.components);
        this.adxComposePlaybackDevices = new AddinExpress.MSO.ADXRibbonDropDown(this.components);
        this.adxRibbonMessageOptions = new AddinExpress.MSO.ADXRibbonGroup(this.components);
        this.adxMarkPrivateButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
        this.adxMarkSecure = new AddinExpress.MSO.ADXRibbonButton(this.components);
        this.adxRibbonRead = new AddinExpress.MSO.ADXRibbonTab(this.components);
        this.adxRibbonGroup3 = new AddinExpress.MSO.ADXRibbonGroup(this.components);
        this.adxReadPlaybackDevice = new AddinExpress.MSO.ADXRibbonDropDown(this.components);
        this.adxOlExplorerVMOMainMenu = new AddinExpress.MSO.ADXOlExplorerMainMenu(this.components);
        this.adxCommandBarVMOPopup = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
        this.adxCommandBarPopup1 = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
        this.adxCommandBarEmailLogFilesButton = new AddinExpress.MSO.ADXCommandBarButton(this.components);
        this.adxCommandBarWizard = new AddinExpress.MSO.ADXCommandBarButton(this.components);
        this.adxCommandBarAboutButton = new AddinExpress.MSO.ADXCommandBarButton(this.components);
        this.adxCommandBarPopup2 = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
        this.adxCommandBarPopup3 = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
        this.NewVoiceMessageCommandBarButton = new AddinExpress.MSO.ADXCommandBarButton(this.components);
        this.adxNewVoiceMessageRibbonTab = new AddinExpress.MSO.ADXRibbonTab(this.components);
        this.adxRibbonGroupNewVoiceMessage = new AddinExpress.MSO.ADXRibbonGroup(this.components);
        this.adxNewVoiceMessageRibbonButton = new AddinExpress.MSO.ADXRibbonButton(this.components);
        this.adxNewVoiceMessageKeyboardShortcut = new AddinExpress.MSO.ADXKeyboardShortcut(this.components);
        this.adxOL2003InspectorMainMenu = new AddinExpress.MSO.ADXOlInspectorMainMenu(this.components);
        this.adxOL2003InspectorViewMailMenu = new AddinExpress.MSO.ADXCommandBarPopup(this.components);
        this.adxMarkPrivateOL2003ViewMailMenu = new AddinExpress.MSO.ADXCommandBarButton(this.components);
        this.adxMarkSecureOL2003ViewMailMenu = new AddinExpress.MSO.ADXCommandBarButton(this.components);
        this.adxOL2003InspectorToolbar = new AddinExpress.MSO.ADXOlInspectorCommandBar(this.components);
        this.adxMarkPrivateOL2003Toolbar = new AddinExpress.MSO.ADXCommandBarButton(this.components);
        this.adxMarkSecureOL2003Toolbar = new AddinExpress.MSO.ADXCommandBarButton(this.components);
        this.adxRibbonReadNoTrap = new AddinExpress.MSO.ADXRibbonTab(this.components);
        this.adxRibbonGroupReadNoTrap = new AddinExpress.MSO.ADXRibbonGroup(this.components);
        this.adxReadPlaybackDeviceNoTrap = new AddinExpress.MSO.ADXRibbonDropDown(this.components);
        // 
        // adxOutlookEvents
        // 
        this.adxOutlookEvents.NewInspector += new AddinExpress.MSO.ADXOlInspector_EventHandler(this.adxOutlookEvents_NewInspector);
        this.adxOutlookEvents.NewExplorer += new AddinExpress.MSO.ADXOlExplorer_EventHandler(this.adxOutlookEvents_NewExplorer);
        this.adxOutlookEvents.ExplorerClose += new AddinExpress.MSO.ADXOlExplorer_EventHandler(this.adxOutlookEvents_ExplorerClose);
        this.adxOutlookEvents.ExplorerSelectionChange += new AddinExpress.MSO.ADXOlExplorer_EventHandler(this.adxOutlookEvents_ExplorerSelectionChange);
        this.adxOutlookEvents.ItemContextMenuDisplay += new AddinExpress.MSO.ADXOlContextMenu_EventHandler(this.adxOutlookEvents_ItemContextMenuDisplay);
        // 
        // adxRibbonCompose
        // 
        this.adxRibbonCompose.Caption = "Message";
        this.adxRibbonCompose.Controls.Add(this.adxRibbonComposeVoiceMessageGroup);
        this.adxRibbonCompose.Id = "adxRibbonTab_ba7da1b3f6a74e28b5a98c06297787e0";
        this.adxRibbonCompose.IdMso = "TabNewMailMessage";
        this.adxRibbonCompose.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
        // 
        // adxRibbonComposeVoiceMessageGroup
        // 
        this.adxRibbonComposeVoiceMessageGroup.Caption = "ViewMail";
        this.adxRibbonComposeVoiceMessageGroup.Controls.Add(this.adxButtonVoiceMail);
        this.adxRibbonComposeVoiceMessageGroup.Id = "adxRibbonGroup_25edbaf618764e3198f67f721af3e55b";
        this.adxRibbonComposeVoiceMessageGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxRibbonComposeVoiceMessageGroup.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
        this.adxRibbonComposeVoiceMessageGroup.Visible = false;
        // 
        // adxButtonVoiceMail
        // 
        this.adxButtonVoiceMail.Caption = "Voice Message";
        this.adxButtonVoiceMail.Id = "adxRibbonButton_00b2b8e7f2864c0f9710ec00f50acf1e";
        this.adxButtonVoiceMail.Image = 0;
        this.adxButtonVoiceMail.ImageList = this.vmoImageList32;
        this.adxButtonVoiceMail.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxButtonVoiceMail.KeyTip = "Key";
        this.adxButtonVoiceMail.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
        this.adxButtonVoiceMail.ScreenTip = "Voice Message";
        this.adxButtonVoiceMail.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
        this.adxButtonVoiceMail.ToggleButton = true;
        this.adxButtonVoiceMail.Visible = false;
        this.adxButtonVoiceMail.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonConvertMessageButton_OnClick);
        // 
        // vmoImageList32
        // 
        this.vmoImageList32.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("vmoImageList32.ImageStream")));
        this.vmoImageList32.TransparentColor = System.Drawing.Color.Transparent;
        this.vmoImageList32.Images.SetKeyName(0, "create_voicemail_32.png");
        this.vmoImageList32.Images.SetKeyName(1, "settings_0016_32.png");
        this.vmoImageList32.Images.SetKeyName(2, "privateVoice.png");
        this.vmoImageList32.Images.SetKeyName(3, "secureVoice.png");
        // 
        // vmoImageList16
        // 
        this.vmoImageList16.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("vmoImageList16.ImageStream")));
        this.vmoImageList16.TransparentColor = System.Drawing.Color.Transparent;
        this.vmoImageList16.Images.SetKeyName(0, "create_voicemail_16.bmp");
        this.vmoImageList16.Images.SetKeyName(1, "alert_informational_2009_16.png");
        this.vmoImageList16.Images.SetKeyName(2, "Configure_application_16.png");
        this.vmoImageList16.Images.SetKeyName(3, "email_16.png");
        this.vmoImageList16.Images.SetKeyName(4, "secureVoice.bmp");
        this.vmoImageList16.Images.SetKeyName(5, "privateVoice.bmp");
        // 
        // adxOlFormsManager1
        // 
        this.adxOlFormsManager1.Items.Add(this.adxOlFormsAudioPane);
        this.adxOlFormsManager1.Items.Add(this.adxOlFormsTranscriptionPane);
        this.adxOlFormsManager1.OnError += new AddinExpress.OL.ADXOlFormsManager.Error_EventHandler(this.adxOlFormsManager1_OnError);
        this.adxOlFormsManager1.SetOwner(this);
        // 
        // adxOlFormsAudioPane
        // 
        this.adxOlFormsAudioPane.AlwaysShowHeader = true;
        this.adxOlFormsAudioPane.Cached = AddinExpress.OL.ADXOlCachingStrategy.CacheForAddIn;
        this.adxOlFormsAudioPane.ExplorerAllowedDropRegions = AddinExpress.OL.ADXOlExplorerAllowedDropRegions.drLeft;
        this.adxOlFormsAudioPane.ExplorerItemTypes = AddinExpress.OL.ADXOlExplorerItemTypes.olMail;
        this.adxOlFormsAudioPane.ExplorerLayout = AddinExpress.OL.ADXOlExplorerLayout.exlTaskPane;
        this.adxOlFormsAudioPane.FormClassName = "VMOAddIn.AudioPane";
        this.adxOlFormsAudioPane.InspectorAllowedDropRegions = AddinExpress.OL.ADXOlInspectorAllowedDropRegions.drLeft;
        this.adxOlFormsAudioPane.InspectorItemTypes = AddinExpress.OL.ADXOlInspectorItemTypes.olMail;
        this.adxOlFormsAudioPane.InspectorLayout = AddinExpress.OL.ADXOlInspectorLayout.inlTaskPane;
        this.adxOlFormsAudioPane.IsDragDropAllowed = true;
        this.adxOlFormsAudioPane.IsHiddenStateAllowed = false;
        this.adxOlFormsAudioPane.Splitter = AddinExpress.OL.ADXOlSplitterBehavior.None;
        this.adxOlFormsAudioPane.UseOfficeThemeForBackground = true;
        // 
        // adxOlFormsTranscriptionPane
        // 
        this.adxOlFormsTranscriptionPane.AlwaysShowHeader = true;
        this.adxOlFormsTranscriptionPane.Cached = AddinExpress.OL.ADXOlCachingStrategy.CacheForAddIn;
        this.adxOlFormsTranscriptionPane.ExplorerAllowedDropRegions = AddinExpress.OL.ADXOlExplorerAllowedDropRegions.drLeft;
        this.adxOlFormsTranscriptionPane.ExplorerItemTypes = AddinExpress.OL.ADXOlExplorerItemTypes.olMail;
        this.adxOlFormsTranscriptionPane.ExplorerLayout = AddinExpress.OL.ADXOlExplorerLayout.exlTaskPaneWeb;
        this.adxOlFormsTranscriptionPane.FormClassName = "VMOAddIn.TranscriptionPane";
        this.adxOlFormsTranscriptionPane.InspectorAllowedDropRegions = AddinExpress.OL.ADXOlInspectorAllowedDropRegions.drLeft;
        this.adxOlFormsTranscriptionPane.InspectorItemTypes = AddinExpress.OL.ADXOlInspectorItemTypes.olMail;
        this.adxOlFormsTranscriptionPane.InspectorLayout = AddinExpress.OL.ADXOlInspectorLayout.inlTaskPaneWeb;
        this.adxOlFormsTranscriptionPane.IsDragDropAllowed = true;
        this.adxOlFormsTranscriptionPane.IsHiddenStateAllowed = false;
        this.adxOlFormsTranscriptionPane.Splitter = AddinExpress.OL.ADXOlSplitterBehavior.None;
        this.adxOlFormsTranscriptionPane.UseOfficeThemeForBackground = true;
        // 
        // adxRibbonGroup2
        // 
        this.adxRibbonGroup2.Caption = "Voice Message Playback";
        this.adxRibbonGroup2.Controls.Add(this.adxRibbonDropDown3);
        this.adxRibbonGroup2.Id = "adxRibbonGroup_a4fdc9540d67442e8a1d9f06342e2391";
        this.adxRibbonGroup2.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxRibbonGroup2.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
        // 
        // adxRibbonDropDown3
        // 
        this.adxRibbonDropDown3.Caption = "Playback Device";
        this.adxRibbonDropDown3.Id = "adxRibbonDropDown_fa8a5ad21abf496da053b9390887221c";
        this.adxRibbonDropDown3.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxRibbonDropDown3.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
        // 
        // adxRibbonVMOTab
        // 
        this.adxRibbonVMOTab.Caption = "ViewMail";
        this.adxRibbonVMOTab.Controls.Add(this.adxRibbonSettingsGroup);
        this.adxRibbonVMOTab.Controls.Add(this.adxRibbonGroup4);
        this.adxRibbonVMOTab.Id = "adxRibbonTab_6cc4b2be9bfe46f68ac658c8d19e5f1d";
        this.adxRibbonVMOTab.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
        // 
        // adxRibbonSettingsGroup
        // 
        this.adxRibbonSettingsGroup.Controls.Add(this.adxRibbonSettingsBox);
        this.adxRibbonSettingsGroup.Id = "adxRibbonGroup_e834d6e2632b42dabd91d154c6f2b442";
        this.adxRibbonSettingsGroup.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxRibbonSettingsGroup.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
        // 
        // adxRibbonSettingsBox
        // 
        this.adxRibbonSettingsBox.Controls.Add(this.adxRibbonOptionsButton);
        this.adxRibbonSettingsBox.Id = "adxRibbonBox_a078cb4faff9476bae3e3e7001f78570";
        this.adxRibbonSettingsBox.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
        // 
        // adxRibbonOptionsButton
        // 
        this.adxRibbonOptionsButton.Caption = "Settings";
        this.adxRibbonOptionsButton.Id = "adxRibbonButton_052e3179c54e478d80f2946998d59bca";
        this.adxRibbonOptionsButton.Image = 1;
        this.adxRibbonOptionsButton.ImageList = this.vmoImageList32;
        this.adxRibbonOptionsButton.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxRibbonOptionsButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
        this.adxRibbonOptionsButton.ScreenTip = "Open ViewMail Option Settings";
        this.adxRibbonOptionsButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
        this.adxRibbonOptionsButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonOptionsButton_OnClick);
        // 
        // adxRibbonGroup4
        // 
        this.adxRibbonGroup4.Caption = "Help";
        this.adxRibbonGroup4.Controls.Add(this.adxRibbonHelpBox);
        this.adxRibbonGroup4.Id = "adxRibbonGroup_7c6c8e86093f47119609c590f11732cb";
        this.adxRibbonGroup4.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxRibbonGroup4.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
        // 
        // adxRibbonHelpBox
        // 
        this.adxRibbonHelpBox.BoxStyle = AddinExpress.MSO.ADXRibbonXBoxStyle.Vertical;
        this.adxRibbonHelpBox.Controls.Add(this.adxRibbonEmailLogsButton);
        this.adxRibbonHelpBox.Controls.Add(this.adxButtonWizard);
        this.adxRibbonHelpBox.Controls.Add(this.adxRibbonHelpAboutButton);
        this.adxRibbonHelpBox.Id = "adxRibbonBox_7c2186c060f74cf4acad79977869730d";
        this.adxRibbonHelpBox.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
        // 
        // adxRibbonEmailLogsButton
        // 
        this.adxRibbonEmailLogsButton.Caption = "Email Log Files";
        this.adxRibbonEmailLogsButton.Id = "adxRibbonButton_2e6a3fd3d03f460cab1efb30692d4668";
        this.adxRibbonEmailLogsButton.Image = 3;
        this.adxRibbonEmailLogsButton.ImageList = this.vmoImageList16;
        this.adxRibbonEmailLogsButton.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxRibbonEmailLogsButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
        this.adxRibbonEmailLogsButton.ScreenTip = "Collect ViewMail Log Files";
        this.adxRibbonEmailLogsButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonEmailLogsButton_OnClick);
        // 
        // adxButtonWizard
        // 
        this.adxButtonWizard.Caption = "Initialize Calranex ViewMail";
        this.adxButtonWizard.Id = "adxRibbonButton_8393c8a14e20412aa539434c175d23bf";
        this.adxButtonWizard.Image = 2;
        this.adxButtonWizard.ImageList = this.vmoImageList16;
        this.adxButtonWizard.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxButtonWizard.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
        this.adxButtonWizard.ScreenTip = "Initialize Calranex ViewMail";
        this.adxButtonWizard.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxButtonWizard_OnClick);
        // 
        // adxRibbonHelpAboutButton
        // 
        this.adxRibbonHelpAboutButton.Caption = "About Calranex ViewMail";
        this.adxRibbonHelpAboutButton.Id = "adxRibbonButton_ab0f6179802e4006a65192ccf0864d52";
        this.adxRibbonHelpAboutButton.Image = 1;
        this.adxRibbonHelpAboutButton.ImageList = this.vmoImageList16;
        this.adxRibbonHelpAboutButton.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxRibbonHelpAboutButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookExplorer;
        this.adxRibbonHelpAboutButton.ScreenTip = "Open About  Calranex ViewMail";
        this.adxRibbonHelpAboutButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxRibbonHelpAboutButton_OnClick);
        // 
        // adxRibbonComposeDevices
        // 
        this.adxRibbonComposeDevices.Caption = "ViewMail";
        this.adxRibbonComposeDevices.Controls.Add(this.adxRibbonGroup1);
        this.adxRibbonComposeDevices.Controls.Add(this.adxRibbonMessageOptions);
        this.adxRibbonComposeDevices.Id = "adxRibbonTab_8850f11ebc1b4eb48d3733e2d1c97ae6";
        this.adxRibbonComposeDevices.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
        this.adxRibbonComposeDevices.Visible = false;
        // 
        // adxRibbonGroup1
        // 
        this.adxRibbonGroup1.Caption = "Audio Devices";
        this.adxRibbonGroup1.Controls.Add(this.adxComposeRecordDevices);
        this.adxRibbonGroup1.Controls.Add(this.adxComposePlaybackDevices);
        this.adxRibbonGroup1.Id = "adxRibbonGroup_84c9f438d9e04c7abcb9b9e381d7a498";
        this.adxRibbonGroup1.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxRibbonGroup1.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
        // 
        // adxComposeRecordDevices
        // 
        this.adxComposeRecordDevices.Caption = "Recording";
        this.adxComposeRecordDevices.Id = "adxRibbonDropDown_953c8731e066496e9b1c8578902d3a70";
        this.adxComposeRecordDevices.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxComposeRecordDevices.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
        this.adxComposeRecordDevices.ScreenTip = "Select Recording Audio Device";
        this.adxComposeRecordDevices.SelectedItemIndex = 0;
        this.adxComposeRecordDevices.SizeString = "Computer Default";
        this.adxComposeRecordDevices.OnAction += new AddinExpress.MSO.ADXRibbonOnActionSelected_EventHandler(this.adxComposeRecordDevices_OnAction);
        // 
        // adxComposePlaybackDevices
        // 
        this.adxComposePlaybackDevices.Caption = "Playback";
        this.adxComposePlaybackDevices.Id = "adxRibbonDropDown_5c70150db8c545bca3a3c0319fa45ef3";
        this.adxComposePlaybackDevices.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxComposePlaybackDevices.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
        this.adxComposePlaybackDevices.ScreenTip = "Select Playback Audio Device";
        this.adxComposePlaybackDevices.SelectedItemIndex = 0;
        this.adxComposePlaybackDevices.SizeString = "Computer Default";
        this.adxComposePlaybackDevices.OnAction += new AddinExpress.MSO.ADXRibbonOnActionSelected_EventHandler(this.adxComposePlaybackDevices_OnAction);
        // 
        // adxRibbonRead
        // 
        this.adxRibbonRead.Caption = "ViewMail";
        this.adxRibbonRead.Controls.Add(this.adxRibbonGroup3);
        this.adxRibbonRead.Id = "adxRibbonTab_ec70886a72d04e04945be703885fde31";
        this.adxRibbonRead.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
        // 
        // adxRibbonGroup3
        // 
        this.adxRibbonGroup3.Caption = "Audio Devices";
        this.adxRibbonGroup3.Controls.Add(this.adxReadPlaybackDevice);
        this.adxRibbonGroup3.Id = "adxRibbonGroup_6fac46b7c26447068ef9a8877b728313";
        this.adxRibbonGroup3.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxRibbonGroup3.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
        // 
        // adxReadPlaybackDevice
        // 
        this.adxReadPlaybackDevice.Caption = "Playback";
        this.adxReadPlaybackDevice.Id = "adxRibbonDropDown_f33530ae8eea44899c694396993ea0bc";
        this.adxReadPlaybackDevice.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxReadPlaybackDevice.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
        this.adxReadPlaybackDevice.ScreenTip = "Select Playback Audio Device";
        this.adxReadPlaybackDevice.SelectedItemIndex = 0;
        this.adxReadPlaybackDevice.SizeString = "Computer Default";
        this.adxReadPlaybackDevice.OnAction += new AddinExpress.MSO.ADXRibbonOnActionSelected_EventHandler(this.adxReadPlaybackDevice_OnAction);
        // 
        // adxOlExplorerVMOMainMenu
        // 
        this.adxOlExplorerVMOMainMenu.CommandBarName = "Menu Bar";
        this.adxOlExplorerVMOMainMenu.CommandBarTag = "278fd988-3ea9-4f3d-afba-f780aecede9f";
        this.adxOlExplorerVMOMainMenu.Controls.Add(this.adxCommandBarVMOPopup);
        this.adxOlExplorerVMOMainMenu.Controls.Add(this.adxCommandBarPopup2);
        this.adxOlExplorerVMOMainMenu.Temporary = true;
        this.adxOlExplorerVMOMainMenu.UpdateCounter = 9;
        this.adxOlExplorerVMOMainMenu.UseForRibbon = true;
        // 
        // adxCommandBarVMOPopup
        // 
        this.adxCommandBarVMOPopup.Caption = "ViewMail";
        this.adxCommandBarVMOPopup.Controls.Add(this.adxCommandBarPopup1);
        this.adxCommandBarVMOPopup.ControlTag = "1a6c8653-72f7-4c45-a2d2-029885bf6e8f";
        this.adxCommandBarVMOPopup.Id = 30010;
        this.adxCommandBarVMOPopup.Temporary = true;
        this.adxCommandBarVMOPopup.UpdateCounter = 5;
        // 
        // adxCommandBarPopup1
        // 
        this.adxCommandBarPopup1.Caption = "Calranex ViewMail for Outlook";
        this.adxCommandBarPopup1.Controls.Add(this.adxCommandBarEmailLogFilesButton);
        this.adxCommandBarPopup1.Controls.Add(this.adxCommandBarWizard);
        this.adxCommandBarPopup1.Controls.Add(this.adxCommandBarAboutButton);
        this.adxCommandBarPopup1.ControlTag = "f816f5e0-8768-47ea-913e-6f3cb4afd0fc";
        this.adxCommandBarPopup1.Temporary = true;
        this.adxCommandBarPopup1.UpdateCounter = 4;
        // 
        // adxCommandBarEmailLogFilesButton
        // 
        this.adxCommandBarEmailLogFilesButton.Caption = "Email Log Files...";
        this.adxCommandBarEmailLogFilesButton.ControlTag = "d5ce9ece-a5ad-46f9-a1b3-3dd21a159299";
        this.adxCommandBarEmailLogFilesButton.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxCommandBarEmailLogFilesButton.Temporary = true;
        this.adxCommandBarEmailLogFilesButton.UpdateCounter = 7;
        this.adxCommandBarEmailLogFilesButton.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxCommandBarEmailLogsButton_Click);
        // 
        // adxCommandBarWizard
        // 
        this.adxCommandBarWizard.Caption = "First Time Wizard...";
        this.adxCommandBarWizard.ControlTag = "ab89a689-d65b-457a-a0e3-42ea20ce4afb";
        this.adxCommandBarWizard.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxCommandBarWizard.Temporary = true;
        this.adxCommandBarWizard.UpdateCounter = 9;
        this.adxCommandBarWizard.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxCommandBarWizard_Click);
        // 
        // adxCommandBarAboutButton
        // 
        this.adxCommandBarAboutButton.Caption = "About Calranex ViewMail";
        this.adxCommandBarAboutButton.ControlTag = "0bb052f7-36bb-4647-a194-c5026ec354ad";
        this.adxCommandBarAboutButton.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxCommandBarAboutButton.Temporary = true;
        this.adxCommandBarAboutButton.UpdateCounter = 6;
        this.adxCommandBarAboutButton.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxCommandBarAboutButton_Click);
        // 
        // adxCommandBarPopup2
        // 
        this.adxCommandBarPopup2.Caption = "adxCommandBarPopup2";
        this.adxCommandBarPopup2.Controls.Add(this.adxCommandBarPopup3);
        this.adxCommandBarPopup2.ControlTag = "c501585f-772f-43e5-97fe-0dd68a41b216";
        this.adxCommandBarPopup2.Id = 30002;
        this.adxCommandBarPopup2.Temporary = true;
        this.adxCommandBarPopup2.UpdateCounter = 1;
        // 
        // adxCommandBarPopup3
        // 
        this.adxCommandBarPopup3.Caption = "adxCommandBarPopup3";
        this.adxCommandBarPopup3.Controls.Add(this.NewVoiceMessageCommandBarButton);
        this.adxCommandBarPopup3.ControlTag = "72c36504-f68e-4401-9c03-9e43b0074a75";
        this.adxCommandBarPopup3.Id = 30037;
        this.adxCommandBarPopup3.Temporary = true;
        this.adxCommandBarPopup3.UpdateCounter = 1;
        // 
        // NewVoiceMessageCommandBarButton
        // 
        this.NewVoiceMessageCommandBarButton.AfterID = 1757;
        this.NewVoiceMessageCommandBarButton.Caption = "Voice Message";
        this.NewVoiceMessageCommandBarButton.ControlTag = "e7cdd201-7d73-4a9b-9dba-0e8c979c8932";
        this.NewVoiceMessageCommandBarButton.Image = 0;
        this.NewVoiceMessageCommandBarButton.ImageList = this.vmoImageList16;
        this.NewVoiceMessageCommandBarButton.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.NewVoiceMessageCommandBarButton.ShortcutText = "Ctrl+Shift+M";
        this.NewVoiceMessageCommandBarButton.Style = AddinExpress.MSO.ADXMsoButtonStyle.msoButtonIconAndCaption;
        this.NewVoiceMessageCommandBarButton.Temporary = true;
        this.NewVoiceMessageCommandBarButton.UpdateCounter = 24;
        this.NewVoiceMessageCommandBarButton.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.NewVoiceMessageCommandBarButton_Click);
        // 
        // adxNewVoiceMessageRibbonTab
        // 
        this.adxNewVoiceMessageRibbonTab.Controls.Add(this.adxRibbonGroupNewVoiceMessage);
        this.adxNewVoiceMessageRibbonTab.Id = "adxRibbonTab_eeeeb786668044aabdbc2bfb65b2f847";
        this.adxNewVoiceMessageRibbonTab.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
        // 
        // adxRibbonGroupNewVoiceMessage
        // 
        this.adxRibbonGroupNewVoiceMessage.Caption = "ViewMail";
        this.adxRibbonGroupNewVoiceMessage.Controls.Add(this.adxNewVoiceMessageRibbonButton);
        this.adxRibbonGroupNewVoiceMessage.Id = "adxRibbonGroup_8ad7f8c62c1143b6890c96408505c45c";
        this.adxRibbonGroupNewVoiceMessage.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxRibbonGroupNewVoiceMessage.InsertAfterIdMso = "GroupMailNew";
        this.adxRibbonGroupNewVoiceMessage.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
        this.adxRibbonGroupNewVoiceMessage.PropertyChanging += new AddinExpress.MSO.ADXRibbonPropertyChanging_EventHandler(this.adxRibbonGroupNewVoiceMessage_PropertyChanging);
        // 
        // adxNewVoiceMessageRibbonButton
        // 
        this.adxNewVoiceMessageRibbonButton.Caption = "New Voice Message";
        this.adxNewVoiceMessageRibbonButton.Id = "adxRibbonButton_1174f5feed9b4f9b9d03bb25b3e28113";
        this.adxNewVoiceMessageRibbonButton.Image = 0;
        this.adxNewVoiceMessageRibbonButton.ImageList = this.vmoImageList32;
        this.adxNewVoiceMessageRibbonButton.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxNewVoiceMessageRibbonButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead | AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
        this.adxNewVoiceMessageRibbonButton.ScreenTip = "Create New Voice Message";
        this.adxNewVoiceMessageRibbonButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
        this.adxNewVoiceMessageRibbonButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxNewVoiceMessageRibbonButton_OnClick);
        // 
        // adxNewVoiceMessageKeyboardShortcut
        // 
        this.adxNewVoiceMessageKeyboardShortcut.ShortcutText = "Ctrl+Shift+M";
        this.adxNewVoiceMessageKeyboardShortcut.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
        this.adxNewVoiceMessageKeyboardShortcut.Action += new AddinExpress.MSO.ADXAction_EventHandler(this.NewVoiceMessageCommandBarButton_Click);
        // 
        // adxOL2003InspectorMainMenu
        // 
        this.adxOL2003InspectorMainMenu.CommandBarName = "Menu Bar";
        this.adxOL2003InspectorMainMenu.CommandBarTag = "8e8807fb-9299-4329-b9d7-4e20e1458fa7";
        this.adxOL2003InspectorMainMenu.Controls.Add(this.adxOL2003InspectorViewMailMenu);
        this.adxOL2003InspectorMainMenu.Temporary = true;
        this.adxOL2003InspectorMainMenu.UpdateCounter = 14;
        // 
        // adxOL2003InspectorViewMailMenu
        // 
        this.adxOL2003InspectorViewMailMenu.BeforeID = 30010;
        this.adxOL2003InspectorViewMailMenu.Caption = "ViewMail";
        this.adxOL2003InspectorViewMailMenu.Controls.Add(this.adxMarkPrivateOL2003ViewMailMenu);
        this.adxOL2003InspectorViewMailMenu.Controls.Add(this.adxMarkSecureOL2003ViewMailMenu);
        this.adxOL2003InspectorViewMailMenu.ControlTag = "30562b26-fc81-4d73-a053-8176a52352cd";
        this.adxOL2003InspectorViewMailMenu.Temporary = true;
        this.adxOL2003InspectorViewMailMenu.UpdateCounter = 3;
        // 
        // adxMarkPrivateOL2003ViewMailMenu
        // 
        this.adxMarkPrivateOL2003ViewMailMenu.Caption = "Private";
        this.adxMarkPrivateOL2003ViewMailMenu.ControlTag = "a56123a8-0d26-4277-a06d-e582ae3fe3b8";
        this.adxMarkPrivateOL2003ViewMailMenu.Image = 5;
        this.adxMarkPrivateOL2003ViewMailMenu.ImageList = this.vmoImageList16;
        this.adxMarkPrivateOL2003ViewMailMenu.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxMarkPrivateOL2003ViewMailMenu.Style = AddinExpress.MSO.ADXMsoButtonStyle.msoButtonIcon;
        this.adxMarkPrivateOL2003ViewMailMenu.Temporary = true;
        this.adxMarkPrivateOL2003ViewMailMenu.TooltipText = "Marks voice message as private.";
        this.adxMarkPrivateOL2003ViewMailMenu.UpdateCounter = 14;
        this.adxMarkPrivateOL2003ViewMailMenu.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxMarkPrivateOL2003_Click);
        // 
        // adxMarkSecureOL2003ViewMailMenu
        // 
        this.adxMarkSecureOL2003ViewMailMenu.Caption = "Secure";
        this.adxMarkSecureOL2003ViewMailMenu.ControlTag = "96e94d0a-6700-490f-9111-407c1acc9b59";
        this.adxMarkSecureOL2003ViewMailMenu.Image = 4;
        this.adxMarkSecureOL2003ViewMailMenu.ImageList = this.vmoImageList16;
        this.adxMarkSecureOL2003ViewMailMenu.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxMarkSecureOL2003ViewMailMenu.Temporary = true;
        this.adxMarkSecureOL2003ViewMailMenu.TooltipText = "Marks voice message as secure.";
        this.adxMarkSecureOL2003ViewMailMenu.UpdateCounter = 15;
        this.adxMarkSecureOL2003ViewMailMenu.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxMarkSecureOL2003_Click);
        // 
        // adxOL2003InspectorToolbar
        // 
        this.adxOL2003InspectorToolbar.CommandBarName = "adxOlInspector2003ComposeToolbar";
        this.adxOL2003InspectorToolbar.CommandBarTag = "460bfc44-e069-40d8-819e-4b31ee9d80c0";
        this.adxOL2003InspectorToolbar.Controls.Add(this.adxMarkPrivateOL2003Toolbar);
        this.adxOL2003InspectorToolbar.Controls.Add(this.adxMarkSecureOL2003Toolbar);
        this.adxOL2003InspectorToolbar.Description = "Toolbar for marking secure/private in OL2003";
        this.adxOL2003InspectorToolbar.Temporary = true;
        this.adxOL2003InspectorToolbar.UpdateCounter = 12;
        // 
        // adxMarkPrivateOL2003Toolbar
        // 
        this.adxMarkPrivateOL2003Toolbar.Caption = "Private";
        this.adxMarkPrivateOL2003Toolbar.ControlTag = "ea799574-3299-492e-bd29-3a3d1865f744";
        this.adxMarkPrivateOL2003Toolbar.Image = 5;
        this.adxMarkPrivateOL2003Toolbar.ImageList = this.vmoImageList16;
        this.adxMarkPrivateOL2003Toolbar.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxMarkPrivateOL2003Toolbar.Style = AddinExpress.MSO.ADXMsoButtonStyle.msoButtonIcon;
        this.adxMarkPrivateOL2003Toolbar.Temporary = true;
        this.adxMarkPrivateOL2003Toolbar.UpdateCounter = 9;
        this.adxMarkPrivateOL2003Toolbar.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxMarkPrivateOL2003_Click);
        // 
        // adxMarkSecureOL2003Toolbar
        // 
        this.adxMarkSecureOL2003Toolbar.Caption = "Secure";
        this.adxMarkSecureOL2003Toolbar.ControlTag = "e3ea10b2-df09-40ab-aa65-6f677d2693d3";
        this.adxMarkSecureOL2003Toolbar.Image = 4;
        this.adxMarkSecureOL2003Toolbar.ImageList = this.vmoImageList16;
        this.adxMarkSecureOL2003Toolbar.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxMarkSecureOL2003Toolbar.Style = AddinExpress.MSO.ADXMsoButtonStyle.msoButtonIcon;
        this.adxMarkSecureOL2003Toolbar.Temporary = true;
        this.adxMarkSecureOL2003Toolbar.UpdateCounter = 9;
        this.adxMarkSecureOL2003Toolbar.Click += new AddinExpress.MSO.ADXClick_EventHandler(this.adxMarkSecureOL2003_Click);
        // 
        // adxMarkSecure
        // 
        this.adxMarkSecure.Caption = "Secure";
        this.adxMarkSecure.Id = "adxRibbonButton_a9520657490f4888bea6e0c3fdf6f293";
        this.adxMarkSecure.Image = 3;
        this.adxMarkSecure.ImageList = this.vmoImageList32;
        this.adxMarkSecure.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxMarkSecure.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
        this.adxMarkSecure.ScreenTip = "Mark Voice Message Secure";
        this.adxMarkSecure.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
        this.adxMarkSecure.ToggleButton = true;
        this.adxMarkSecure.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxMarkSecure_OnClick);
        // 
        // adxMarkPrivateButton
        // 
        this.adxMarkPrivateButton.Caption = "Private";
        this.adxMarkPrivateButton.Id = "adxRibbonButton_0b5110c084d543b086f60919529809df";
        this.adxMarkPrivateButton.Image = 2;
        this.adxMarkPrivateButton.ImageList = this.vmoImageList32;
        this.adxMarkPrivateButton.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxMarkPrivateButton.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
        this.adxMarkPrivateButton.ScreenTip = "Mark Voice Message Private";
        this.adxMarkPrivateButton.Size = AddinExpress.MSO.ADXRibbonXControlSize.Large;
        this.adxMarkPrivateButton.ToggleButton = true;
        this.adxMarkPrivateButton.OnClick += new AddinExpress.MSO.ADXRibbonOnAction_EventHandler(this.adxMarkPrivateButton_OnClick);
        // 
        // adxRibbonMessageOptions
        // 
        this.adxRibbonMessageOptions.Caption = "Options";
        this.adxRibbonMessageOptions.Controls.Add(this.adxMarkPrivateButton);
        this.adxRibbonMessageOptions.Controls.Add(this.adxMarkSecure);
        this.adxRibbonMessageOptions.Id = "adxRibbonGroup_3a8e0eba9fb54a41ab0314226ae685d5";
        this.adxRibbonMessageOptions.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxRibbonMessageOptions.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailCompose;
        // 
        // adxRibbonReadNoTrap
        // 
        this.adxRibbonReadNoTrap.Caption = "ViewMail";
        this.adxRibbonReadNoTrap.Controls.Add(this.adxRibbonGroupReadNoTrap);
        this.adxRibbonReadNoTrap.Id = "adxRibbonReadUnity_e26ffbe5a9df4399b53f264603634d5c";
        this.adxRibbonReadNoTrap.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
        // 
        // adxRibbonGroupReadNoTrap
        // 
        this.adxRibbonGroupReadNoTrap.Caption = "Audio Devices";
        this.adxRibbonGroupReadNoTrap.Controls.Add(this.adxReadPlaybackDeviceNoTrap);
        this.adxRibbonGroupReadNoTrap.Id = "adxRibbonGroup_e7ff0eb555b24cb6a79b8e93e947a8da";
        this.adxRibbonGroupReadNoTrap.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxRibbonGroupReadNoTrap.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
        // 
        // adxReadPlaybackDeviceNoTrap
        // 
        this.adxReadPlaybackDeviceNoTrap.Caption = "Playback";
        this.adxReadPlaybackDeviceNoTrap.Id = "adxRibbonDropDown_dbc2b1c49b8346e0843a282ed70dac3f";
        this.adxReadPlaybackDeviceNoTrap.ImageTransparentColor = System.Drawing.Color.Transparent;
        this.adxReadPlaybackDeviceNoTrap.Ribbons = AddinExpress.MSO.ADXRibbons.msrOutlookMailRead;
        this.adxReadPlaybackDeviceNoTrap.ScreenTip = "Select Playback Audio Device";
        this.adxReadPlaybackDeviceNoTrap.SelectedItemIndex = 0;
        this.adxReadPlaybackDeviceNoTrap.SizeString = "Computer Default";
        this.adxReadPlaybackDeviceNoTrap.OnAction += new AddinExpress.MSO.ADXRibbonOnActionSelected_EventHandler(this.adxReadPlaybackDeviceUnity_OnAction);
        // 
        // AddinModule
        // 
        this.AddinName = "Calranex ViewMail for Outlook Add-In";
        this.HandleShortcuts = true;
        this.PageTitle = "ViewMail";
        this.PageType = "VMOAddIn.OptionsPage";
        this.RegisterForAllUsers = true;
        this.SupportedApps = AddinExpress.MSO.ADXOfficeHostApp.ohaOutlook;
        this.AddinInitialize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinInitialize);
        this.AddinFinalize += new AddinExpress.MSO.ADXEvents_EventHandler(this.AddinModule_AddinFinalize);
        this.OnError += new AddinExpress.MSO.ADXError_EventHandler(this.AddinModule_OnError);
        this.OnRibbonBeforeLoad += new AddinExpress.MSO.ADXRibbonBeforeLoad_EventHandler(this.AddinModule_OnRibbonBeforeLoad);
        this.OnRibbonLoaded += new AddinExpress.MSO.ADXRibbonLoaded_EventHandler(this.AddinModule_OnRibbonLoaded);
        this.Description = LanguageUtils.GetSafeLocalizedString("VMOAddinDescription");
      }

        /// <summary>
        /// Shared by the Secure item in the classic inspector menu and the Secure toolbar button.
        /// The sender is the button that was clicked, so its own state decides whether the option
        /// is turned on or off.
        /// </summary>
        private void adxMarkSecureOL2003_Click(object sender)
        {
            // The result is discarded. The wrapper is taken from InspectorWrapper.ActiveInspector
            // and is not null-checked.
            OutlookApp.ActiveInspector();
            InspectorWrapper wrapper = InspectorWrapper.ActiveInspector;
            ADXCommandBarButton button = (ADXCommandBarButton)sender;
            // The button state is read before Office toggles it, so "up" here means the user is
            // turning the option on.
            if (button.State == ADXMsoButtonState.msoButtonUp)
            {
                wrapper.MarkSecure_VoiceMessage(true);
                return;
            }
            // Any other button state, such as mixed, leaves the message unchanged.
            if (button.State == ADXMsoButtonState.msoButtonDown)
                wrapper.MarkSecure_VoiceMessage(false);
        }

        /// <summary>
        /// Private counterpart of adxMarkSecureOL2003_Click, shared by the menu item and the
        /// toolbar button. Up turns private on and down turns it off.
        /// </summary>
        private void adxMarkPrivateOL2003_Click(object sender)
        {
            OutlookApp.ActiveInspector();
            InspectorWrapper wrapper = InspectorWrapper.ActiveInspector;
            ADXCommandBarButton button = (ADXCommandBarButton)sender;
            if (button.State == ADXMsoButtonState.msoButtonUp)
            {
                wrapper.MarkPrivate_VoiceMessage(true);
                return;
            }
            if (button.State == ADXMsoButtonState.msoButtonDown)
                wrapper.MarkPrivate_VoiceMessage(false);
        }

        /// <summary>
        /// Add-in Express asks for the container through this override. Creating it on demand means
        /// the caller never gets null.
        /// </summary>
        public override System.ComponentModel.IContainer GetContainer()
        {
            if (components == null)
                components = new System.ComponentModel.Container();
            return components;
        }

        /// <summary>
        /// Called during COM registration of the assembly. All registry work is left to Add-in
        /// Express.
        /// </summary>
        [ComRegisterFunction]
        public static void AddinRegister(Type t)
        {
            ADXAddinModule.ADXRegister(t);
        }

        /// <summary>
        /// Called during COM unregistration, and mirrors AddinRegister.
        /// </summary>
        [ComUnregisterFunction]
        public static void AddinUnregister(Type t)
        {
            ADXAddinModule.ADXUnregister(t);
        }

        /// <summary>
        /// Adds nothing to the base removal of command-bar and ribbon controls.
        /// </summary>
        public override void UninstallControls()
        {
            base.UninstallControls();
        }
      #endregion

        #region ADX Outlook-specific
        public Outlook._Application OutlookApp
        {
            get
            {
                // The "as" cast gives null rather than an InvalidCastException for any other host,
                // so the check below can raise one clear exception.
                Outlook._Application app = HostApplication as Outlook._Application;
                // Every Outlook-specific call goes through this property, so a non-Outlook host
                // fails immediately with this exception.
                if (app == null)
                    throw new System.Exception("The host application is not Outlook; something is very wrong");
                return app;
            }
        }

        /// <summary>
        /// Reports true as soon as any explorer audio pane or inspector audio control is playing,
        /// recording or paused. Inspectors are searched only if no explorer matched.
        /// </summary>
        public bool FindMessagesPlayingOrRecording()
        {
            // Each wrapper overwrites this value, but the loop breaks as soon as it becomes true,
            // so a later idle window cannot clear an earlier hit. For example, with two explorers
            // where the first is idle and the second is paused, the result is true and inspectors
            // are not checked.
            bool isPlaybackOrRecording = false;
            // iterate over all current explorers, finding audio panes
            foreach (ExplorerWrapperBase wrapper in m_ExplorerWrappers)
            {
                try
                {
                    if (wrapper.AudioPane != null)
                    {
                        AudioControl ac = wrapper.AudioPane.GetAudioControl();
                        if (ac != null)
                        {
                            // Paused audio counts as active, just like playing or recording.
                            isPlaybackOrRecording = ac.IsPlaying || ac.IsRecording || ac.IsPause;
                        }

                        if (isPlaybackOrRecording)
                            break;
                    }
                }
                catch (System.Exception e)
                {
                    // A wrapper that throws is logged and skipped, so one broken window does not
                    // hide activity in the others.
                    logger.InfoException("Exception encountered in Explorer.", e); // i really don't care
                }
            }

            // Inspector audio controls are checked only when no explorer pane reported activity.
            if (!isPlaybackOrRecording)
            {
                // iterate over all current inspectors, finding audio controls
                foreach (InspectorWrapper wrapper in m_InspectorWrappers)
                {
                    try
                    {
                        // An inspector with no audio control counts as idle, and the search goes
                        // on to the next one.
                        if (wrapper.AudioControl != null)
                            isPlaybackOrRecording = wrapper.AudioControl.IsPlaying || wrapper.AudioControl.IsRecording || wrapper.AudioControl.IsPause;

                        if (isPlaybackOrRecording)
                            break;
                    }
                    catch (System.Exception e)
                    {
                        logger.InfoException("Exception encountered in Inspector.", e); // i really don't care
                    }
                }
            }
            return isPlaybackOrRecording;
        }

        private void AddExplorer(Outlook.Explorer explorer)
        {
            using (logger.LogMethod())
            {
                // Make sure the explorer isn't already being wrapped.
                // We can look at the wrapped explorer, but if a window moves screens in Outlook 2007, there's a new explorer allocated.
                // We really only want one VMO-capable Explorer window active at once if more than one is activated.

                IOleWindow wrapperWin = explorer as IOleWindow;
                // An explorer that does not expose IOleWindow skips the duplicate check and is
                // always wrapped.
                if (wrapperWin != null)
                {
                    IntPtr expWnd;
                    // Gets the native window handle. Handles are compared instead of object
                    // references, because separate Explorer objects can describe the same window.
                    wrapperWin.GetWindow(out expWnd);
                    foreach (ExplorerWrapperBase item in m_ExplorerWrappers)
                    {
                        // A tracked wrapper whose explorer cannot report its handle is skipped,
                        // and the scan continues with the rest of the list.
                        try
                        {
                            IOleWindow itemWrapperWnd = item.m_Explorer as IOleWindow;
                            if (itemWrapperWnd != null)
                            {
                                IntPtr wrapWnd;
                                itemWrapperWnd.GetWindow(out wrapWnd);
                                if (expWnd == wrapWnd)
                                {
                                    // window's handle is already wrapped in our list of explorers; return without adding.
                                    return;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                // From Outlook 2007 onward the classic explorer menu bar is hidden and not used
                // for the ribbon, because the ribbon tabs take its place.
                if (OutlookInfo.GreaterThanOrEqual(OutlookVersion.OK2007))
                {
                    adxOlExplorerVMOMainMenu.Visible = false;
                    adxOlExplorerVMOMainMenu.UseForRibbon = false;
                }
                // The wrapper receives this module, so it can reach the shared lists and ribbon
                // controls. It is added only after the duplicate scan has found no matching
                // handle.
                ExplorerWrapperBase wrapper = new ExplorerWrapperBase(this, explorer);
                m_ExplorerWrappers.Add(wrapper);
            }
        }

        private void AddInspector(Outlook.Inspector inspector)
        {
            using (logger.LogMethod())
            {
                InspectorWrapper wrapper;
                // CurrentItem is read before the try block. If this read throws, nothing is
                // wrapped and there is nothing to release.
                Object curItem = inspector.CurrentItem;

                try
                {
                    // Only mail items get an inspector wrapper. Other item types are not tracked,
                    // but curItem is still released in the finally block.
                    if (curItem is Outlook.MailItem item)
                        {
                        // The audio pane collection item is passed in so the wrapper can find the
                        // pane instance for this inspector.
                        wrapper = new InspectorWrapper(this, inspector, adxOlFormsAudioPane);
                        m_InspectorWrappers.Add(wrapper);

                        // are we here because the user wanted to create a new voice message?
                        if (m_NextMessageIsANewVoiceMessage)
                        {
                            // Only in Outlook 2003 is the wrapper told to set the sending account
                            // itself.
                            if (OutlookInfo.Version == OutlookVersion.OK2003)
                                wrapper.SetSendingAccountForOutlook2003 = true;

                            // Turns the new item into a voice message before the timer starts, so
                            // the first UI sync already sees the voice message state.
                            wrapper.Enable_VoiceMessage(true);
                            m_NextMessageIsANewVoiceMessage = false;
                        }

                        // Writes diagnostics only. A failure in DiagMailItem is caught there, so
                        // it cannot stop the timer from starting.
                        DiagMailItem(item);
                        // Starts the wrapper's periodic UI synchronization. It runs for every
                        // wrapped mail inspector, new voice message or not.
                        wrapper.StartUISynchTimer();
                    }
                }
                finally
                {
                    // CurrentItem is a COM reference owned here. It is released even when wrapping
                    // throws, so the item is not left pinned by the add-in.
                    if (curItem != null)
                        ComUtil.ReleaseComObject(curItem);
                }
            }
        }

        private void DiagMailItem(Outlook.MailItem item)
        {
            try
            {

                DateTime oReceivedDateLocalTime;
                System.Text.StringBuilder builder;
                DateTime itemReceivedTime;
                string strMessageEntryID;

                // ReceivedTime is assumed to be valid.
                itemReceivedTime = item.ReceivedTime;
                // Converted to local time so the logged date matches what the user sees in
                // Outlook.
                oReceivedDateLocalTime = itemReceivedTime.ToLocalTime();

                // A null EntryID becomes an empty string before Trim, so unsaved items do not
                // throw here.
                strMessageEntryID = item.EntryID;
                if (strMessageEntryID == null)
                    strMessageEntryID = "";
                strMessageEntryID = strMessageEntryID.Trim();

                builder = new System.Text.StringBuilder();
                builder.Append("Message:\n EntryID: ");
                builder.Append(strMessageEntryID);
                // The received time is logged only when there is an EntryID. An unsaved item has
                // an empty EntryID, and its ReceivedTime is not meaningful.
                if (strMessageEntryID.Length > 0)
                {
                    builder.Append("\n Received Time: ");
                    builder.Append(oReceivedDateLocalTime.ToLongDateString());
                    builder.Append(" ");
                    builder.Append(oReceivedDateLocalTime.ToLongTimeString());
                }
                logger.Debug(builder.ToString());
            }
            catch (System.Exception e)
            {
                // Only the exception type is logged, so this diagnostic path never raises to
                // AddInspector.
                logger.Debug("Trying to diag a message, but raised an exception: {0}", e.GetType().ToString());
            }
        }

        internal ExplorerWrapperBase FindExplorer(Outlook.Explorer explorer)
        {
            // If the given explorer isn't wrapped find the wrapped explorer that is wrapped.
            // (Outlook likes to give us different Explorer objects than the one we wrap when in a new region of the main window.)
            IntPtr wndWrapper;
            (explorer as IOleWindow).GetWindow(out wndWrapper);

            // Linear scan that returns the first wrapper whose window handle matches. Both the
            // given explorer and each wrapped explorer are expected to implement IOleWindow,
            // because the casts are used directly.
            foreach (ExplorerWrapperBase item in m_ExplorerWrappers)
            {
                IntPtr wndItemWrapper;
                (item.m_Explorer as IOleWindow).GetWindow(out wndItemWrapper);
                if (wndItemWrapper == wndWrapper)
                    return item;
            }
            // Null means no wrapped explorer shares this window. Callers must check for it.
            return null;
        }

        internal int InitializeAudioRibbonFromAudioManager(InspectorWrapper wrapper, ADXRibbonDropDown combobox, VMOAudioDevice device)
        {
            using (logger.LogMethod())
            {
                // Returns the index of the last item whose caption equals the device's display
                // name, or -1 if there is no match or the device is null. The selection is moved
                // on every match, so with duplicate captions the last one wins.
                int index = -1;
                // Example: with captions ["Speakers", "Phone", "Speakers"] and a device whose
                // display name is "Speakers", selection moves to 0 and then to 2, and the method
                // returns 2. A null device never matches and returns -1 with the selection
                // unchanged.
                for (int i = 0; i < combobox.Items.Count; i++)
                {
                    ADXRibbonItem item = combobox.Items[i] as ADXRibbonItem;
                    if ((device != null) && (device.DisplayName == item.Caption))
                    {
                        combobox.SelectedItemIndex = i;
                        // Invalidate makes the ribbon ask for the control state again, so the new
                        // selection appears at once.
                        combobox.Invalidate();
                        index = i;
                    }
                }
                return index;
            }
        }

        /// <summary>
        /// Load all audio devices into the ribbon drop-downs
        /// </summary>
        private void LoadAudioDevices()
        {
            // Called only from AddinModule_OnRibbonLoaded, behind m_RibbonsInitialized. The lists
            // reflect the devices present at that moment and are not refreshed when devices change
            // later.
            using (logger.LogMethod())
            {
                // Every drop-down is cleared before it is refilled, so calling this again does not
                // duplicate entries. Each control gets its own ADXRibbonItem with a fresh Id
                // because ribbon item Ids must be unique.
                adxReadPlaybackDevice.Items.Clear();
                adxReadPlaybackDeviceNoTrap.Items.Clear();
                adxComposePlaybackDevices.Items.Clear();
                // The read and compose playback lists get the same devices in the same order. An
                // index therefore means the same device in both, but not in the NoTrap list.
                foreach (VMOAudioDevice device in VMOLibrary.Audio.AudioDeviceManager.PlaybackDevices())
                {
                    string devName = device.DisplayName;
                    logger.Debug("Adding playback device to ribbon drop-down: {0}", devName);
                    // A new ADXRibbonItem is created for each drop-down, because one item object
                    // cannot belong to two controls' Items collections.
                    ADXRibbonItem item = new ADXRibbonItem();
                    item.Caption = devName;
                    item.Id = Guid.NewGuid().ToString();
                    adxReadPlaybackDevice.Items.Add(item);

                    item = new ADXRibbonItem();
                    item.Caption = devName;
                    item.Id = Guid.NewGuid().ToString();
                    adxComposePlaybackDevices.Items.Add(item);

                    // The NoTrap read list leaves out the localized "Phone" entry. Its indexes can
                    // therefore differ from adxReadPlaybackDevice, and each list must be indexed
                    // with its own selection.
                    if (devName != LanguageUtils.GetSafeLocalizedString("Phone"))
                    {
                        item = new ADXRibbonItem();
                        item.Caption = devName;
                        item.Id = Guid.NewGuid().ToString();
                        adxReadPlaybackDeviceNoTrap.Items.Add(item);
                    }
                }

                adxComposeRecordDevices.Items.Clear();
                // Record devices go only to the compose record list, because read windows offer
                // playback only.
                foreach (VMOAudioDevice device in VMOLibrary.Audio.AudioDeviceManager.RecordDevices())
                {
                    ADXRibbonItem item = new ADXRibbonItem();
                    logger.Debug("Adding record device to ribbon drop-down: {0}", device.DisplayName);
                    item.Caption = device.DisplayName;
                    item.Id = Guid.NewGuid().ToString();
                    adxComposeRecordDevices.Items.Add(item);
                }
            }
        }
        #endregion

        #region ViewMail-specific
        #region Wizard
        /// <summary>
        /// Return (and create it if it doesn't exist) the RegistryKey for the wizard that we'd like to use
        /// </summary>
        private static RegistryKey WizardRegKey()
        {
            // Wizard state is kept per Outlook profile, e.g. "...\Profiles\<profile>\Wizard", so
            // running the wizard in one profile does not mark it done in another.
            string regWizard =
                String.Format(
                    CultureInfo.InvariantCulture, "{0}\\{1}\\{2}",
                    "SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\Profiles",
                    VMOLibrary.Utils.AccountUtil.ProfileName,
                    "Wizard"
                );

            // CreateSubKey opens the key if it exists and creates it otherwise, so callers always
            // get a writable key and never null on a first run.
            return Microsoft.Win32.Registry.CurrentUser.CreateSubKey(regWizard, RegistryKeyPermissionCheck.ReadWriteSubTree);
        }

        private static void WizardRun()
        {
            // With no account left to link, the user is told so and HasRun is not written. The
            // wizard is therefore still offered at the next start if the other checks allow it.
            if (AccountUtil.GetNonVoiceServerAccounts().Count == 0)
            {
                LanguageUtils.ShowLocalized("AllEmailAccountsAssociated");
                return;
            }

            var ranOk = true;
            // The dialog is modal, and the using block disposes it before the registry is touched.
            using (FirstTimeWizard dlg = new FirstTimeWizard())
            {
                switch (dlg.ShowDialog())
                {
                    case DialogResult.Retry:
                        //In this scenario the user wants to try the wizard again for whatever reason (like chnaging passwords)
                        ranOk = false;
                        break;
                    case DialogResult.OK:
                        break;
                    case System.Windows.Forms.DialogResult.Cancel:
                        break;
                    case System.Windows.Forms.DialogResult.Abort:
                        break;
                }
            }
            // A Retry result leaves HasRun unset so the wizard is offered again next time. OK,
            // Cancel and Abort all mark it as run.
            if (ranOk) {
                RegistryKey wizKey = WizardRegKey();
                // Passing an int stores a DWORD value, which is the type WizardShouldRun casts the
                // value back to.
                wizKey.SetValue("HasRun", 1);
                wizKey.Close();
            }
        }

        private bool WizardShouldRun()
        {
            // Starts true, and the checks below only turn it off. Example: HasRun is 1, there are
            // no servers and linkable accounts exist, so the result is false because of the
            // registry alone.
            bool run = true;
            logger.Info("Checking to see if the Wizard should run");
            // A pending password state forces the wizard to run, ahead of every other check, after
            // the saved server configuration has been cleared.
            if (bcheckPwdDec())
            {
                return true;
            }
            // Opening the key through WizardRegKey also creates it on a first run, so the read
            // below never sees a missing key.
            RegistryKey wizKey = WizardRegKey();
            // GetValue returns the stored object, so this cast expects a DWORD. The default 0
            // covers the case where the value has never been written.
            if ((int)wizKey.GetValue("HasRun", 0) == 1)
            {
                logger.Info("Registry says Wizard has already run");
                run = false;
            }
            wizKey.Close();
            // Any one of these conditions turns the wizard off: it has already run, a voice server
            // exists, or no e-mail account is left to link. The checks only ever clear the flag,
            // so their order does not change the result.
            if (Servers.Instance.ServerList.Count > 0)
            {
                logger.Info("There is at least one voice server set up");
                run = false;
            }
            if (AccountUtil.GetNonVoiceServerAccounts().Count == 0)
            {
                logger.Info("No email accounts can be linked to a voice server");
                run = false;
            }

            logger.Info("Wizard should run result={0}", run.ToString());
            return run;
        }
        #endregion
        #region "Helper Functions"
        /// <summary>
        /// Update the ribbon playback and record drop downs with the audio settings of this server
        /// </summary>
        /// <param name="server"></param>
        public void UpdateAudioRibbonFromServer(BaseServer server)
        {
            // A null server leaves both drop-downs and both stored indexes as they are.
            if (server == null)
                return;

            for (int i = 0; i < adxComposePlaybackDevices.Items.Count; i++)
            {
                ADXRibbonItem item = adxComposePlaybackDevices.Items[i] as ADXRibbonItem;
                // Throws if a caption no longer resolves to a device, for example after devices
                // have changed since the lists were filled. The first matching item wins.
                VMOAudioDevice device = AudioDeviceManager.DeviceByDisplayName(item.Caption, AudioDeviceRole.Playback);
                // Compares the device's internal Name with the server setting, not the caption
                // shown in the ribbon. If no item matches, the selection and the stored index are
                // left unchanged.
                if (server.AudioDevicePlayback == device.Name)
                {
                    // The ribbon and the stored index are updated together, so a later rejected
                    // choice reverts to this server's device.
                    adxComposePlaybackDevices.SelectedItemIndex = i;
                    m_selectedComposePlaybackDeviceIndex = i;
                    break;
                }
            }

            for (int i = 0; i < adxComposeRecordDevices.Items.Count; i++)
            {
                ADXRibbonItem item = adxComposeRecordDevices.Items[i] as ADXRibbonItem;
                // Record captions are resolved with the Compose role, the role under which the
                // record list is used throughout this class.
                VMOAudioDevice device = AudioDeviceManager.DeviceByDisplayName(item.Caption, AudioDeviceRole.Compose);
                if (server.AudioDeviceRecord == device.Name)
                {
                    adxComposeRecordDevices.SelectedItemIndex = i;
                    m_selectedComposeRecordDeviceIndex = i;
                    break;
                }
            }
        }

        private void SetAudioDeviceFromRibbonSelection(ADXRibbonDropDown ribbon, int selectedIndex, AudioDeviceRole role)
        {
            // The target is the inspector the wrapper class reports as active, not necessarily the
            // window that raised the ribbon event.
            InspectorWrapper wrapper = InspectorWrapper.ActiveInspector;
            // selectedIndex must be valid for this specific drop-down, because the read lists can
            // differ in length. With no active inspector the device is resolved but not applied.
            string deviceDescr = ((ADXRibbonItem)ribbon.Items[selectedIndex]).Caption;

            // The caption is turned back into a device for the given role before it is handed to
            // the wrapper.
            VMOAudioDevice device = AudioDeviceManager.CurrentlyValidDeviceByDisplayName(deviceDescr, role);

            if (wrapper != null)
                wrapper.SetAudioDevice(device, role);
        }

        public void UpdateAudioDeviceOnAllAudioControls(BaseServer server)
        {
            // Walks every pane instance the forms collection has created, including cached ones,
            // not only the visible pane.
            for (int i = 0; i < adxOlFormsAudioPane.FormInstanceCount; i++)
            {
                // server must be non-null here. Unlike UpdateAudioRibbonFromServer, this method
                // has no early return.
                AudioPane pane = adxOlFormsAudioPane.FormInstances(i) as AudioPane;
                AudioControl ac = pane.GetAudioControl();
                // Only explorer-hosted panes (no inspector) take the server's devices. Inspector
                // panes keep their own per-message selection.
                if ((pane.InspectorObj == null) && (pane.ExplorerObj != null))
                {
                    // Devices are looked up by the internal names the server stores, not by the
                    // captions shown in the ribbon.
                    VMOAudioDevice playDevice = AudioDeviceManager.CurrentlyValidDeviceByName(server.AudioDevicePlayback, AudioDeviceRole.Playback);
                    VMOAudioDevice recordDevice = AudioDeviceManager.CurrentlyValidDeviceByName(server.AudioDeviceRecord, AudioDeviceRole.Compose);
                    ac.PlaybackDevice = playDevice;
                    ac.RecordDevice = recordDevice;
                }
            }
        }

        private void items_ItemAdd(Object Item)
        {
            // The default server is queried again for each check below, so every test uses the
            // current default at the time.
            if (Servers.Instance.Default() != null) // so long as we have a default server...
            {
                // Items that are not mail, such as meeting requests, give null and are ignored.
                Outlook.MailItem item = Item as Outlook.MailItem;
                try
                {
                    if (item != null)
                    {
                        // Unsent secure messages that the server will send through its API are
                        // removed from this collection. COM failures are logged rather than raised
                        // to Outlook.
                        if ((!item.Sent) && 
                            (Servers.Instance.Default().isSecureMessage(item)) &&
                            (Servers.Instance.Default().IsMessageToBeSentByApi(item)))
                        {
                            // The item is already in Deleted Items, so this delete removes it from
                            // the store instead of moving it again.
                            item.Delete();
                        }
                    }
                }
                catch (COMException ex)
                {
                    logger.Info("Comexception : " + ex);
                }
            }
        }
        #endregion
        #endregion

        #region Event handlers
        /// <summary>
        /// Outlook has loaded the add-in: read the settings, build and connect the profile's voice
        /// servers, wrap the first window, and offer the wizard when nothing is set up yet.
        /// </summary>
        private void AddinModule_AddinInitialize(object sender, EventArgs e)
        {
            using (logger.LogMethod())
            {
                logger.Info("VMO is Starting");
                // Outlook is reached through OutlookApp, so a host other than Outlook stops
                // startup here before any library is initialized.
                Outlook.Application app = (Outlook.Application)OutlookApp;
                // OutlookInfo must be initialized before AddExplorer below, because that method
                // checks the Outlook version.
                OutlookInfo.Initialize(app);
                // AccountUtil comes before Servers.CreateInstance, because the profile name passed
                // to it is read from AccountUtil.
                AccountUtil.Initialize(app);
                // Outlook raises this on its UI thread, where the asynchronous reports must arrive.
                VMOLibrary.Asynch.AsynchBase.Initialize();
                WebAPIHelper.Initialize();
                // The server list must exist before LocalizeUIComponents and WizardShouldRun,
                // which both depend on server state.
                Servers.CreateInstance(app, AccountUtil.ProfileName);
                // Runs before any ribbon is loaded, so the first display already uses the
                // localized captions, sizes and hot key.
                LocalizeUIComponents();

                // Unsent secure messages that the server sent through its API land here when
                // their window deletes them.
                Outlook.Items deletedItems = app.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderDeletedItems).Items;
                // Handler for deleted items. Keeping the collection in m_DeletedItems on the next
                // line keeps this subscription alive.
                deletedItems.ItemAdd += items_ItemAdd;
                m_DeletedItems.Add(deletedItems);

                // Outlook can start without a visible explorer, for example when it is automated,
                // so the first window may instead arrive through NewExplorer.
                Outlook.Explorer explorer = app.ActiveExplorer();
                if (explorer != null)
                {
                    AddExplorer(explorer);
                }

                // The wizard check runs last, once servers and accounts are loaded, because it
                // reads both.
                if (WizardShouldRun())
                {
                    WizardRun();
                }
            }
        }

        private void AddinModule_AddinFinalize(object sender, EventArgs e)
        {
            using (logger.LogMethod())
            {
                // MAPI is uninitialized only in a 32-bit process, where pointers are 4 bytes.
                if (Marshal.SizeOf(typeof(System.IntPtr)) != 8)
                {
                    // Called only in the 32-bit branch of the pointer-size check above.
                    AccountManager.MAPIUninitialize();
                }
                // The lists are cleared without calling any close method on the wrappers.
                m_InspectorWrappers.Clear();
                m_ExplorerWrappers.Clear();
                logger.Info("VMO is Ending");
            }
        }

        private void adxOutlookEvents_NewExplorer(object sender, object explorer)
        {
            using (logger.LogMethod())
            {
                // Every new explorer window goes through the duplicate-handle check in
                // AddExplorer.
                AddExplorer(explorer as Outlook.Explorer);
            }
        }

        private void adxOutlookEvents_NewInspector(object sender, object inspector, string folderName)
        {
            using (logger.LogMethod())
            {
                // Only mail items end up wrapped. AddInspector checks the item type.
                AddInspector(inspector as Outlook.Inspector);
            }
        }

        private void adxReadPlaybackDevice_OnAction(object sender, IRibbonControl Control, string selectedId, int selectedIndex)
        {
            // selectedIndex comes from this drop-down and is resolved against this same list.
            SetAudioDeviceFromRibbonSelection(adxReadPlaybackDevice, selectedIndex, AudioDeviceRole.Playback);
        }

        /// <summary>
        /// Handler for the NoTrap list. It passes its own drop-down, so the index is resolved
        /// against the shorter list without the phone entry.
        /// </summary>
        private void adxReadPlaybackDeviceUnity_OnAction(object sender, IRibbonControl Control, string selectedId, int selectedIndex)
        {
            SetAudioDeviceFromRibbonSelection(adxReadPlaybackDeviceNoTrap, selectedIndex, AudioDeviceRole.Playback);
        }

        private void adxComposePlaybackDevices_OnAction(object sender, IRibbonControl Control, string selectedId, int selectedIndex)
        {
            // With no visible audio pane the handler returns early. The ribbon keeps the new
            // choice, but the stored index does not change and no device is applied.
            AudioPane currentAudioPane = adxOlFormsAudioPane.GetCurrentForm(EmbeddedFormStates.Visible) as AudioPane;
            if (currentAudioPane == null)
                return;

            // The server of the message open in the visible pane decides which combinations are
            // allowed.
            ServerInfo server = currentAudioPane.GetAudioControl().Server.ServerInfo;

            // set our playback device
            string recordDeviceDesc = ((ADXRibbonItem)adxComposeRecordDevices.Items
                [adxComposeRecordDevices.SelectedItemIndex]).Caption;

            string recordDevice = AudioDeviceManager.DeviceByDisplayName(recordDeviceDesc, AudioDeviceRole.Compose).Name;

            string playbackDeviceDesc = ((ADXRibbonItem)adxComposePlaybackDevices.Items
                [selectedIndex]).Caption;

            string playbackDevice = AudioDeviceManager.DeviceByDisplayName(playbackDeviceDesc, AudioDeviceRole.Playback).Name;

            // Tells whether the current recording was made with local audio, which matters for the
            // phone playback rule below.
            bool locallyRecorded = currentAudioPane.GetAudioControl().RecordedWithLocalAudio;
            AudioMode mode = server.AudioMode;

            // A device counts as the phone only when its internal name is exactly "Telephone". The
            // server decides whether the record and playback pair is allowed.
            if (server.CheckRecordPlaybackCombination(recordDevice == VMOMessageProperties.TELEPHONE, playbackDevice == VMOMessageProperties.TELEPHONE))
            {
                // Even when the pair is allowed, audio recorded locally in upload mode cannot be
                // played back through the phone. The ribbon is reverted to the last accepted
                // index.
                if (locallyRecorded && mode == AudioMode.FullMixAndMatch && playbackDevice == VMOMessageProperties.TELEPHONE)
                {
                    // If they've recorded with local audio and are trying to upload it, they can't go to Phone for playback
                    LanguageUtils.ShowLocalized("PlaybackDeviceCannotBeSetToPhoneToPlaybackLocalAudio");
                    // Restoring the stored index keeps the ribbon in step with what was actually
                    // applied. The stored index changes only when a selection succeeds.
                    this.adxComposePlaybackDevices.SelectedItemIndex = m_selectedComposePlaybackDeviceIndex;
                    return;
                }
                else
                {
                    // Example: record set to Telephone and playback changed to a local speaker. If
                    // the server approves the pair (true, false), the device is applied and the
                    // stored index becomes selectedIndex.
                    SetAudioDeviceFromRibbonSelection(adxComposePlaybackDevices, selectedIndex, AudioDeviceRole.Playback);
                    m_selectedComposePlaybackDeviceIndex = selectedIndex;
                }
            }
            else
            {
                // Reached when the server rejects the pair, for example phone playback with a
                // local record device. The user sees a message and the ribbon reverts.
                LanguageUtils.ShowLocalized("PlaybackDeviceCannotBeSetToPhoneUnlessRecordDeviceIsPhone");
                this.adxComposePlaybackDevices.SelectedItemIndex = m_selectedComposePlaybackDeviceIndex;
            }
        }

        private void adxComposeRecordDevices_OnAction(object sender, IRibbonControl Control, string selectedId, int selectedIndex)
        {
            AudioPane currentAudioPane = adxOlFormsAudioPane.GetCurrentForm(EmbeddedFormStates.Visible) as AudioPane;
            if (currentAudioPane == null)
                return;

            // As in the playback handler, the server of the visible pane's message judges the
            // pair. Here the record side comes from selectedIndex and the playback side from the
            // current ribbon selection.
            ServerInfo server = currentAudioPane.GetAudioControl().Server.ServerInfo;

            // set our record device
            string recordDeviceDesc = ((ADXRibbonItem)adxComposeRecordDevices.Items
                [selectedIndex]).Caption;

            string recordDevice = AudioDeviceManager.DeviceByDisplayName(recordDeviceDesc, AudioDeviceRole.Compose).Name;

            string playbackDeviceDesc = ((ADXRibbonItem)adxComposePlaybackDevices.Items
                [adxComposePlaybackDevices.SelectedItemIndex]).Caption;

            string playbackDevice = AudioDeviceManager.DeviceByDisplayName(playbackDeviceDesc, AudioDeviceRole.Playback).Name;

            // Unlike the playback handler, there is no extra local-recording rule. Server approval
            // alone decides whether the record change is applied.
            if (server.CheckRecordPlaybackCombination(recordDevice == VMOMessageProperties.TELEPHONE, playbackDevice == VMOMessageProperties.TELEPHONE))
            {
                SetAudioDeviceFromRibbonSelection(adxComposeRecordDevices, selectedIndex, AudioDeviceRole.Compose);
                m_selectedComposeRecordDeviceIndex = selectedIndex;
            }
            else
            {
                LanguageUtils.ShowLocalized("IfPlaybackDeviceIsPhoneRecordDeviceMustBePhone");
                // Reverts to the last accepted record index, so the ribbon matches the device
                // actually in use.
                this.adxComposeRecordDevices.SelectedItemIndex = m_selectedComposeRecordDeviceIndex;
            }

        }

        private void adxRibbonHelpAboutButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            ShowAboutDialog();
        }

        private void AddinModule_OnRibbonLoaded(object sender, IRibbonUI ribbon)
        {
            // Ribbon loaded events can fire once per ribbon. The flag makes the device lists load
            // only on the first one.
            if (!m_RibbonsInitialized)
            {
                m_RibbonsInitialized = true;
                // The first ribbon load fills the device lists. Any later OnRibbonLoaded call
                // skips this step.
                LoadAudioDevices();
            }
        }

        private void adxRibbonConvertMessageButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            using (logger.LogMethod())
            {
                // Without an active inspector wrapper the click changes nothing beyond the
                // toggle's own state.
                InspectorWrapper wrapper = InspectorWrapper.ActiveInspector;
                if (wrapper != null)
                {
                    // are we marking as viewmail?
                    if (!adxButtonVoiceMail.Pressed)
                    {
                        // we are demoting the voice message to not care about ViewMail at all
                        // if the user has recorded anything, we should NOT send that back to ViewMail as a voice message
                        // Verify this is the desired option and remove all viewmail properties.
                        Outlook.MailItem mailItem = null;
                        BaseServer server = null;
                        // Only mailItem is needed here, and only so it can be released in the
                        // finally block. That release runs even on the early return when the user
                        // answers No.
                        wrapper.GetOriginalItemAndServer(out mailItem, out server);
                        try
                        {
                            // Turning the toggle off warns the user only when audio has been
                            // recorded. Otherwise the message is demoted straight away.
                            if (wrapper.AudioControl.HasRecorded)
                            {
                                // users has already recorded, bad!!!
                                DialogResult res = LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString("DemoteAVoiceMessage"), LanguageUtils.GetSafeLocalizedString("DeleteRecording"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                                // Answering No keeps the message a voice message and leaves the
                                // recording in place, so the toggle is pressed again.
                                if (res == DialogResult.No)
                                {
                                    adxButtonVoiceMail.Pressed = true;
                                    return;
                                }

                                adxButtonVoiceMail.Pressed = false;
                            }
                        }
                        finally
                        {
                            ComUtil.ReleaseComObject(mailItem);
                        }
                    }
                    // The final toggle state decides the result. Pressed enables the voice
                    // message, and a release that was confirmed, or needed no confirmation,
                    // disables it.
                    wrapper.Enable_VoiceMessage(adxButtonVoiceMail.Pressed);
                }
            }
        }

        private void adxMarkSecure_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            OutlookApp.ActiveInspector();
            InspectorWrapper wrapper = InspectorWrapper.ActiveInspector;
            if (wrapper != null)
            {
                // Uses the control's Pressed property, which already holds the new toggle state
                // when OnClick runs.
                wrapper.MarkSecure_VoiceMessage(adxMarkSecure.Pressed);
            }
        }

        private void adxMarkPrivateButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            OutlookApp.ActiveInspector();
            InspectorWrapper wrapper = InspectorWrapper.ActiveInspector;
            // Same pattern as adxMarkSecure_OnClick. With no active wrapper the toggle changes but
            // the message does not.
            if (wrapper != null)
                wrapper.MarkPrivate_VoiceMessage(adxMarkPrivateButton.Pressed);
        }

        private void adxRibbonEmailLogsButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // The ribbon button and the classic menu item both end in ComposeLogFilesMailItem.
            ComposeLogFilesMailItem();
        }

        private void ComposeLogFilesMailItem()
        {
            // first zip up the log files
            string output = NLogger.archiveLogFiles();

            // now send it along, preferably through a standard mechanism
            // Mail compose
            Outlook.Application Application;
            Outlook.MailItem item = null;

            // our own Outlook object
            Application = OutlookApp.Application;
            // A new mail item is created through the host application, so it opens in the user's
            // default account and profile.
            item = (Outlook.MailItem)Application.CreateItem(Outlook.OlItemType.olMailItem);
            // Position Count + 1 appends the archive after any attachments already on the item.
            item.Attachments.Add(output, Outlook.OlAttachmentType.olByValue, item.Attachments.Count + 1, "LogFiles.zip");
            item.Subject = LanguageUtils.GetSafeLocalizedString("ViewMailLogFiles");
            item.Body = LanguageUtils.GetSafeLocalizedString("ZipFilesBodyText");
            // Display(false) is non-modal and returns at once, so the code continues to the file
            // delete while the window stays open.
            item.Display(false);
            // The zip is deleted right after attaching. This relies on Add having already copied
            // the file into the item, because the attachment is by value.
            System.IO.File.Delete(output);
        }

        private void adxRibbonOptionsButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // OPTION DIALOG
            using (RibbonOptions dlginst = new RibbonOptions())
            {
                // Modal. Disposal by the using block happens only after the dialog closes.
                dlginst.ShowDialog();
            }

        }
        #region Context Menu Handlers
        private void adxCommandBarEmailLogsButton_Click(object sender)
        {
            // Same behavior as the ribbon Email Log Files button.
            ComposeLogFilesMailItem();
        }

        private void adxCommandBarAboutButton_Click(object sender)
        {
            ShowAboutDialog();
        }

        private static void ShowAboutDialog()
        {
            // Shown non-modally and not disposed here, so each click opens a separate window.
            VmoHelpAbout dlg = new VmoHelpAbout();
            dlg.Show();
        }
        #endregion
        private void NewVoiceMessageCommandBarButton_Click(object sender)
        {
            // Also reached through the keyboard shortcut, whose Action is wired to this handler.
            createNewVoiceMessage();
        }

        private void adxNewVoiceMessageRibbonButton_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Same path as the menu item and the shortcut.
            createNewVoiceMessage();
        }

        private void createNewVoiceMessage()
        {
            Outlook.MailItem item = null;
            Outlook.Application Application = OutlookApp.Application;
            BaseServer server = null;

            // Matching by store is done only from Outlook 2007 onward. Older versions go straight
            // to the default server.
            if (OutlookInfo.GreaterThanOrEqual(OutlookVersion.OK2007))
            {
                Outlook.Explorer explorer = Application.ActiveExplorer();
                // The folder being viewed decides the store. Its StoreID is compared with each
                // server account's delivery store.
                Outlook.MAPIFolder f = explorer.CurrentFolder;
                // StoreID is read late-bound, so this works even where the interop type does not
                // expose it.
                string activeStore = f.GetType().InvokeMember("StoreID", System.Reflection.BindingFlags.GetProperty, null, f, null) as String;

                foreach (BaseServer s in Servers.Instance.ServerList)
                {
                    if (s.SupportsRecording())
                    {
                        // DeliveryStore is read late-bound on the account object. Servers whose
                        // account has no delivery store are skipped.
                        object deliveryStore = s.AccountObject.GetType().InvokeMember("DeliveryStore", BindingFlags.GetProperty, null, s.AccountObject, null);
                        if (deliveryStore != null)
                        {
                            try
                            {
                                string storeID = deliveryStore.GetType().InvokeMember("StoreID", System.Reflection.BindingFlags.GetProperty, null, deliveryStore, null) as String;

                                // The server chosen is the first recording-capable one whose
                                // delivery store matches the folder being viewed. An empty StoreID
                                // never matches.
                                if (!String.IsNullOrEmpty(storeID) && storeID == activeStore)
                                {
                                    server = s;
                                    break;
                                }

                            }
                            finally
                            {
                                // The store object is released on every path, including the match
                                // that breaks out of the loop.
                                ComUtil.ReleaseComObject(deliveryStore);
                            }
                        }

                    }
                }
            }

            // Outlook 2003, or a store with no match, falls back to the default server. With no
            // server at all nothing is created.
            if (server == null) // if we didn't find the server by delivery store then we pick the default.
                server = Servers.Instance.Default();
            if (server == null)
                return;

            // The Outlook 2003 account check comes before the connection check. When it applies,
            // the user gets only the warning and no item is created.
            if (Servers.IsThisTheBadOutlook2003EmailAccountSituation())
            {
                Servers.WarnAboutBadOutlook2003EmailAccountSituation();
            }
            else
            if (!(server.CheckForBadConnectionState(true)))
            {
                // The connection check must pass before the server is asked to build the item. A
                // null result shows nothing and leaves the flag unset.
                item= server.CreateNewVoiceMessage(OutlookApp);
                if (item != null)
                {
                    // The flag is set before Display, because Display raises NewInspector and
                    // AddInspector reads the flag there.
                    this.m_NextMessageIsANewVoiceMessage = true;

                    item.Display(false);
                    // Releases only the add-in's reference. Display has already opened the window.
                    ComUtil.ReleaseComObject(item);
                }
          }
        }

        /// <summary>
        /// Updates UI with localized strings.
        /// </summary>
        private void LocalizeUIComponents()
        {
            // Ribbons
            adxRibbonOptionsButton.Caption = LanguageUtils.GetSafeLocalizedString("Settings");
            // Replaces the captions from InitializeComponent with localized strings. Every later
            // assignment to the same property wins.
            adxRibbonCompose.Caption = LanguageUtils.GetSafeLocalizedString("Message");
            adxRibbonComposeVoiceMessageGroup.Caption = LanguageUtils.GetSafeLocalizedString("ViewMail");
            adxButtonVoiceMail.Caption = LanguageUtils.GetSafeLocalizedString("VoiceMessage");
            adxRibbonGroup2.Caption = LanguageUtils.GetSafeLocalizedString("VoiceMessagePlayback");
            adxRibbonDropDown3.Caption = LanguageUtils.GetSafeLocalizedString("PlaybackDevice");

            adxRibbonVMOTab.Caption = LanguageUtils.GetSafeLocalizedString("ViewMail");
            adxRibbonGroup4.Caption = LanguageUtils.GetSafeLocalizedString("Help");
            adxRibbonEmailLogsButton.Caption = LanguageUtils.GetSafeLocalizedString("EmailLogFiles");
            adxButtonWizard.Caption = LanguageUtils.GetSafeLocalizedString("WizardName");
            adxRibbonHelpAboutButton.Caption = LanguageUtils.GetSafeLocalizedString("AboutCalranexViewMail");

            adxRibbonComposeDevices.Caption = LanguageUtils.GetSafeLocalizedString("ViewMail");
            adxRibbonGroup1.Caption = LanguageUtils.GetSafeLocalizedString("AudioDevices");
            adxComposePlaybackDevices.Caption = LanguageUtils.GetSafeLocalizedString("Playback");
            adxComposeRecordDevices.Caption = LanguageUtils.GetSafeLocalizedString("Recording");

            adxRibbonRead.Caption = LanguageUtils.GetSafeLocalizedString("ViewMail");
            adxRibbonGroup3.Caption = LanguageUtils.GetSafeLocalizedString("AudioDevices");
            adxReadPlaybackDevice.Caption = LanguageUtils.GetSafeLocalizedString("Playback");

            // copy for new tabs/groups...
            adxRibbonReadNoTrap.Caption = LanguageUtils.GetSafeLocalizedString("ViewMail");
            adxRibbonGroupReadNoTrap.Caption = LanguageUtils.GetSafeLocalizedString("AudioDevices");
            adxReadPlaybackDeviceNoTrap.Caption = LanguageUtils.GetSafeLocalizedString("Playback");

            // Context menus
            adxCommandBarVMOPopup.Caption = LanguageUtils.GetSafeLocalizedString("ViewMail");
            adxCommandBarPopup1.Caption = LanguageUtils.GetSafeLocalizedString("CalranexViewMailForOutlook");
            adxCommandBarEmailLogFilesButton.Caption = LanguageUtils.GetSafeLocalizedString("EmailLogFilesMenu");
            this.adxCommandBarWizard.Caption = LanguageUtils.GetSafeLocalizedString("FirstTimeWizardMenu");
            adxCommandBarAboutButton.Caption = LanguageUtils.GetSafeLocalizedString("AboutCalranexViewMail");
            NewVoiceMessageCommandBarButton.Caption = LanguageUtils.GetSafeLocalizedString("VoiceMessage");

            // new tabs
            adxRibbonGroupNewVoiceMessage.Caption = LanguageUtils.GetSafeLocalizedString("ViewMail");
            adxNewVoiceMessageRibbonButton.Caption = LanguageUtils.GetSafeLocalizedString("NewVoiceMessage");

            // string resources (that don't appear in the UI)
            base.PageTitle = LanguageUtils.GetSafeLocalizedString("ViewMail");
            adxMarkSecure.Caption = LanguageUtils.GetSafeLocalizedString("MarkSecure");
            adxMarkPrivateButton.Caption = LanguageUtils.GetSafeLocalizedString("MarkPrivate");
            adxRibbonMessageOptions.Caption = LanguageUtils.GetSafeLocalizedString("Options");
            adxMarkPrivateOL2003Toolbar.Caption = LanguageUtils.GetSafeLocalizedString("MarkPrivate");
            adxMarkPrivateOL2003ViewMailMenu.Caption = LanguageUtils.GetSafeLocalizedString("MarkPrivateMenu");
            adxMarkSecureOL2003Toolbar.Caption = LanguageUtils.GetSafeLocalizedString("MarkSecure");
            adxMarkSecureOL2003ViewMailMenu.Caption = LanguageUtils.GetSafeLocalizedString("MarkSecureMenu");
            adxOL2003InspectorViewMailMenu.Caption = LanguageUtils.GetSafeLocalizedString("ViewMailMenu");
            // The classic toolbar's name is localized as well, so the name shown in Outlook
            // follows the UI language.
            adxOL2003InspectorToolbar.CommandBarName = LanguageUtils.GetSafeLocalizedString("ViewMail");

            // tooltips
            this.adxButtonVoiceMail.ScreenTip = LanguageUtils.GetSafeLocalizedString("VoiceMessage");
            this.adxButtonVoiceMail.SuperTip = LanguageUtils.GetSafeLocalizedString("CreateVoiceMessageTip");

            this.adxMarkSecure.ScreenTip = LanguageUtils.GetSafeLocalizedString("MarkSecure");
            this.adxMarkSecure.SuperTip = LanguageUtils.GetSafeLocalizedString("MarkVoiceMessageSecure");

            this.adxRibbonOptionsButton.ScreenTip = LanguageUtils.GetSafeLocalizedString("Settings");
            this.adxRibbonOptionsButton.SuperTip = LanguageUtils.GetSafeLocalizedString("OptionSettingsTip");

            this.adxRibbonEmailLogsButton.ScreenTip = LanguageUtils.GetSafeLocalizedString("ViewMailLogFiles");
            this.adxRibbonEmailLogsButton.SuperTip = LanguageUtils.GetSafeLocalizedString("EmailViewMailLogFilesTip");

            this.adxMarkPrivateButton.ScreenTip = LanguageUtils.GetSafeLocalizedString("MarkVoiceMessagePrivate");

            this.adxButtonWizard.ScreenTip = LanguageUtils.GetSafeLocalizedString("RunFirstTimeWizard");
            this.adxButtonWizard.SuperTip = LanguageUtils.GetSafeLocalizedString("RunFirstTimeWizardTip");

            this.adxRibbonHelpAboutButton.ScreenTip = LanguageUtils.GetSafeLocalizedString("AboutCalranexViewMail");
            this.adxRibbonHelpAboutButton.SuperTip = LanguageUtils.GetSafeLocalizedString("AboutCalranexViewMailTip");

            this.adxComposePlaybackDevices.ScreenTip = LanguageUtils.GetSafeLocalizedString("PlaybackDevice");
            this.adxComposePlaybackDevices.SuperTip = LanguageUtils.GetSafeLocalizedString("SelectPlaybackAudioDevice");
            this.adxComposeRecordDevices.ScreenTip = LanguageUtils.GetSafeLocalizedString("RecordDevice");
            this.adxComposeRecordDevices.SuperTip = LanguageUtils.GetSafeLocalizedString("SelectRecordingAudioDevice");

            this.adxReadPlaybackDevice.ScreenTip = LanguageUtils.GetSafeLocalizedString("PlaybackDevice");
            this.adxReadPlaybackDevice.SuperTip = LanguageUtils.GetSafeLocalizedString("SelectPlaybackAudioDevice");

            // tooltips for copy, new commantabs/groups
            this.adxReadPlaybackDeviceNoTrap.ScreenTip = LanguageUtils.GetSafeLocalizedString("PlaybackDevice");
            this.adxReadPlaybackDeviceNoTrap.SuperTip = LanguageUtils.GetSafeLocalizedString("SelectPlaybackAudioDevice");

            this.adxNewVoiceMessageRibbonButton.ScreenTip = LanguageUtils.GetSafeLocalizedString("CreateNewVoiceMessage");

            // Replaces the ScreenTip assigned to this button a few lines earlier, so this later
            // value is the one shown.
            this.adxMarkPrivateButton.ScreenTip = LanguageUtils.GetSafeLocalizedString("MarkPrivate");
            this.adxMarkPrivateButton.SuperTip = LanguageUtils.GetSafeLocalizedString("SelectMarkPrivate");
            this.adxMarkPrivateOL2003Toolbar.TooltipText = LanguageUtils.GetSafeLocalizedString("SelectMarkPrivate");
            this.adxMarkSecureOL2003Toolbar.TooltipText = LanguageUtils.GetSafeLocalizedString("MarkVoiceMessageSecure");

            // The same hot-key text goes to the menu item and to the shortcut object, so both show
            // and use the same key.
            String hotKeyValue = GetVoiceMailHotKey();

            this.NewVoiceMessageCommandBarButton.ShortcutText = hotKeyValue;
            this.adxNewVoiceMessageKeyboardShortcut.ShortcutText = hotKeyValue;
            // SizeString sets drop-down width. Using the longest playback name keeps any playback
            // entry from being cut off. The record list reuses the playback name.
            String longestDeviceName = GetLongestPlaybackDeviceName();
            this.adxComposePlaybackDevices.SizeString = longestDeviceName;
            this.adxComposeRecordDevices.SizeString = longestDeviceName;
            this.adxReadPlaybackDevice.SizeString = longestDeviceName;
            this.adxReadPlaybackDeviceNoTrap.SizeString = longestDeviceName;

            // Read from the registered Outlook executable. A result of 0 leaves the tab IdMso at
            // its designer value.
            int outlookMajorVersion = GetOutlookVersionfromreg();
            // For Outlook major versions 14, 15 and 16 the new-voice-message group is placed on
            // the TabMail tab.
            if (outlookMajorVersion == 14 || outlookMajorVersion == 15 || outlookMajorVersion == 16)
            {
                this.adxNewVoiceMessageRibbonTab.IdMso = "TabMail";
            }
        }

        private void adxRibbonGroupNewVoiceMessage_PropertyChanging(object sender, ADXRibbonPropertyChangingEventArgs e)
        {
            // if we do not have a server to record, then do not show the group at all
            if (e.PropertyType == ADXRibbonControlPropertyType.ribcptVisible)
            {
                // Before Servers is created, SafeInstance is null and the group is hidden.
                Servers servers = Servers.SafeInstance;
                if (servers != null)
                {
                    // If servers exist but there is no default, e.Value is left as it came in, so
                    // the group keeps its proposed visibility.
                    BaseServer server = Servers.SafeInstance.Default();
                    if (server != null)
                        e.Value = server.SupportsRecording();
                }
                else
                {
                    e.Value = false;
                }
            }
        }

        private void adxButtonWizard_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            // Runs the wizard without calling WizardShouldRun, so the user can run it again even
            // after HasRun has been written.
            WizardRun();
        }

        private void adxCommandBarWizard_Click(object sender)
        {
            // Classic menu counterpart of the ribbon wizard button. It also skips the
            // WizardShouldRun checks.
            WizardRun();
        }
        #region Error Event Handlers
        private void AddinModule_OnError(ADXErrorEventArgs e)
        {
            using (logger.LogMethod())
            {
                // The exception inside the event arguments is logged in full, with its stack,
                // before Add-in Express decides what to do.
                logger.ErrorException("ADX caught an exception", e.ADXError);
                // The error is logged but not marked handled, so Add-in Express still applies its
                // own handling.
                e.Handled = false;
            }
        }

        private void adxOutlookEvents_ItemContextMenuDisplay(object sender, object commandBar, object target)
        {
            using (logger.LogMethod())
            {
                try
                {
                    // Context menus whose target is not a selection, or an empty selection, are
                    // ignored.
                    Outlook.Selection selection = target as Outlook.Selection;
                    if ((selection != null) && (selection.Count > 0))
                    {
                        // Only the first item of the selection is tracked. Non-mail items are
                        // skipped and the reference is always released.
                        Outlook.MailItem mail = selection.Item(1) as Outlook.MailItem;
                        try
                        {
                            if (mail != null)
                            {
                                // The item is recorded against the explorer the wrapper class
                                // reports as active, not against the explorer passed to the event.
                                VMOLibrary.ItemTracker.ItemTracking.AddMailItem(mail, ExplorerWrapperBase.ActiveExplorer);
                            }
                        }
                        finally
                        {
                            if (mail != null)
                                ComUtil.ReleaseComObject(mail);
                        }
                    }
                }
                catch (System.Exception e)
                {
                    logger.InfoException("Exception while right-clicking; not a problem - expected to occur in some circumstances", e);
                }
            }
        }
        #endregion

        private void adxOutlookEvents_ExplorerSelectionChange(object sender, object explorer)
        {
            Outlook.Explorer outlookExplorer = explorer as Outlook.Explorer;
            if (outlookExplorer != null)
            {
                // A lookup by window handle, because Outlook can pass an Explorer object that
                // differs from the wrapped one for the same window.
                ExplorerWrapperBase wrapper = FindExplorer(outlookExplorer);
                if (wrapper != null)
                    wrapper.Explorer_SelectionChange(false);
            }
        }

        private void adxOutlookEvents_ExplorerClose(object sender, object explorer)
        {
            Outlook.Explorer outlookExplorer = explorer as Outlook.Explorer;
            if (outlookExplorer != null)
            {
                // Closing is left to the wrapper. This handler does not remove it from
                // m_ExplorerWrappers.
                ExplorerWrapperBase wrapper = FindExplorer(outlookExplorer);
                if (wrapper != null)
                    wrapper.ExplorerWrapperBase_Close();
            }
        }
        public static string GetVoiceMailHotKey()
        {
            // CreateSubKey opens or creates the key, so a first run returns an empty value instead
            // of failing. The value name is the same as the subkey name.
            RegistryKey key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\VoiceMailHotKey");
            // Returns a trimmed hot-key string. It is empty when nothing is configured, and that
            // empty value is then applied as the shortcut text.
            String value = (String)key.GetValue("VoiceMailHotKey", "");
            // The cast expects a string value. A value stored with another registry type raises
            // InvalidCastException.
            key.Close();
            return value.Trim();
        }
        #region "Helper Functions"
        private String GetLongestPlaybackDeviceName()
        {
            // Example: "Speakers" and then "Headset Earphone" gives "Headset Earphone". The strict
            // less-than keeps the first of two names of equal length.
            String longestDeviceName = string.Empty;
            // Picks the longest playback display name so every drop-down is wide enough for any
            // entry. With no devices the result is an empty string.
            foreach (VMOLibrary.Audio.VMOAudioDevice device in VMOLibrary.Audio.AudioDeviceManager.PlaybackDevices())
            {
                if (String.IsNullOrEmpty(longestDeviceName))
                {
                    longestDeviceName = device.DisplayName;
                }
                else if (longestDeviceName.Length < device.DisplayName.Length)
                {
                    longestDeviceName = device.DisplayName;
                }
            }
            return longestDeviceName;
        }
        #endregion

        private void AddinModule_OnRibbonBeforeLoad(object sender, ADXRibbonBeforeLoadEventArgs e)
        {
            // Rewrites the ribbon XML before Office loads it so every tab that would ask a
            // getVisible callback is declared always visible. The string must match the generated
            // attribute exactly, including quoting and spacing, or the replace silently does
            // nothing.
            e.Xml = e.Xml.Replace("tab getVisible=\"getVisible_Callback\"", "tab visible=\"true\"");
        }

        private int GetOutlookVersionfromreg()
        {
            String output = String.Empty;
                int outlookversion = 0;
            // The current user's App Paths entry is tried first, and the machine-wide entry below
            // is tried only if that gives nothing.
            RegistryKey key = Microsoft.Win32.Registry.CurrentUser;
            try
            {
                //Open the user key folder path in Microsoft class folder under root and check for the version information
                key = key.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\Outlook.exe", false);
                    if (key != null)
                        output = key.GetValue(String.Empty).ToString();
            }
            catch
            {
            }
            if (key != null)
                key.Close();

            // The key variable is reused for the machine hive, and the current-user handle has
            // already been closed above.
            key = Microsoft.Win32.Registry.LocalMachine;
            // Only an empty or missing current-user path falls through to the machine-wide lookup.
            if (String.IsNullOrEmpty(output))
            {
                try
                {
                    //Open the machine key folder path and check for the version information
                    key = key.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\App Paths\Outlook.exe", false);
                    if (key != null)
                        output = key.GetValue(String.Empty).ToString();
                }
                catch
                {
                }
            }
            if (key != null)
                key.Close();

            // File.Exists is false for an empty path, so when neither hive gives a path the method
            // returns 0.
            if (System.IO.File.Exists(output))
            {
                try
                {
                    //Get the version information of the outlook.exe
                    FileVersionInfo mypInfo = FileVersionInfo.GetVersionInfo(output);
                    // Returns the major file version, for example 16 for Outlook 16.x. It returns
                    // 0 if no path was found or the version could not be read.
                    outlookversion = mypInfo.FileMajorPart;
                }
                catch
                {
                }
            }
            return outlookversion;
        }

        /// <summary>
        /// Set before the handler returns, so the forms manager takes the error as dealt with.
        /// </summary>
        private void adxOlFormsManager1_OnError(object sender, AddinExpress.OL.ErrorEventArgs args)
        {
            // Forms-manager errors are marked handled and not logged.
            args.Handled = true;
        }
        private bool bcheckPwdDec()
        {
            // When the shared flag is set, the profile's "Servers" subtree is deleted and the
            // account's server is removed. The flag is reset in finally, so this happens once per
            // setting even if the lookup throws.
            if (VMOLibrary.Servers.BaseServer.bchkpwd == true)
            {
                // Opens or creates the profile's key, so the subkey listing below always has a key
                // to read.
                RegistryKey myKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\Profiles\\" + VMOLibrary.Servers.Servers.Instance.ProfileName);
                try
                {
                    string[] names = myKey.GetSubKeyNames();
                    // The match is case-sensitive, because String.Equals compares ordinally, so
                    // only a subkey named exactly "Servers" is deleted.
                    var result = (from key in names where key.Equals("Servers") select key).FirstOrDefault();

                    if (!String.IsNullOrEmpty(result))
                    {
                        myKey.DeleteSubKeyTree("Servers");
                        myKey.Flush();
                    }
                }
                catch (ArgumentNullException e)
                {
                    logger.DebugException("RemoveServerByAccount: Argument passed to find subkey is null!!", e);
                }
                finally
                {
                    myKey.Close();
                    VMOLibrary.Servers.BaseServer.bchkpwd = false;
                }
                // Runs whether or not the "Servers" subkey existed, so the in-memory server list
                // is updated even when the registry has nothing to delete.
                VMOLibrary.Servers.Servers.Instance.RemoveServerByAccount(VMOLibrary.Servers.BaseServer.szaccountname);
                // Returning true makes WizardShouldRun skip every other check and return true.
                return true;
            }
            return false;
        }
    #endregion
    }
}
