/*
 * A Windows Forms user control that records, plays, pauses, seeks and changes the volume and speed
 * of voice audio for an Outlook mail item, working through an AudioManager and a BaseServer.
 * Initialize must run first. It stores the mail item handler and server, builds a fresh
 * AudioManager, subscribes AudioEventHandler and sets up the buttons for a sent message (playback)
 * or an unsent one (compose). Button clicks start work on the manager, which reports back through
 * AudioEventHandler; that handler swaps buttons, runs 100 ms display timers, attaches finished
 * recordings to the message and restarts playback after a speed or seek change. Flags such as
 * playing, recording, Pause, hasRecorded and hasErrors carry state between clicks and events, and
 * StateHasChanged tells subscribers when recording or playback starts or ends.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Threading;
using VMOLibrary.Utils;
using VMOLibrary.Properties;
using VMOLibrary.Logger;

using VMOLibrary.Audio;
using VMOLibrary.Servers;
using VMOLibrary.ItemTracker;
using VMOLibrary.Exceptions;

using Outlook = Microsoft.Office.Interop.Outlook;
using Asynch = VMOLibrary.Asynch;
using Audio = VMOLibrary.Audio;

namespace VMOLibrary.TaskPanes
{
    /// <summary>
    /// Every mail item fetched through Message is a COM object, and the method that fetches it
    /// releases it in a finally block through ComUtil.ReleaseComObject; new code that reads Message
    /// should follow the same pattern.
    /// </summary>
    public class AudioControl : UserControl  
    { 
        /// <summary>
        /// Direction of the status panel animation: Out slides the panel right until it is fully in
        /// view, and In slides it left until it is entirely hidden past the left edge.
        /// </summary>
        private enum SlideDirection
        {
            In,
            Out,
        }

        #region Designer Fields

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Play and pause share one spot in PlayRecordPanel, and record and stop share another; the
        /// ControlsUpdate methods keep only one of each pair visible at a time.
        /// </summary>
        private PictureBox playBox;
        private PictureBox pauseBox;
        private PictureBox recordBox;
        private PictureBox stopBox;
        private Panel PlayRecordPanel;
        private Panel pnlStatus;
        private Label lblStatus;
        /// <summary>
        /// Ticks every 25 ms while the status panel is moving; timerAnimate_Tick switches it off
        /// once the panel reaches its end position.
        /// </summary>
        private System.Windows.Forms.Timer timerAnimate;
        /// <summary>
        /// Seek bar whose values are milliseconds of audio; its maximum is the message length, or
        /// 50 when no length is known.
        /// </summary>
        private gTrackBar.gTrackBar trackAudio;
        private Panel pnlCenter;
        private Label lblSpeed;
        private TextBox textMessageLength;
        private Button buttonVolume;
        private Button btnReduceSpeed;
        private Button btnIncreaseSpeed;
        private TableLayoutPanel tableLayoutPanel;
        /// <summary>
        /// Null until Initialize runs, and replaced on every later call. The click handlers call it
        /// directly, so Initialize must run before the audio buttons are used.
        /// </summary>
        private VMOLibrary.Audio.AudioManager audioManager;
        private ToolTip audioToolTip;

        #endregion
        
        private NLoggerEndPoint logger = NLogger.GetLoggerModule("AudioControl");
        // This timer will control time display
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
      
        //Fields
        private int length; 
        /// <summary>
        /// Set when playback starts, in PlayAudio or on the PLAYBACK_STARTED event, and cleared by
        /// pause or PLAYBACK_COMPLETE. It gates the position timer and decides whether a seek
        /// restarts the audio.
        /// </summary>
        private bool playing;
        /// <summary>
        /// True from a record click until the RECORDING_COMPLETE event arrives.
        /// </summary>
        private bool recording;
        private bool Pause;
        /// <summary>
        /// True after a recording completed with no error reported since; recordBox_Click then asks
        /// before overwriting it.
        /// </summary>
        private bool hasRecorded;
        /// <summary>
        /// Set by HandleAudioError and consumed by RECORDING_COMPLETE, which then treats that
        /// recording as not made.
        /// </summary>
        private bool hasErrors;
        /// <summary>
        /// Total length as m:ss, built by FormatTotalMessageLength and appended to the time text by
        /// updateTimeRecording.
        /// </summary>
        private String totalMessageLength = String.Empty;
        /// <summary>
        /// True between a press and a release on the seek bar, so the playback timer does not move
        /// the slider while the user drags it.
        /// </summary>
        private bool trackAudioMouseDown = false;

        /// <summary>
        /// Source of the bound mail item; null until Initialize, and MessageSafe returns null while
        /// it is.
        /// </summary>
        private VMOLibrary.ItemTracker.MailItemEventHandler m_MailItemHandler = null;
        
        /// <summary>
        /// Read from the item's Sent flag in Initialize; it picks playback mode (sent) or compose
        /// mode (unsent), both there and when playback completes.
        /// </summary>
        private bool messageSent = false;

        private BaseServer server;
        
        private SliderWindow volumeSlider;
        private Speed speed;
        /// <summary>
        /// Set when the speed changes during playback on a non-local device. PLAYBACK_COMPLETE
        /// clears it and starts playback again at the new speed.
        /// </summary>
        private bool speedHasChanged = false;
        /// <summary>
        /// Set by a seek during playback. PLAYBACK_COMPLETE clears it and starts playback again
        /// from the new position.
        /// </summary>
        private bool audioStartPositionHasChanged = false;
        /// <summary>
        /// The message's TRaP id from the server; Initialize returns it, and secure audio is
        /// fetched with it.
        /// </summary>
        private string m_trapMsgId = null;
        /// <summary>
        /// Set by Initialize to the message duration plus one minute, in milliseconds; for example,
        /// 30000 ms of audio gives 90000. Because it is static, every instance shares the value
        /// from the most recent Initialize.
        /// </summary>
        public static int time_out = 0;

        //Animation parameters
        private SlideDirection m_SlideDirection = SlideDirection.Out;
        /// <summary>
        /// Backing text for StatusText; an empty value means the panel is sliding away or hidden.
        /// </summary>
        private String m_StatusText = String.Empty;

        // Task panel event handler delegates and interface
        private EventHandler<EventArgs> stateHasChanged;
        public delegate void ChangeState(bool bShow);
        public ChangeState NotifyOfChangeState;
        /// <summary>
        /// True when the current audio came from a local device, or was already attached to an
        /// unsent message. playBox_Click then refuses playback by phone.
        /// </summary>
        private bool recordedWithLocalAudio = false;

        /// <summary>Constructor</summary>
        public AudioControl()
        {
            // InitializeComponent must run first because SetAudioToolTips uses the controls it
            // creates.
            InitializeComponent();
            
            // We can't get an easy tooltips for PictureBoxes in the designer.
            // Have to manually code their tooltip attributes here.
            audioToolTip = new ToolTip();
            SetAudioToolTips();
            
            // The volume slider window belongs to this control and starts at full volume. Its
            // changes go straight to audioManager.Volume through volumeSlider_ValueChanged.
            volumeSlider = new SliderWindow(this);
            volumeSlider.MaxValue = AudioManager.MAX_VOLUME;
            volumeSlider.MinValue = AudioManager.MIN_VOLUME;
            volumeSlider.Value = AudioManager.MAX_VOLUME;
            volumeSlider.ValueChanged += new EventHandler(volumeSlider_ValueChanged);

            // Park the status panel just past the left edge, so the first non-empty StatusText
            // slides it in from there.
            pnlStatus.Left = -pnlStatus.Width;
            pnlStatus.Top = 0;
         }

        #region Component Designer generated code

        /// <summary>
        /// Disposes the designer container, which owns timerAnimate. The display timer in the timer
        /// field is not created in that container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Four overlapping picture-box buttons are docked left, the seek bar sits
        /// in pnlCenter, and a five-column table docked right holds the time text, volume, slower,
        /// the speed label and faster. The control is fixed at 40 pixels high and 200 to 425 wide;
        /// stop and pause start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AudioControl));
            this.PlayRecordPanel = new Panel();
            this.stopBox = new PictureBox();
            this.recordBox = new PictureBox();
            this.playBox = new PictureBox();
            this.pauseBox = new PictureBox();
            this.pnlStatus = new Panel();
            this.lblStatus = new Label();
            this.timerAnimate = new System.Windows.Forms.Timer(this.components);
            this.trackAudio = new gTrackBar.gTrackBar();
            this.pnlCenter = new Panel();
            this.lblSpeed = new Label();
            this.textMessageLength = new TextBox();
            this.buttonVolume = new Button();
            this.btnReduceSpeed = new Button();
            this.btnIncreaseSpeed = new Button();
            this.tableLayoutPanel = new TableLayoutPanel();
            this.PlayRecordPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.stopBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.recordBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.playBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pauseBox)).BeginInit();
            this.pnlStatus.SuspendLayout();
            this.pnlCenter.SuspendLayout();
            this.tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // PlayRecordPanel
            // 
            this.PlayRecordPanel.Controls.Add(this.stopBox);
            this.PlayRecordPanel.Controls.Add(this.recordBox);
            this.PlayRecordPanel.Controls.Add(this.playBox);
            this.PlayRecordPanel.Controls.Add(this.pauseBox);
            this.PlayRecordPanel.Dock = DockStyle.Left;
            this.PlayRecordPanel.Location = new Point(0, 0);
            this.PlayRecordPanel.Name = "PlayRecordPanel";
            this.PlayRecordPanel.Size = new Size(68, 40);
            this.PlayRecordPanel.TabIndex = 19;
            // 
            // stopBox
            // 
            this.stopBox.AccessibleDescription = "Stop Audio";
            this.stopBox.AccessibleName = "Stop";
            this.stopBox.AccessibleRole = AccessibleRole.PushButton;
            this.stopBox.BackColor = Color.Transparent;
            this.stopBox.Cursor = Cursors.Hand;
            this.stopBox.Image = Resources.stop_default;
            this.stopBox.Location = new Point(3, 3);
            this.stopBox.Margin = new Padding(0);
            this.stopBox.Name = "stopBox";
            this.stopBox.Size = new Size(31, 34);
            this.stopBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.stopBox.TabIndex = 18;
            this.stopBox.TabStop = false;
            this.stopBox.Visible = false;
            this.stopBox.MouseLeave += new EventHandler(this.stopBox_MouseLeave);
            this.stopBox.Click += new EventHandler(this.stopBox_Click);
            this.stopBox.MouseHover += new EventHandler(this.stopBox_MouseHover);
            // 
            // recordBox
            // 
            this.recordBox.AccessibleDescription = "Record Audio";
            this.recordBox.AccessibleName = "Record";
            this.recordBox.AccessibleRole = AccessibleRole.PushButton;
            this.recordBox.BackColor = Color.Transparent;
            this.recordBox.Cursor = Cursors.Hand;
            this.recordBox.Image = Resources.record_default;
            this.recordBox.Location = new Point(2, 3);
            this.recordBox.Margin = new Padding(0);
            this.recordBox.Name = "recordBox";
            this.recordBox.Size = new Size(31, 34);
            this.recordBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.recordBox.TabIndex = 17;
            this.recordBox.TabStop = false;
            this.recordBox.MouseLeave += new EventHandler(this.recordBox_MouseLeave);
            this.recordBox.Click += new EventHandler(this.recordBox_Click);
            this.recordBox.MouseHover += new EventHandler(this.recordBox_MouseHover);
            // 
            // playBox
            // 
            this.playBox.AccessibleDescription = "Play Audio";
            this.playBox.AccessibleName = "Play";
            this.playBox.AccessibleRole = AccessibleRole.PushButton;
            this.playBox.BackColor = Color.Transparent;
            this.playBox.Cursor = Cursors.Hand;
            this.playBox.Image = Resources.play_default;
            this.playBox.InitialImage = null;
            this.playBox.Location = new Point(35, 3);
            this.playBox.Margin = new Padding(0);
            this.playBox.Name = "playBox";
            this.playBox.Size = new Size(31, 34);
            this.playBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.playBox.TabIndex = 15;
            this.playBox.TabStop = false;
            this.playBox.MouseLeave += new EventHandler(this.playBox_MouseLeave);
            this.playBox.Click += new EventHandler(this.playBox_Click);
            this.playBox.MouseHover += new EventHandler(this.playBox_MouseHover);
            // 
            // pauseBox
            // 
            this.pauseBox.AccessibleDescription = "Pause Audio";
            this.pauseBox.AccessibleName = "Pause";
            this.pauseBox.AccessibleRole = AccessibleRole.PushButton;
            this.pauseBox.BackColor = Color.Transparent;
            this.pauseBox.Cursor = Cursors.Hand;
            this.pauseBox.Image = Resources.pause_default;
            this.pauseBox.Location = new Point(35, 3);
            this.pauseBox.Margin = new Padding(0);
            this.pauseBox.Name = "pauseBox";
            this.pauseBox.Size = new Size(31, 34);
            this.pauseBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.pauseBox.TabIndex = 16;
            this.pauseBox.TabStop = false;
            this.pauseBox.Visible = false;
            this.pauseBox.MouseLeave += new EventHandler(this.pauseBox_MouseLeave);
            this.pauseBox.Click += new EventHandler(this.pauseBox_Click);
            this.pauseBox.MouseHover += new EventHandler(this.pauseBox_MouseHover);
            // 
            // pnlStatus
            // 
            this.pnlStatus.AutoSize = true;
            this.pnlStatus.BorderStyle = BorderStyle.FixedSingle;
            this.pnlStatus.Controls.Add(this.lblStatus);
            this.pnlStatus.Location = new Point(50, 8);
            this.pnlStatus.Name = "pnlStatus";
            this.pnlStatus.Size = new Size(112, 22);
            this.pnlStatus.TabIndex = 10;
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new Point(3, 3);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new Size(61, 13);
            this.lblStatus.TabIndex = 0;
            this.lblStatus.Text = "Status Text";
            // 
            // timerAnimate
            // 
            this.timerAnimate.Interval = 25;
            this.timerAnimate.Tick += new EventHandler(this.timerAnimate_Tick);
            // 
            // trackAudio
            // 
            this.trackAudio.AButColorA = Color.CornflowerBlue;
            this.trackAudio.AButColorB = Color.Lavender;
            this.trackAudio.AButColorBorder = Color.SteelBlue;
            this.trackAudio.AccessibleDescription = "Seek Audio";
            this.trackAudio.AccessibleName = "Seek Audio";
            this.trackAudio.AccessibleRole = AccessibleRole.ScrollBar;
            this.trackAudio.ArrowColorDown = Color.GhostWhite;
            this.trackAudio.ArrowColorHover = Color.DarkBlue;
            this.trackAudio.ArrowColorUp = Color.LightSteelBlue;
            this.trackAudio.BackColor = Color.Transparent;
            this.trackAudio.BorderColor = Color.Black;
            this.trackAudio.BorderShow = false;
            this.trackAudio.BrushDirection = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.trackAudio.BrushStyle = (gTrackBar.gTrackBar.eBrushStyle)1;
            this.trackAudio.ChangeLarge = 0;
            this.trackAudio.ChangeSmall = 0;
            this.trackAudio.ColorDown = Color.DodgerBlue;
            this.trackAudio.ColorDownBorder = Color.CornflowerBlue;
            this.trackAudio.ColorDownHiLt = Color.DarkGray;
            this.trackAudio.ColorHover = Color.DodgerBlue;
            this.trackAudio.ColorHoverBorder = Color.CornflowerBlue;
            this.trackAudio.ColorHoverHiLt = Color.White;
            this.trackAudio.ColorUp = Color.DodgerBlue;
            this.trackAudio.ColorUpBorder = Color.CornflowerBlue;
            this.trackAudio.ColorUpHiLt = Color.Gainsboro;
            this.trackAudio.Cursor = Cursors.Hand;
            this.trackAudio.FloatValue = false;
            this.trackAudio.FloatValueFont = new Font("Arial", 8F, FontStyle.Bold);
            this.trackAudio.FloatValueFontColor = Color.MediumBlue;
            this.trackAudio.Label = null;
            this.trackAudio.LabelAlighnment = StringAlignment.Center;
            this.trackAudio.LabelColor = Color.MediumBlue;
            this.trackAudio.LabelFont = new Font("Arial", 12F, FontStyle.Bold);
            this.trackAudio.LabelPadding = new Padding(3);
            this.trackAudio.LabelShow = false;
            this.trackAudio.Location = new Point(2, 11);
            this.trackAudio.Margin = new Padding(2, 3, 2, 3);
            this.trackAudio.MaxValue = 50;
            this.trackAudio.MinValue = 0;
            this.trackAudio.Name = "trackAudio";
            this.trackAudio.Orientation = Orientation.Horizontal;
            this.trackAudio.ShowFocus = false;
            this.trackAudio.Size = new Size(165, 18);
            this.trackAudio.SliderCapEnd = System.Drawing.Drawing2D.LineCap.Flat;
            this.trackAudio.SliderCapStart = System.Drawing.Drawing2D.LineCap.Flat;
            this.trackAudio.SliderColorHigh = Color.Gray;
            this.trackAudio.SliderColorLow = Color.DodgerBlue;
            this.trackAudio.SliderFocalPt = (PointF)resources.GetObject("trackAudio.SliderFocalPt");
            this.trackAudio.SliderHighlightPt = (PointF)resources.GetObject("trackAudio.SliderHighlightPt");
            this.trackAudio.SliderImage = null;
            this.trackAudio.SliderShape = (gTrackBar.gTrackBar.eShape)1;
            this.trackAudio.SliderSize = new Size(10, 5);
            this.trackAudio.SliderWidthHigh = 1;
            this.trackAudio.SliderWidthLow = 2;
            this.trackAudio.TabIndex = 9;
            this.trackAudio.TickColor = Color.DarkGray;
            this.trackAudio.TickInterval = 10;
            this.trackAudio.TickType = (gTrackBar.gTrackBar.eTickType)0;
            this.trackAudio.TickWidth = 5;
            this.trackAudio.UpDownAutoWidth = false;
            this.trackAudio.UpDownShow = false;
            this.trackAudio.UpDownWidth = 11;
            this.trackAudio.Value = 0;
            this.trackAudio.ValueBox = (gTrackBar.gTrackBar.eValueBox)0;
            this.trackAudio.ValueBoxBackColor = Color.White;
            this.trackAudio.ValueBoxBorder = Color.MediumBlue;
            this.trackAudio.ValueBoxFont = new Font("Arial", 8.25F);
            this.trackAudio.ValueBoxFontColor = Color.MediumBlue;
            this.trackAudio.ValueBoxShape = (gTrackBar.gTrackBar.eShape)1;
            this.trackAudio.ValueBoxSize = new Size(30, 20);
            this.trackAudio.ValueChanged += new gTrackBar.gTrackBar.ValueChangedEventHandler(this.trackAudio_ValueChanged);
            this.trackAudio.MouseDown += new MouseEventHandler(this.trackAudio_MouseDown);
            this.trackAudio.MouseHover += new EventHandler(this.trackAudio_MouseHover);
            this.trackAudio.MouseUp += new MouseEventHandler(this.trackAudio_MouseUp);
            this.trackAudio.MouseMove += new MouseEventHandler(this.trackAudio_MouseMove);
            // 
            // pnlCenter
            // 
            this.pnlCenter.Controls.Add(this.trackAudio);
            this.pnlCenter.Location = new Point(68, 0);
            this.pnlCenter.Name = "pnlCenter";
            this.pnlCenter.Size = new Size(169, 40);
            this.pnlCenter.TabIndex = 22;
            // 
            // lblSpeed
            // 
            this.lblSpeed.Anchor = AnchorStyles.Left;
            this.lblSpeed.AutoSize = true;
            this.lblSpeed.Location = new Point(121, 13);
            this.lblSpeed.Margin = new Padding(0);
            this.lblSpeed.Name = "lblSpeed";
            this.lblSpeed.Size = new Size(38, 13);
            this.lblSpeed.TabIndex = 16;
            this.lblSpeed.Text = "Speed";
            // 
            // textMessageLength
            // 
            this.textMessageLength.AccessibleName = "Message Length";
            this.textMessageLength.Anchor = AnchorStyles.Left;
            this.textMessageLength.BorderStyle = BorderStyle.None;
            this.textMessageLength.Cursor = Cursors.Default;
            this.textMessageLength.Location = new Point(3, 13);
            this.textMessageLength.Margin = new Padding(3, 3, 0, 3);
            this.textMessageLength.Name = "textMessageLength";
            this.textMessageLength.ReadOnly = true;
            this.textMessageLength.Size = new Size(64, 13);
            this.textMessageLength.TabIndex = 15;
            this.textMessageLength.TabStop = false;
            this.textMessageLength.Text = "0:00 / 0:00";
            this.textMessageLength.WordWrap = false;
            // 
            // buttonVolume
            // 
            this.buttonVolume.AccessibleName = "Volume";
            this.buttonVolume.Anchor = AnchorStyles.Left;
            this.buttonVolume.BackColor = Color.Transparent;
            this.buttonVolume.Cursor = Cursors.Hand;
            this.buttonVolume.FlatAppearance.BorderSize = 0;
            this.buttonVolume.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.buttonVolume.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.buttonVolume.FlatStyle = FlatStyle.Flat;
            this.buttonVolume.ForeColor = Color.Transparent;
            this.buttonVolume.Image = Resources.button_volume_6014_unmute;
            this.buttonVolume.Location = new Point(70, 8);
            this.buttonVolume.Name = "buttonVolume";
            this.buttonVolume.Size = new Size(24, 23);
            this.buttonVolume.TabIndex = 13;
            this.buttonVolume.UseVisualStyleBackColor = false;
            this.buttonVolume.Click += new EventHandler(this.buttonVolume_Click);
            // 
            // btnReduceSpeed
            // 
            this.btnReduceSpeed.AccessibleName = "Speed";
            this.btnReduceSpeed.Anchor = AnchorStyles.Left;
            this.btnReduceSpeed.BackColor = Color.Transparent;
            this.btnReduceSpeed.Cursor = Cursors.Hand;
            this.btnReduceSpeed.FlatAppearance.BorderSize = 0;
            this.btnReduceSpeed.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.btnReduceSpeed.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.btnReduceSpeed.FlatStyle = FlatStyle.Flat;
            this.btnReduceSpeed.ForeColor = Color.Transparent;
            this.btnReduceSpeed.Image = Resources.speed_left_default;
            this.btnReduceSpeed.Location = new Point(97, 8);
            this.btnReduceSpeed.Margin = new Padding(0);
            this.btnReduceSpeed.Name = "btnReduceSpeed";
            this.btnReduceSpeed.Size = new Size(24, 23);
            this.btnReduceSpeed.TabIndex = 17;
            this.btnReduceSpeed.TextImageRelation = TextImageRelation.ImageAboveText;
            this.btnReduceSpeed.UseVisualStyleBackColor = false;
            this.btnReduceSpeed.MouseLeave += new EventHandler(this.btnReduceSpeed_MouseLeave);
            this.btnReduceSpeed.Click += new EventHandler(this.btnReduceSpeed_Click);
            this.btnReduceSpeed.MouseHover += new EventHandler(this.btnReduceSpeed_MouseHover);
            // 
            // btnIncreaseSpeed
            // 
            this.btnIncreaseSpeed.AccessibleName = "Volume";
            this.btnIncreaseSpeed.Anchor = AnchorStyles.Left;
            this.btnIncreaseSpeed.BackColor = Color.Transparent;
            this.btnIncreaseSpeed.Cursor = Cursors.Hand;
            this.btnIncreaseSpeed.FlatAppearance.BorderSize = 0;
            this.btnIncreaseSpeed.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.btnIncreaseSpeed.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.btnIncreaseSpeed.FlatStyle = FlatStyle.Flat;
            this.btnIncreaseSpeed.ForeColor = Color.Transparent;
            this.btnIncreaseSpeed.Image = Resources.speed_right_default;
            this.btnIncreaseSpeed.Location = new Point(159, 8);
            this.btnIncreaseSpeed.Margin = new Padding(0);
            this.btnIncreaseSpeed.Name = "btnIncreaseSpeed";
            this.btnIncreaseSpeed.Size = new Size(24, 23);
            this.btnIncreaseSpeed.TabIndex = 18;
            this.btnIncreaseSpeed.TextImageRelation = TextImageRelation.ImageAboveText;
            this.btnIncreaseSpeed.UseVisualStyleBackColor = false;
            this.btnIncreaseSpeed.MouseLeave += new EventHandler(this.btnIncreaseSpeed_MouseLeave);
            this.btnIncreaseSpeed.Click += new EventHandler(this.btnIncreaseSpeed_Click);
            this.btnIncreaseSpeed.MouseHover += new EventHandler(this.btnIncreaseSpeed_MouseHover);
            // 
            // tableLayoutPanel
            // 
            this.tableLayoutPanel.AutoSize = true;
            this.tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel.ColumnCount = 5;
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel.Controls.Add(this.btnIncreaseSpeed, 4, 0);
            this.tableLayoutPanel.Controls.Add(this.btnReduceSpeed, 2, 0);
            this.tableLayoutPanel.Controls.Add(this.buttonVolume, 1, 0);
            this.tableLayoutPanel.Controls.Add(this.textMessageLength, 0, 0);
            this.tableLayoutPanel.Controls.Add(this.lblSpeed, 3, 0);
            this.tableLayoutPanel.Dock = DockStyle.Right;
            this.tableLayoutPanel.Location = new Point(242, 0);
            this.tableLayoutPanel.Name = "tableLayoutPanel";
            this.tableLayoutPanel.RowCount = 1;
            this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel.Size = new Size(183, 40);
            this.tableLayoutPanel.TabIndex = 24;
            // 
            // AudioControl
            // 
            this.AccessibleName = "The Audio Pane";
            this.AllowDrop = true;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel);
            this.Controls.Add(this.pnlCenter);
            this.Controls.Add(this.PlayRecordPanel);
            this.Controls.Add(this.pnlStatus);
            this.Margin = new Padding(0);
            this.MaximumSize = new Size(425, 40);
            this.MinimumSize = new Size(200, 40);
            this.Name = "AudioControl";
            this.Size = new Size(425, 40);
            this.Load += new EventHandler(this.AudioControl_Load);
            this.Resize += new EventHandler(this.AudioControl_Resize);
            this.PlayRecordPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.stopBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.recordBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.playBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pauseBox)).EndInit();
            this.pnlStatus.ResumeLayout(false);
            this.pnlStatus.PerformLayout();
            this.pnlCenter.ResumeLayout(false);
            this.tableLayoutPanel.ResumeLayout(false);
            this.tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Custom Code to Implement Hidden Status Message to the Left and to Animate Appearance & Disappearance

        /// <summary>"Status" property.  Text that appears at the bottom for showing long messages that may not fit on the StatusBar</summary>
        public String StatusText
        {
            get { return m_StatusText; }
            // Assigning the current value does nothing, so repeated identical status text does not
            // restart the animation.
            set 
            {
                if (value != m_StatusText)
                {
                    // Empty or null hides the panel. The label keeps its old text, so that text is
                    // what slides left out of sight.
                    if (String.IsNullOrEmpty(value)) // Setting the value to No Text results in the mesages sliding off to the left and disappearing
                    {
                        m_StatusText = "";
                        m_SlideDirection = SlideDirection.In;
                    }
                    else // Setting the value to something brings it into view 
                    {
                        m_StatusText = value;
                        m_SlideDirection = SlideDirection.Out;
                        
                        lblStatus.Text = value;
                        lblStatus.Invalidate();
                        // Starting from off-screen means new text always slides in from the left,
                        // even if the panel was already showing.
                        pnlStatus.Left = -pnlStatus.Width;  // Initially, the status text is entirely off to the left
                        // Brought in front of the button and seek panels so the sliding status
                        // covers them.
                        pnlStatus.BringToFront();
                    }                    
                 
                    // The same timer drives both directions; timerAnimate_Tick reads
                    // m_SlideDirection on every tick.
                    timerAnimate.Enabled = true;
                }
            }
        }

        #endregion

        #region Public Event
  
        /// <summary>This event is raised when the task pane's state has changed</summary>
        public event EventHandler<EventArgs> StateHasChanged
        {
            // Lock-free add. The handler is combined onto a snapshot and published with
            // CompareExchange; if another thread changed the field in the meantime, the exchange
            // returns that newer value and the loop retries with it.
            add
            {
                EventHandler<EventArgs> handlerCopy = stateHasChanged;
                EventHandler<EventArgs> prevVal;
                do
                {
                    prevVal = handlerCopy;
                    EventHandler<EventArgs> newVal = (EventHandler<EventArgs>)EventHandler<EventArgs>.Combine(prevVal, value);
                    handlerCopy = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref stateHasChanged, newVal, prevVal);
                }
                while (handlerCopy != prevVal);

            }
            // Lock-free remove, using the same snapshot and CompareExchange retry loop as add,
            // with Remove in place of Combine.
            remove
            {
                EventHandler<EventArgs> handlerCopy = stateHasChanged;
                EventHandler<EventArgs> prevVal;
                do 
                {
                    prevVal = handlerCopy;
                    EventHandler<EventArgs> newVal = (EventHandler<EventArgs>)EventHandler<EventArgs>.Remove(prevVal, value);
                    handlerCopy = Interlocked.CompareExchange<EventHandler<EventArgs>>(ref stateHasChanged, newVal, prevVal);
                } while (handlerCopy != prevVal);
            }
        }

        /// <summary>
        /// Null until Initialize has run.
        /// </summary>
        public VMOLibrary.Audio.AudioManager AudioManager
        {
            get
            {
                return audioManager;
            }
        }

        #endregion Public Event

        #region Public Properties

        /// <summary>
        /// Throws VMOAudioNotAvailable instead of returning null. Callers catch it to disable the
        /// buttons and show the localized text named by the exception message.
        /// </summary>
        public Outlook.MailItem Message
        {
            get
            {
                Outlook.MailItem msg = MessageSafe;
                if (msg == null)
                {
                    throw new VMOLibrary.Exceptions.VMOAudioNotAvailable("Audio control has no message to work with");
                }
                return msg;
            }
        }

        /// <summary>
        /// Asks the handler for the original item and discards the server it also returns. Null
        /// when no handler is bound.
        /// </summary>
        public Outlook.MailItem MessageSafe
        {
            get
            {
                if (m_MailItemHandler == null)
                {
                    return null;
                }
                else
                {
                    Outlook.MailItem mailItem = null;
                    BaseServer msgServer = null;
                    m_MailItemHandler.GetOriginalItemAndServer(out mailItem, out msgServer);
                    return mailItem;
                }
            }
        }

        /// <summary>
        /// The getter returns null before Initialize. The setter silently ignores null, devices
        /// that cannot play back, and calls made before an AudioManager exists.
        /// </summary>
        public VMOAudioDevice PlaybackDevice
        {
            get
            {
                if (audioManager == null)
                {
                    return null;
                }
                else
                {
                    return audioManager.AudioPlaybackDevice;
                }
            }
            set
            {
                if ((value != null) && value.SupportsPlayback && (audioManager != null))
                {
                    audioManager.AudioPlaybackDevice = value;
                }
            }
        }

        /// <summary>
        /// The getter returns null before Initialize. The setter silently ignores null, devices
        /// that cannot record, and calls made before an AudioManager exists.
        /// </summary>
        public VMOAudioDevice RecordDevice
        {
            get
            {
                if (audioManager == null)
                {
                    return null;
                }
                else
                {
                    return audioManager.AudioRecordDevice;
                }
            }
            set
            {
                if ((value != null) && value.SupportsRecording && (audioManager != null))
                {
                    audioManager.AudioRecordDevice = value;
                }
            }
        }


        #endregion Public Property

        /// <summary>
        /// Binds the control to a message and server, then returns m_trapMsgId. If the server is
        /// null, it returns an empty string. If Message throws before the id is read, the return is
        /// whatever an earlier call left in the field.
        /// </summary>
        public String Initialize(VMOLibrary.ItemTracker.MailItemEventHandler msghandler, BaseServer server)
        {
            using (logger.LogMethod())
            {
                // Hiding the status panel first clears any message left from the previously shown
                // item.
                this.StatusText = String.Empty;

                // A null server returns before the handler is stored, so the previous message and
                // manager stay bound.
                if (server == null)
                {
                    return String.Empty;  // Could not get server; nothing further to do here
                }

                m_MailItemHandler = msghandler;
                recordedWithLocalAudio = false;
                Outlook.MailItem mailItem = null;
                try
                {
                    mailItem = this.Message;

                    try
                    {
                        // A COM failure while reading Sent is logged and treats the message as
                        // unsent, that is, compose mode.
                        messageSent = mailItem.Sent;
                    }
                    catch (COMException ex)
                    {
                        logger.Info("Exception : " + ex);
                        messageSent = false;
                    }

                    // Set up the initial state of the audio device and controls
                    Pause = false;
                    this.server = server;
                    m_trapMsgId = server.GetTRaPMsgID(mailItem);

                    int duration = server.GetDuration(mailItem);

                    // Timeout budget of the audio duration plus 60 000 ms.
                    time_out = duration + 60 * 1000;

                    // The old manager is cleaned up before the new one replaces it. The new one
                    // gets the sent flag, TRaP id and duration.
                    if (audioManager != null)
                    {
                        audioManager.Cleanup();
                    }

                    audioManager = new VMOLibrary.Audio.AudioManager(server, messageSent, this, m_trapMsgId, duration);
                    if (audioManager == null)
                    {
                        logger.Error("audioManager is null");
                        return String.Empty;
                    }

                    // Every state change of the new manager now arrives at AudioEventHandler.
                    audioManager.AudioEvents += new EventHandler<VMOLibrary.Audio.AudioManager.AudioEventArgs>(AudioEventHandler);

                    // Reset the audio track
                    trackAudio.Value = 0;

                    // Sent messages open in playback mode: play enabled, stop shown but disabled,
                    // and record hidden.
                    if (messageSent)
                    {
                        //Play Message
                        PlayMessageAudioControlsUpdate();

                        FormatTotalMessageLength();
                        updateTimeRecording(0, false);  // Paint "0:00/x:xx" (x:xx = total length)                   
                    }
                    else
                    {
                        //New message; disable playback and recording until audio is loaded (if attached) or composed (if not attached)
                        trackAudio.Enabled = false;

                        // Loads any composed audio for the unsent message. This also sets length
                        // and the seek bar range through FormatTotalMessageLength.
                        LoadComposedAudio(mailItem);
                        // Audio already attached to a draft counts as local audio. Phone playback
                        // is refused for it, and the user can play it or record over it.
                        if (server.HasAudioAttached(mailItem))
                        {
                            recordedWithLocalAudio = true;
                            RecordingCompletedAudioControlsUpdate();

                            updateTimeRecording(0, false);  // Paint "0:00/x:xx" (x:xx = total length)
                        }
                        else
                        {
                            // With no audio yet, only record is offered and play is shown
                            // disabled.
                            NewMessageComposeAudioControlsUpdate();

                            updateTimeRecording(0, true); // Paint "0:00/0:00"
                        }
                    }

                    // Each bind resets volume to maximum and speed to normal, and enables both
                    // speed buttons.
                    volumeSlider.Value = AudioManager.MAX_VOLUME;
                    speed = Speed.NORMAL;
                    btnReduceSpeed.Enabled = true;
                    btnIncreaseSpeed.Enabled = true;

                }
                catch (VMOLibrary.Exceptions.VMOAudioNotAvailable ex)
                {
                    // VMOAudioNotAvailable, raised by Message when no item is bound, leaves all
                    // four audio buttons disabled and shows the localized text.
                    this.DisableAllInputControls();

                    LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString(ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    logger.ErrorException("Exception caught and handled. Exception message: {0}", ex.Message, ex);

                }
                finally
                {
                    if (mailItem != null)
                    {
                        ComUtil.ReleaseComObject(mailItem);
                    }
                }

                return m_trapMsgId;
            }

        }

        /// <summary>
        /// Clears the recorded flag and the time display, without touching the audio manager or the
        /// button layout.
        /// </summary>
        public void ResetUI()
        {
            hasRecorded = false;
            textMessageLength.Text = "0:00 / 0:00";
            trackAudio.Value = 0;
        }

        /// <summary>
        /// Runs every 100 ms during playback. Positions above the seek bar maximum are ignored.
        /// While the mouse is down on the bar, only the text is updated, so the user's drag keeps
        /// the slider.
        /// </summary>
        private void TimePlay_Tick(object sender, EventArgs e)
        {
            if (playing == true)
            {
                int currentPosition = audioManager.GetCurrentPosition();

                if (currentPosition <= trackAudio.MaxValue)
                {
                    if (!trackAudioMouseDown)
                    {
                        trackAudio.Value = currentPosition;
                    }

                    updateTimeRecording(currentPosition, false);
                }
            }
        }
        // This tick event will update the time display when recording
        private void TimeRecord_Tick(object sender, EventArgs e)
        {
            // Shows elapsed recording time; with isRecording true, updateTimeRecording prints it
            // on the right as 0:00 / m:ss.
            if (recording == true)
            {
                int currentPosition = audioManager.GetCurrentPosition();
                updateTimeRecording(currentPosition, true);
            }
        }

        /// <summary>
        /// Reads the delegate once into a local, so a concurrent remove cannot leave it null
        /// between the check and the call. Subscribers get a null sender and null args, and any
        /// exception they throw is logged and not rethrown.
        /// </summary>
        public void TriggerStateHasChanged()
        {
            EventHandler<EventArgs> handlerCopy = stateHasChanged;

            if (handlerCopy != null)
            {
                try
                {
                    handlerCopy(null, null);
                }
                catch (Exception e)
                {
                    logger.ErrorException("Exception while notifing of Audio control's state change", e);
                }
            }
        }

        /// <summary>
        /// Unsubscribes with a new delegate for the same method and target, which delegate equality
        /// matches, and then stops the audio.
        /// </summary>
        public void Close()
        {
            audioManager.AudioEvents -= new EventHandler<VMOLibrary.Audio.AudioManager.AudioEventArgs>(AudioEventHandler);
     
            this.Stop();
        }

        /// <summary>
        /// After the manager stops, record, stop and pause are disabled; their images change only
        /// for those currently visible. Errors meant for the user go through DisplayExceptionCode,
        /// and all others are only logged.
        /// </summary>
        private void Stop()
        {
            try
            {
                audioManager.Stop();
                Pause = false;
                DisableSpecificControl(recordBox, Resources.record_disabled);
                DisableSpecificControl(stopBox, Resources.stop_disabled);
                DisableSpecificControl(pauseBox, Resources.pause_disabled);
            }
            catch (AudioExceptionInformUser ex)
            {
                logger.Error(string.Format("Exception caught: {0}\n{1}", ex.Message, ex.StackTrace));
                DisplayExceptionCode(ref ex);
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Exception caught: {0}\n{1}", ex.Message, ex.StackTrace));
            }

        }

        /// <summary>
        /// Take the memory stream stored in the audio manager and save it to the mailitem
        /// </summary>
        private void SaveRecording()
        {
            // A null stream is logged and nothing is attached. The stream is cast to MemoryStream
            // before it is passed to the server.
            Stream recording = audioManager.GetRecording();

            if (recording == null)
            {
                logger.Error("AudioManager.GetRecording() returned null");
                return;
            }

            Outlook.MailItem mailItem = null;
            try
            {
                mailItem = this.Message;

                server.AttachAudioStream(mailItem, (MemoryStream)recording);

            }
            catch (VMOLibrary.Exceptions.VMOAudioNotAvailable ex)
            {
                this.DisableAllInputControls();

                LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString(ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                logger.ErrorException("Exception caught and handled. Exception message: {0}", ex.Message, ex);
            }
            finally
            {
                if (mailItem != null)
                {
                    ComUtil.ReleaseComObject(mailItem);
                }
            }
        }

        /// <summary>
        /// Returns whether the server loaded composed audio. The total length and seek range are
        /// rebuilt either way.
        /// </summary>
        private bool LoadComposedAudio(Outlook.MailItem mailItem)
        {
            bool bLoadComposed = server.GetComposedAudio(mailItem, this.AudioManager);

            FormatTotalMessageLength();         // Construct the message's total length for the text box

            return bLoadComposed;
        }

        /// <summary>Display the current position of the audio in the text box</summary>        
        private void updateTimeRecording(int time, bool isRecording)
        {
            // time is in milliseconds. For 125000, min = 2 and rSec = (125000 - 120000) / 1000 =
            // 5, shown as 2:05. Seconds are truncated and padded to two digits.
            int min = time / (60 * 1000);
            int rSec = (time - min * 60 * 1000) / 1000;

            // While recording, the elapsed time goes on the right with 0:00 on the left; otherwise
            // the text reads position / total.
            if (isRecording)
            {
                textMessageLength.Text = String.Format("0:00 / {0}:{1:D2}", min, rSec);
                return;
            }

            // totalMessageLength is joined into the format string. As built by
            // FormatTotalMessageLength, it holds only digits and a colon, so it adds no format
            // items.
            textMessageLength.Text = String.Format("{0}:{1:D2} / " + totalMessageLength, min, rSec);
        }

        #region Propeties
        /// Attributes
        public BaseServer Server
        {
            get { return server; }
        }

        public bool HasRecorded
        {
            get { return hasRecorded; }
            set { hasRecorded = value; }
        }

        public bool IsRecording
        {
            get { return recording; }
        }

        public bool IsPlaying
        {
            get { return playing; }
        }

        /// <summary>
        /// Settable from outside as well as by pauseBox_Click, PlayAudio, Stop and Initialize.
        /// </summary>
        public bool IsPause
        {
            get { return Pause; }
            set { Pause = value; }
        }

        /// <summary>
        /// Read-only outside; set in Initialize and on RECORDING_COMPLETE.
        /// </summary>
        public bool RecordedWithLocalAudio
        {
            get { return recordedWithLocalAudio; }
        }

        #endregion Properties
        #region AudioEventHandlers
        /// <summary>
        /// Central reaction to AudioManager events. Each case changes the buttons, seek bar and
        /// timers to match the new state, and the completion cases also update flags and raise
        /// StateHasChanged.
        /// </summary>
        private void AudioEventHandler(object sender, VMOLibrary.Audio.AudioManager.AudioEventArgs args)
        {
            using (logger.LogMethod())
            {
                logger.Info("Received audio event: event={0} error={1}", args.id.ToString(), args.audioError.ToString());

                switch (args.id)
                {
                    // During recording the seek bar is zeroed and disabled, and a new 100 ms timer
                    // drives the elapsed time display. The timer field is replaced, so the
                    // completion cases stop whichever timer was started last.
                    case VMOLibrary.Audio.AudioManager.AudioEventId.RECORDING_STARTED:

                        RecordingStartedAudioControlsUpdate();

                        trackAudio.Value = 0;
                        trackAudio.Enabled = false;

                        // Launch a timer to update the display
                        timer = new System.Windows.Forms.Timer();
                        timer.Enabled = true;
                        timer.Interval = 100;
                        timer.Tick += new System.EventHandler(TimeRecord_Tick);
                        timer.Start();

                        break;

                    // The total length is formatted before the 0:00 / x:xx repaint, and the
                    // recording is attached to the message before StateHasChanged is raised.
                    case VMOLibrary.Audio.AudioManager.AudioEventId.RECORDING_COMPLETE:
                        // Stop the timer.
                        timer.Stop();
                        timer.Enabled = false;

                        RecordingCompletedAudioControlsUpdate();

                        FormatTotalMessageLength();         // Construct the message's total length for the text box
                        updateTimeRecording(0, false);  // Paint "0:00/x:xx" (x:xx = total length)

                        SaveRecording();

                        trackAudio.Enabled = true;

                        recording = false;
                        TriggerStateHasChanged();


                        // E_UNKNOWN on completion is reported, and the buttons go back to the
                        // new-message layout. HandleAudioError also sets hasErrors, which the next
                        // block consumes.
                        if (args.audioError == AudioManager.AudioError.E_UNKNOWN)
                        {
                            HandleAudioError(args.audioError);
                            NewMessageComposeAudioControlsUpdate();
                        }

                        // hasErrors may also have been set by an ERROR event during recording.
                        // Either way the recording counts as not made, and the flag is reset for
                        // the next one.
                        if (hasErrors == true)
                        {
                            hasRecorded = false;
                            hasErrors = false;
                        }
                        else
                        {
                            hasRecorded = true;
                        }

                        // This decides whether playBox_Click later refuses playback by phone.
                        recordedWithLocalAudio = (audioManager.AudioRecordDevice.DeviceType == AudioDeviceType.LocalDevice);

                        break;

                    // The seek bar range comes from length in milliseconds, with a tick every
                    // tenth; for example, length 60000 gives a maximum of 60000 and a TickInterval
                    // of 6000. playing is set before the timer starts, so the first tick already
                    // updates.
                    case VMOLibrary.Audio.AudioManager.AudioEventId.PLAYBACK_STARTED:
                        timer = new System.Windows.Forms.Timer();
                        timer.Tick += new System.EventHandler(TimePlay_Tick);
                        timer.Interval = 100;

                        trackAudio.Enabled = true;
                        trackAudio.MinValue = 0;
                        trackAudio.MaxValue = length;
                        trackAudio.ChangeSmall = 1;
                        trackAudio.ChangeLarge = 1;
                        trackAudio.TickInterval = length / 10;

                        PlaybackStartedAudioControlsUpdate();

                        playing = true;

                        // Launch a timer to update the display
                        timer.Enabled = true;
                        timer.Start();

                        break;

                    // A zero position is taken to mean playback is back at the start. Any other
                    // position keeps a paused layout so the user can resume.
                    case VMOLibrary.Audio.AudioManager.AudioEventId.PLAYBACK_COMPLETE:
                        timer.Stop();
                        timer.Enabled = false;

                        // For sent messages play comes back and record stays hidden; stop is shown
                        // disabled only at position 0.
                        if (messageSent)
                        {
                            playBox.Visible = true;
                            playBox.Enabled = true;
                            playBox.Image = Resources.play_default;
                            recordBox.Visible = false;
                            pauseBox.Visible = false;

                            if (audioManager.GetCurrentPosition() == 0)
                            {
                                stopBox.Visible = true;
                                stopBox.Enabled = false;
                                stopBox.Image = Resources.stop_disabled;
                            }
                        }
                        else
                        {
                            // For drafts, at the start the record-or-play layout returns;
                            // otherwise play, stop and pause all stay visible.
                            if (audioManager.GetCurrentPosition() == 0)
                            {
                                NewRecordingPlaybackCompletedAudioControlsUpdate();
                            }
                            else
                            {
                                PlaybackMessageAudioControlsUpdate();
                            }
                        }

                        if (audioManager.GetCurrentPosition() == 0)
                        {
                            updateTimeRecording(0, false);  // Paint "0:00/x:xx" (x:xx = total length)
                        }

                        // A maximum of -10 is replaced by the same default of 50 that
                        // FormatTotalMessageLength uses when no length is known.
                        if (trackAudio.MaxValue == -10)
                        {
                            trackAudio.MaxValue = 50;
                        }

                        // The slider moves to where playback ended, so a later PlayAudio resumes
                        // from there.
                        trackAudio.Value = audioManager.GetCurrentPosition();
                        playing = false;
                        TriggerStateHasChanged();

                        // if there is an exception, handle the error
                        if (args.audioError != AudioManager.AudioError.S_OK)
                        {
                            HandleAudioError(args.audioError);
                        }

                        // These flags were set when the speed or position changed during playback.
                        // Each is cleared before PlayMessage restarts the audio with the current
                        // volume and speed.
                        if (speedHasChanged)
                        {
                            speedHasChanged = false;
                            PlayMessage();
                        }

                        if (audioStartPositionHasChanged)
                        {
                            audioStartPositionHasChanged = false;
                            PlayMessage();
                        }


                        break;

                    // Shows the localized calling text formatted with the server's phone number,
                    // and blocks seeking until DIALOUT_COMPLETE.
                    case VMOLibrary.Audio.AudioManager.AudioEventId.DIALOUT_STARTED:
                        string strDialing = LanguageUtils.GetSafeLocalizedString("TrapCallingNumber");
                        this.StatusText = String.Format(CultureInfo.CurrentCulture, strDialing, new object[1] { server.PhoneNumber });
                        trackAudio.Enabled = false;
                        break;

                    case VMOLibrary.Audio.AudioManager.AudioEventId.DIALOUT_COMPLETE:
                        this.StatusText = String.Empty;
                        trackAudio.Enabled = true;
                        break;

                    // Errors outside recording or playback completion are reported here; this also
                    // sets hasErrors.
                    case VMOLibrary.Audio.AudioManager.AudioEventId.ERROR:
                        HandleAudioError(args.audioError);
                        break;
                }
            }
        }

        /// <summary>
        /// Hidden buttons keep their image; the ControlsUpdate methods set the right image when
        /// they show them again.
        /// </summary>
        private void DisableSpecificControl(PictureBox button, Image disabledImage)
        {
            button.Enabled = false;
            if (button.Visible == true)
            {
                button.Image = disabledImage;
            }
        }

        /// <summary>
        /// Disables play, record, stop and pause together; the seek bar, volume and speed buttons
        /// stay as they are.
        /// </summary>
        private void DisableAllInputControls()
        {
            using (logger.LogMethod())
            {
                this.DisableSpecificControl(playBox, Resources.play_disabled);
                this.DisableSpecificControl(recordBox, Resources.record_disabled);
                this.DisableSpecificControl(stopBox, Resources.stop_disabled);
                this.DisableSpecificControl(pauseBox, Resources.pause_disabled);
            }
        }

        /// <summary>
        /// hasErrors is set before the active-tracker check, so even an error that is not shown
        /// makes a completing recording count as failed. The status panel is hidden first.
        /// </summary>
        private void HandleAudioError(AudioManager.AudioError audioError)
        {
            hasErrors = true;
            this.StatusText = String.Empty;

            logger.Info("Received audio error {0} to process", audioError.ToString());

            // Check if the handler we are tracking is even active
            if ((m_MailItemHandler != null) && !m_MailItemHandler.IsActiveTracker())
            {
                logger.Info("Ignoring audio error because handler is not active");
                return;
            }

            // Each known code maps to a localized message; several are formatted with the server's
            // phone number.
            switch (audioError)
            {
                case AudioManager.AudioError.AUDIO_E_UNPLAYABLE:
                    LanguageUtils.ShowLocalized("NoAudioContentAvailable");
                    break;

                case AudioManager.AudioError.TRAP_E_AUDIO_NOT_AVAILABLE:
                    LanguageUtils.ShowLocalized("NoAudioFileAvailableToPlay");
                    break;

                case AudioManager.AudioError.TRAP_E_NUMBER_RESTRICTED:
                    LanguageUtils.Show(String.Format(LanguageUtils.GetSafeLocalizedString("RecordingOrPlaybackFailedCouldNotPlaceOutgoingCall"), server.PhoneNumber));
                    break;

                case AudioManager.AudioError.TRAP_E_NO_PORTS_AVAILABLE:
                    LanguageUtils.ShowLocalized("RecordingOrPlaybackFailedNoPortsAvailable");
                    break;

                case AudioManager.AudioError.TRAP_E_PHONE_NO_ANSWER:
                    LanguageUtils.Show(String.Format(LanguageUtils.GetSafeLocalizedString("RecordingOrPlaybackFailedNumberDidNotAnswer"), server.PhoneNumber));
                    break;

                case AudioManager.AudioError.TRAP_E_PHONE_BUSY:
                    LanguageUtils.Show(String.Format(LanguageUtils.GetSafeLocalizedString("RecordingOrPlaybackFailedNumberWasBusy"), server.PhoneNumber));
                    break;

                // This case shows the enum name itself instead of a localized string.
                case AudioManager.AudioError.TRAP_E_NO_CONNECTION:
                    LanguageUtils.Show(string.Format("{0}", audioError));
                    break;

                case AudioManager.AudioError.TRAP_E_CONNECTION_IN_USE:
                    LanguageUtils.ShowLocalized("RecordingOrPlaybackSessionInUse");
                    break;

                case AudioManager.AudioError.TRAP_E_NO_SERVER_RESPONSE:
                    LanguageUtils.ShowLocalized("RecordingOrPlaybackFailedNoResponseFromServer");
                    break;

                case AudioManager.AudioError.TRAP_E_ACCESS_DENIED:
                    // If the user was authenticated by username and password, error would be "Invalid username or password", otherwise it is an invalid token
                    if (server.RequiresUsernameAndPassword())
                    {
                        LanguageUtils.ShowLocalized("RecordingOrPlaybackFailedInvalidUsernameOrPassword");
                    }
                    else
                    {
                        LanguageUtils.ShowLocalized("RecordingOrPlaybackFailedInvalidToken");
                    }
                    break;

                case AudioManager.AudioError.TRAP_E_EXCEEDED_MAX_RECORD_TIME:
                    LanguageUtils.ShowLocalized("RecordingStoppedVoiceMessageReachedMaxRecordingTime");
                    break;

                case AudioManager.AudioError.TRAP_E_INVALID_STREAM:
                    LanguageUtils.ShowLocalized("RecordingOrPlaybackFailedInvalidStream");
                    break;

                case AudioManager.AudioError.TRAP_E_NO_PHONE_NUMBER:
                    LanguageUtils.ShowLocalized("RecordingOrPlaybackFailedNoPhoneNumberAvailable");
                    break;

                // Any other code except S_OK is shown with the unknown-error text and the code;
                // S_OK shows nothing.
                default:
                    if (audioError != AudioManager.AudioError.S_OK)
                    {
                        LanguageUtils.Show(String.Format(LanguageUtils.GetSafeLocalizedString("RecordingOrPlaybackFailedUnknownErrorOccurred"), audioError));
                    }
                    break;
            }
        }

        #endregion

        #region AudioButtonEvents
        /// <summary>
        /// Pauses through the manager and changes only flags; the buttons are not swapped here.
        /// Errors meant for the user are shown, and all others are logged.
        /// </summary>
        private void pauseBox_Click(object sender, EventArgs e)
        {
            try
            {
                audioManager.Pause();
                playing = false;
                Pause = true;
                VmoAudio.bTrackevent = true;
            }

            catch (AudioExceptionInformUser ex)
            {
                logger.Error("Exception caught: {0}\n{1}", ex.Message, ex.StackTrace);
                DisplayExceptionCode(ref ex);
            }

            catch (Exception ex)
            {
                logger.Error("Exception caught: {0}\n{1}", ex.Message, ex.StackTrace);
            }
    }

        /// <summary>
        /// All buttons are disabled first, so each path below decides which ones to turn back on.
        /// </summary>
        private void playBox_Click(object sender, EventArgs e)
        {
            using (logger.LogMethod())
            {
                try
                {
           
                    DisableAllInputControls();
                    // Phone playback. Audio recorded locally cannot be played by phone, so the
                    // user is told and the completed-recording layout comes back.
                    if (audioManager.IsPlayByPhone())
                    {
                        if (!recordedWithLocalAudio)
                        {

                            // For delegates, or for upload-play servers whose source type is
                            // Arbitrary or Unity, the message's audio is loaded through
                            // LoadRecursiveAudio before the call is placed.
                            if ((Server.m_Delegate == true) || (Server.m_upload_play == true && (Server.m_voicemsgsourcetype == VoiceMsgSourceType.Arbitrary || Server.m_voicemsgsourcetype == VoiceMsgSourceType.Unity)))
                            {
                                Outlook.MailItem msg = null;
                                try
                                {
                                    msg = this.Message;
                                    audioManager.LoadRecursiveAudio(msg);
                                }
                                finally
                                {
                                    if (msg != null)
                                    {
                                        ComUtil.ReleaseComObject(msg);
                                    }
                                }
                            }

                            updateTimeRecording(0, false);  // Paint "0:00/x:xx" (x:xx = total length)

                            this.PlayAudio();
                        }
                        else
                        {
                            LanguageUtils.ShowLocalized("PlaybackDeviceCannotBeSetToPhoneToPlaybackLocalAudio");
                            RecordingCompletedAudioControlsUpdate();
                        }

                        return;
                    }

                    // Local playback loads audio on first use. Secure messages load in the
                    // background and play from the completion callback; others are read from the
                    // attachment right away.
                    if (!audioManager.IsAudioLoaded())
                    {
                        // Audio playback was requested, but we have never loaded the audio.
                        Outlook.MailItem msg = null;
                        try
                        {
                            msg = this.Message;
                            if (server.isSecureMessage(msg))
                            {
                                this.StatusText = LanguageUtils.GetSafeLocalizedString("LoadingAudio");
                                VMOLibrary.Asynch.AsynchServerBased.CreateAndStart(this.server, asynch_LoadSecureAudio, asynch_PlaySecureAudio, null);
                            }
                            else
                            {
                                // If no attachment audio is found, the user is told, and
                                // PlayLocalAudio then re-enables play because nothing is loaded.
                                if (!server.GetAttachmentAudio(msg, audioManager))
                                {
                                    LanguageUtils.ShowLocalized("NoAudioContentAvailable");
                                }
                                FormatTotalMessageLength();
                                PlayLocalAudio();
                            }
                        }
                        catch (VMOLibrary.Exceptions.VMOAudioNotAvailable ex)
                        {
                            this.DisableAllInputControls();

                            LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString(ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            logger.ErrorException("Exception caught and handled. Exception message: {0}", ex.Message, ex);

                        }
                    }
                    else
                    {
                        PlayLocalAudio();
                    }
                }
                catch (Exception ex)
                {
                    // Any other failure shows UnableToPlay and re-enables only play.
                    logger.Error("Exception caught: {0}\n{1}", ex.Message, ex.StackTrace);
                    LanguageUtils.ShowLocalized("UnableToPlay");
                    playBox.Enabled = true;
                    playBox.Image = Resources.play_default;
                       }
            }
        }

        /// <summary>
        /// Plays from the start of the time text if audio is loaded; otherwise it just turns play
        /// back on, since playBox_Click disabled it.
        /// </summary>
        private void PlayLocalAudio()
        {
            using (logger.LogMethod())
            {
                if (audioManager.IsAudioLoaded())
                {
                    updateTimeRecording(0, false);  // Paint "0:00/x:xx" (x:xx = total length)
                    PlayAudio();
                }
                else
                {
                    playBox.Enabled = true;
                    playBox.Image = Resources.play_default;
                }
            }
        }

        /// <summary>
        /// Work callback given to AsynchServerBased.CreateAndStart; it fetches the secure audio
        /// into the manager by TRaP id.
        /// </summary>
        private void asynch_LoadSecureAudio(VMOLibrary.Asynch.AsynchBase asynch)
        {
            audioManager.GetSecureAudio(m_trapMsgId);
        }

        /// <summary>
        /// Completion callback. Its exception argument is not read; PlayLocalAudio checks whether
        /// audio loaded and re-enables play if not. Exceptions it throws clear the status text and
        /// disable the buttons; only a user-facing one turns play back on.
        /// </summary>
        private void asynch_PlaySecureAudio(VMOLibrary.Asynch.AsynchBase asynch, Exception e)
        {
            try
            {
                PlayLocalAudio();
            }
            catch (AudioExceptionInformUser ex)
            {
                this.StatusText = String.Empty;
                DisableAllInputControls();
                DisplayExceptionCode(ref ex);
                playBox.Enabled = true;
                playBox.Image = Resources.play_default;
            }
            catch (Exception ex)
            {
                logger.Error(ex.Message);
                this.StatusText = String.Empty;
                DisableAllInputControls();
                LanguageUtils.ShowLocalized("UnableToPlay");
            }
        }

        /// <summary>
        /// Seeks to the slider value first, so playback starts where the slider sits: 0 after a
        /// fresh load, or wherever a pause, completion or seek left it.
        /// </summary>
        private void PlayAudio()
        {
            using (logger.LogMethod())
            {
                audioManager.SetCurrentPosition(trackAudio.Value);

                PlayMessage();

                playing = true;
                Pause = false;

                // To inform the TabControl to change image
                TriggerStateHasChanged();
            }
        }

        /// <summary>
        /// Asks before replacing audio recorded in this session or already attached to the message.
        /// On Yes the attachment is deleted; on No nothing else happens.
        /// </summary>
        private void recordBox_Click(object sender, EventArgs e)
        {
            Outlook.MailItem msg = null;
            try
            {
                msg = this.Message;
                if (hasRecorded || server.HasAudioAttached(msg))
                {
                    DialogResult YesNo = LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString("ReplaceRecording"),
                        LanguageUtils.GetSafeLocalizedString("OverwriteRecording"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);

                    if (YesNo == DialogResult.Yes)
                    {
                        server.DeleteVoiceMessageAttahment(msg);
                        hasRecorded = false;
                    }
                    else
                    {
                        return;
                    }
                }

                try
                {
                    // With a local record device, a beep is played at the current volume and
                    // normal speed, and the UI thread sleeps 200 ms before recording starts.
                    if (audioManager.IsRecordByLocalDevice())
                    {
                        audioManager.PlayBeep(volumeSlider.Value, Speed.NORMAL);
                        Thread.Sleep(200);
                    }

                    audioManager.Record();
                    // The buttons stay disabled until the RECORDING_STARTED event shows stop.
                    this.DisableAllInputControls();

                    recording = true;

                    // To inform the TabControl to change image
                    TriggerStateHasChanged();
                }
                catch (AudioExceptionInformUser ex)
                {
                    logger.Error("Exception caught: {0}\n{1}", ex.Message, ex.StackTrace);
                    DisplayExceptionCode(ref ex);
                }
                catch (Exception ex)
                {
                    logger.Error("Exception caught: {0}\n{1}", ex.Message, ex.StackTrace);
                    LanguageUtils.ShowLocalized("UnableToRecord");
                }
            }

            catch (VMOLibrary.Exceptions.VMOAudioNotAvailable ex)
            {
                this.DisableAllInputControls();

                LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString(ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                logger.ErrorException("Exception caught and handled. Exception message: {0}", ex.Message, ex);
            }
           finally
           {
                // The message fetched for the overwrite check is released even when the user
                // declines or recording fails.
                if (msg != null)
                {
                    ComUtil.ReleaseComObject(msg);
                }
           }
        }

        private void stopBox_Click(object sender, EventArgs e)
        {
            this.Stop();
        }

        private void playBox_MouseHover(object sender, EventArgs e)
        {
            playBox.Image = Resources.play_hover;
        }

        private void playBox_MouseLeave(object sender, EventArgs e)
        {
            playBox.Image = Resources.play_default;
        }

        private void stopBox_MouseHover(object sender, EventArgs e)
        {
            stopBox.Image = Resources.stop_hover;
        }

        /// <summary>
        /// The default image returns only while playing or past the start. At position 0 the button
        /// keeps its current image, which may be the disabled one.
        /// </summary>
        private void stopBox_MouseLeave(object sender, EventArgs e)
        {
            if (playing == true)
            {
                stopBox.Image = Resources.stop_default;
            }
            else
            {
                if (audioManager.GetCurrentPosition() > 0)
                {
                    stopBox.Image = Resources.stop_default;
                }
            }
        }

        private void pauseBox_MouseHover(object sender, EventArgs e)
        {
            pauseBox.Image = Resources.pause_hover;
        }

        private void pauseBox_MouseLeave(object sender, EventArgs e)
        {
            pauseBox.Image = Resources.pause_default;
        }

        private void recordBox_MouseHover(object sender, EventArgs e)
        {
            recordBox.Image = Resources.record_hover;
        }

        private void recordBox_MouseLeave(object sender, EventArgs e)
        {
            recordBox.Image = Resources.record_default;
        }

        #endregion

        #region Track Bar and Length Helpers
        /// <summary>
        /// Helper method to calculate the new time (in milliseconds) of the audio in time when mouse events occur on the trackAudio control.
        /// The X offset of the event is the value.
        /// </summary>
        /// <param name="e"></param>
        /// <returns>New value of the audio in time, limited to the range of the track audio.</returns>
        private Int32 GetCurrentMouseLocation(MouseEventArgs e)
        {
            // The value is the Ratio of the x offset to the width of the track audio
            double val = (double)e.X / trackAudio.Width * (trackAudio.MaxValue - trackAudio.MinValue);
            // For e.X = 50 on a 165-pixel bar with a range of 0 to 50000, 50 / 165 * 50000 =
            // 15151.5, which Convert.ToInt32 rounds to 15152, rounding halves to even. Releases
            // left of the bar or past its right edge are clamped to 0 or the maximum.
            int time = Convert.ToInt32(val);

            if (time < 0)
            {
                time = 0;
            }
            else if (time > trackAudio.MaxValue)
            {
                time = trackAudio.MaxValue;
            }

            return time;
        }

        private void FormatTotalMessageLength()
        {
            // The audio manager should know the total length of the audio
            if (audioManager != null)
            {
                // length is in milliseconds. The manager's value is used first, and the server's
                // stored duration only when the manager reports 0.
                length = audioManager.GetDuration();
                // The audio manager doesn't know the length of the audio.
                // If it returned 0, we need to try and access the properties on the mailitem
                if (length == 0)
                {
                    // The server should know what the duration of the audio is.
                    Outlook.MailItem msg = null;
                    try
                    {
                        msg = this.Message;
                        length = server.GetDuration(msg);
                    }
                    catch(VMOLibrary.Exceptions.VMOAudioNotAvailable ex)
                    {
                        this.DisableAllInputControls();

                        LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString(ex.Message), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        logger.ErrorException("Exception caught and handled. Exception message: {0}", ex.Message, ex);
                    }
                    finally
                    {
                        if (msg != null)
                        {
                            ComUtil.ReleaseComObject(msg);
                        }
                    }
                }

                // Something went wrong, so set default max value for track audio
                if (length == 0)
                {
                    // With no known length the seek bar still gets a range, a maximum of 50.
                    trackAudio.MaxValue = 50;
                }
                else
                {
                    trackAudio.MaxValue = length;
                }
            }

            // The slider always returns to the start, even when audioManager is null and the range
            // is unchanged.
            trackAudio.Value = 0;    // Default value for the value of track audio

            // Format the length as minutes and seconds
            int min = length / (60 * 1000);
            // For 95000 ms, min = 1 and rSec = 35, so the total is 1:35. If audioManager is null,
            // length keeps its last value.
            int rSec = (length - min * 60 * 1000) / 1000;

            totalMessageLength = String.Format("{0}:{1:D2}", min, rSec);
        }
        #endregion

        /// <summary>
        /// Tooltips appear after 100 ms and stay 5 s, even when the control is inactive. The
        /// localized names and descriptions replace the English accessibility text set in
        /// InitializeComponent.
        /// </summary>
        private void SetAudioToolTips()
        {
            audioToolTip.AutoPopDelay = 5000;
            audioToolTip.InitialDelay = 100;
            audioToolTip.ReshowDelay = 500;
            audioToolTip.ShowAlways = true;

            audioToolTip.SetToolTip(playBox, LanguageUtils.GetSafeLocalizedString("Play"));
            audioToolTip.SetToolTip(stopBox, LanguageUtils.GetSafeLocalizedString("Stop"));
            audioToolTip.SetToolTip(pauseBox, LanguageUtils.GetSafeLocalizedString("Pause"));
            audioToolTip.SetToolTip(recordBox, LanguageUtils.GetSafeLocalizedString("Record"));
            audioToolTip.SetToolTip(buttonVolume, LanguageUtils.GetSafeLocalizedString("Volume"));
            audioToolTip.SetToolTip(btnIncreaseSpeed, LanguageUtils.GetSafeLocalizedString("IncreaseSpeed"));
            audioToolTip.SetToolTip(btnReduceSpeed, LanguageUtils.GetSafeLocalizedString("DecreaseSpeed"));
            audioToolTip.SetToolTip(trackAudio, LanguageUtils.GetSafeLocalizedString("SeekAudio"));
            audioToolTip.SetToolTip(textMessageLength, LanguageUtils.GetSafeLocalizedString("AudioLength"));

            playBox.AccessibleName = LanguageUtils.GetSafeLocalizedString("Play");
            playBox.AccessibleDescription = LanguageUtils.GetSafeLocalizedString("PlayAudio");
            stopBox.AccessibleName = LanguageUtils.GetSafeLocalizedString("Stop");
            stopBox.AccessibleDescription = LanguageUtils.GetSafeLocalizedString("StopAudio");
            pauseBox.AccessibleName = LanguageUtils.GetSafeLocalizedString("Pause");
            pauseBox.AccessibleDescription = LanguageUtils.GetSafeLocalizedString("PauseAudio");
            recordBox.AccessibleName = LanguageUtils.GetSafeLocalizedString("Record");
            recordBox.AccessibleDescription = LanguageUtils.GetSafeLocalizedString("RecordAudio");
            lblSpeed.Text = LanguageUtils.GetSafeLocalizedString("Speed");
        }

        /// <summary>
        /// While playing, the timer updates the time text, so slider moves repaint it only when
        /// stopped or paused.
        /// </summary>
        private void trackAudio_ValueChanged(object sender, EventArgs e)
        {
            if (!playing)
            {
                updateTimeRecording(trackAudio.Value, false);
            }
        }

        /// <summary>
        /// Acts only after a press on the bar. While playing, it stops the audio and sets the new
        /// position, and audioStartPositionHasChanged makes PLAYBACK_COMPLETE restart from there.
        /// When not playing, the position is only stored, and PlayAudio reads the slider again
        /// anyway.
        /// </summary>
        private void trackAudio_MouseUp(object sender, MouseEventArgs e)
        {
            if (trackAudioMouseDown)
            {
                trackAudioMouseDown = false;
                int val = GetCurrentMouseLocation(e);

                trackAudio.Value = val;
                updateTimeRecording(val, false);
                
                try
                {
                    // Stop the audio, set the start time, and Resume the audio if it was previously playing.
                    if (playing)
                    {
                        audioStartPositionHasChanged = true;
                        VmoAudio.bTrackevent = true;
                        audioManager.Stop();
                        audioManager.SetCurrentPosition(trackAudio.Value);
                    }
                    else
                    {
                        audioManager.SetCurrentPosition(val);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(string.Format("Exception caught: {0}\n{1}", ex.Message, ex.StackTrace));
                }
            }
        }

        private void trackAudio_MouseDown(object sender, MouseEventArgs e)
        {
            trackAudioMouseDown = true;
        }

        #region Control View Properties
        /// <summary>
        /// Layout after a recording: record and play offered, pause and stop hidden.
        /// </summary>
        private void RecordingCompletedAudioControlsUpdate()
        {
            recordBox.Visible = true;
            recordBox.Enabled = true;
            recordBox.Image = Resources.record_default;

            playBox.Visible = true;
            playBox.Enabled = true;
            playBox.Image = Resources.play_default;

            pauseBox.Visible = false;
            stopBox.Visible = false;
        }

        /// <summary>
        /// When playing by phone from an upload-play server with an Arbitrary or Unity source,
        /// pause is not offered and play is shown disabled; otherwise pause replaces play. Stop is
        /// always shown, and the status panel hides.
        /// </summary>
        private void PlaybackStartedAudioControlsUpdate()
        {
            if (audioManager.IsPlayByPhone() && this.server.m_upload_play && (this.server.m_voicemsgsourcetype == VoiceMsgSourceType.Arbitrary || this.server.m_voicemsgsourcetype == VoiceMsgSourceType.Unity))
            {
                playBox.Visible = true;
                playBox.Enabled = false;
                playBox.Image = Resources.play_disabled;
            }
            else
            {
                playBox.Visible = false;
                pauseBox.Visible = true;
                pauseBox.Enabled = true;
                pauseBox.Image = Resources.pause_default;
                pauseBox.Refresh();
            }

            recordBox.Visible = false;
            stopBox.Visible = true;
            stopBox.Enabled = true;
            stopBox.Image = Resources.stop_default;
            this.StatusText = String.Empty;
        }

        /// <summary>
        /// While recording, only stop is usable; play is shown disabled and record and pause are
        /// hidden.
        /// </summary>
        private void RecordingStartedAudioControlsUpdate()
        {
            playBox.Visible = true;
            playBox.Enabled = false;
            playBox.Image = Resources.play_disabled;

            recordBox.Visible = false;
            pauseBox.Visible = false;
            stopBox.Visible = true;
            stopBox.Enabled = true;
            stopBox.Image = Resources.stop_default;
            this.StatusText = String.Empty;
        }

        /// <summary>
        /// After a draft's playback returns to the start, record and play are offered; the play
        /// image is not reset here.
        /// </summary>
        private void NewRecordingPlaybackCompletedAudioControlsUpdate()
        {
            recordBox.Visible = true;
            recordBox.Enabled = true;
            recordBox.Image = Resources.record_default;

            playBox.Visible = true;
            playBox.Enabled = true;

            stopBox.Visible = false;
            pauseBox.Visible = false;
        }

        /// <summary>
        /// Paused layout for a draft: play, stop and pause visible, record hidden and disabled.
        /// </summary>
        private void PlaybackMessageAudioControlsUpdate()
        {
            recordBox.Visible = false;
            recordBox.Enabled = false;
            playBox.Visible = true;
            playBox.Enabled = true;
            stopBox.Visible = true;
            pauseBox.Visible = true;
        }

        /// <summary>
        /// New draft with no audio: only record is usable, play is shown disabled.
        /// </summary>
        private void NewMessageComposeAudioControlsUpdate()
        {
            playBox.Visible = true;
            playBox.Enabled = false;
            playBox.Image = Resources.play_disabled;

            pauseBox.Visible = false;
            stopBox.Visible = false;

            recordBox.Visible = true;
            recordBox.Enabled = true;
        }

        /// <summary>
        /// Opening layout for a sent message, with seeking enabled and stop shown disabled until
        /// playback starts.
        /// </summary>
        private void PlayMessageAudioControlsUpdate()
        {
            //Play Message
            recordBox.Visible = false;
            pauseBox.Visible = false;
            stopBox.Visible = true;
            stopBox.Enabled = false;
            stopBox.Image = Resources.stop_disabled;
            playBox.Visible = true;
            playBox.Enabled = true;
            trackAudio.Enabled = true;
            playBox.Image = Resources.play_default;
        }
        #endregion

        #region Volume Variables and Events

        /// <summary>
        /// Passes each slider change straight to the manager.
        /// </summary>
        private void volumeSlider_ValueChanged(object sender, EventArgs e)
        {
            audioManager.Volume = volumeSlider.Value;
        }

        /// <summary>
        /// Pauses the current audio. A local device restarts at once with the new speed; otherwise
        /// speedHasChanged is set so that the PLAYBACK_COMPLETE handling restarts it. Any exception
        /// is discarded, so speed clicks never show an error.
        /// </summary>
        private void speedValueChanged()
        {
            try
            {
                audioManager.Pause();
                if (audioManager.IsPlayByLocalDevice())
                {
                    PlayMessage();
                }
                else
                {
                    speedHasChanged = true;
                }
            }
            catch
            {
            }
        }

        #endregion
        
        /// <summary>
        /// At 250 pixels wide or less, the seek bar panel is hidden; the control's minimum width is
        /// 200.
        /// </summary>
        private void AudioControl_Resize(object sender, EventArgs e)
        {
            pnlCenter.Visible = this.Width > 250;
        }

        private void timerAnimate_Tick(object sender, EventArgs e)
        {
            if (m_SlideDirection == SlideDirection.Out)
            {
                if (pnlStatus.Left < 0) // Should we slide more?
                {
                    // Each step is at most 10 pixels and never passes 0. From -112 the panel moves
                    // 11 steps of 10 to -2, then 2 more to 0, which takes 12 ticks of 25 ms.
                    pnlStatus.Left += Math.Min(10, Math.Abs(pnlStatus.Left)); // Keep moving until the notification is entirely visible
                }
                if (pnlStatus.Left >= 0) // Nothing more to slide, so stop the timer
                {
                    timerAnimate.Enabled = false;
                }
            }

            else if (m_SlideDirection == SlideDirection.In)
            {
                if (pnlStatus.Right > 0)   // Should we slide more?
                {
                    // Sliding away moves a fixed 10 pixels per tick until the right edge is at or
                    // left of 0.
                    pnlStatus.Left -= 10; // Keep moving until the notification is entirely off to the left
                }
                if (pnlStatus.Right <= 0)
                {
                    timerAnimate.Enabled = false;
                }
            }
        }

        /// <summary>
        /// For a 24-pixel button and a 100-pixel slider, X shifts by (24 - 100) / 2 = -38, centring
        /// the slider over the button; Y moves up by the slider height so it sits above. A click
        /// while the slider is visible does nothing.
        /// </summary>
        private void buttonVolume_Click(object sender, EventArgs e)
        {
            if (!volumeSlider.Visible)
            {
                // Find where on the screen coordinate you should display the volumeSlider at based off the location of the button in this control
                Point point = tableLayoutPanel.PointToScreen(new Point(buttonVolume.Left, buttonVolume.Top));

                // Move point up by window height
                point.Y -= volumeSlider.Height;

                // Move point over left until the volumeSlider fits with the button
                point.X += (buttonVolume.Width - volumeSlider.Width) / 2;

                // Make the volumeSlider show up at that point
                volumeSlider.Show(this, point.X, point.Y);
            }
        }

        private void AudioControl_Load(object sender, EventArgs e)
        {
            /* Default Text Box Style Cannot Customize, Mask the difference */
            textMessageLength.BackColor = this.BackColor;
            // The flat buttons' borders take the control's back color so they blend in.
            buttonVolume.FlatAppearance.BorderColor = this.BackColor;
            btnIncreaseSpeed.FlatAppearance.BorderColor = this.BackColor;
            btnReduceSpeed.FlatAppearance.BorderColor = this.BackColor;
        }

        #region Speed Variables and Events

        /// <summary>
        /// Plays at the current volume and speed. A failure re-enables play so the user can retry;
        /// only a reportable one is shown.
        /// </summary>
        private void PlayMessage()
        {
            try
            {
                // The volume and speed are read on every call, so restarts after a speed change
                // use the new speed.
                audioManager.Play(volumeSlider.Value, speed);
            }
            catch (AudioExceptionInformUser ex)
            {
                logger.Error("Exception caught: {0}\n{1}", ex.Message, ex.StackTrace);
                DisplayExceptionCode(ref ex);

                playBox.Enabled = true;
                playBox.Image = Resources.play_default;
            }
            catch (Exception ex)
            {
                logger.Error("Exception caught: {0}\n{1}", ex.Message, ex.StackTrace);

                playBox.Enabled = true;
                playBox.Image = Resources.play_default;
            }
        }

        /// <summary>
        /// Steps FASTEST to FAST to NORMAL to SLOW. Reaching SLOW disables this button, and every
        /// click re-enables increase. At SLOW no case matches and the speed stays.
        /// </summary>
        private void btnReduceSpeed_Click(object sender, EventArgs e)
        {
            // Depending on previously set speed change speed
            switch (speed)
            {
                case Speed.FAST:
                    {
                        speed = Speed.NORMAL;
                        speedValueChanged();
                        break;
                    }
                case Speed.NORMAL:
                    {
                        speed = Speed.SLOW;
                        speedValueChanged();
                        btnReduceSpeed.Enabled = false;
                        break;
                    }
                case Speed.FASTEST:
                    {
                        speed = Speed.FAST;
                        speedValueChanged();
                        break;
                    }
            }

            if (!btnIncreaseSpeed.Enabled)
            {
                btnIncreaseSpeed.Enabled = true;
            }
        }

        /// <summary>
        /// Steps SLOW to NORMAL to FAST to FASTEST. Reaching FASTEST disables this button, and
        /// every click re-enables reduce. At FASTEST no case matches and the speed stays.
        /// </summary>
        private void btnIncreaseSpeed_Click(object sender, EventArgs e)
        {
            // Depending on previously set speed change to next
            switch (speed)
            {
                case Speed.SLOW:
                    {
                        speed = Speed.NORMAL;
                        speedValueChanged();
                        break;
                    }
                case Speed.NORMAL:
                    {
                        speed = Speed.FAST;
                        speedValueChanged();
                        break;
                    }
                case Speed.FAST:
                    {
                        speed = Speed.FASTEST;
                        speedValueChanged();
                        btnIncreaseSpeed.Enabled = false;
                        break;
                    }
            }

            if (!btnReduceSpeed.Enabled)
            {
                btnReduceSpeed.Enabled = true;
            }
        }

        private void btnReduceSpeed_MouseHover(object sender, EventArgs e)
        {
            btnReduceSpeed.Image = Resources.speed_left_hover;
        }

        private void btnIncreaseSpeed_MouseHover(object sender, EventArgs e)
        {
            btnIncreaseSpeed.Image = Resources.speed_right_hover;
        }

        private void btnReduceSpeed_MouseLeave(object sender, EventArgs e)
        {
            btnReduceSpeed.Image = Resources.speed_left_default;
        }

        private void btnIncreaseSpeed_MouseLeave(object sender, EventArgs e)
        {
            btnIncreaseSpeed.Image = Resources.speed_right_default;
        }

        #endregion

        /// <summary>
        /// Builds the localized header, a blank line, then the localized text for the exception's
        /// error code. When that text is empty, only the header is shown and the missing key is
        /// logged. ex is passed by ref but not reassigned.
        /// </summary>
        private void DisplayExceptionCode(ref VMOLibrary.Audio.AudioExceptionInformUser ex)
        {
            StringBuilder sb = new StringBuilder(LanguageUtils.GetSafeLocalizedString("ErrorsEncountered"));

            sb.AppendLine().AppendLine();

            string stringVal = LanguageUtils.GetSafeLocalizedString(ex.GetAudioErrorCodeString());

            if (!String.IsNullOrEmpty(stringVal))
            {
                sb.Append(stringVal);
            }
            else
            {
                logger.Error("There is no resource string associated with audio error code: " + ex.GetAudioErrorCodeString());
            }

            LanguageUtils.Show(sb.ToString());
        }

        /// <summary>
        /// At value 0 the tooltip is the generic seek text. Otherwise the slider is synced to the
        /// manager's position, and the tooltip shows the updated time text.
        /// </summary>
        private void trackAudio_MouseHover(object sender, EventArgs e)
        {
            if (trackAudio.Value == 0)
            {
                audioToolTip.SetToolTip(trackAudio, LanguageUtils.GetSafeLocalizedString("SeekAudio"));
            }
            else
            {
                int currentSliderPosition = audioManager.GetCurrentPosition();
                trackAudio.Value = currentSliderPosition;

                updateTimeRecording(currentSliderPosition, false);
                audioToolTip.SetToolTip(trackAudio, textMessageLength.Text);
            }
        }

        /// <summary>
        /// Same as hover, plus an immediate repaint of the time box, so the tooltip and the box
        /// agree while the pointer moves.
        /// </summary>
        private void trackAudio_MouseMove(object sender, MouseEventArgs e)
        {
            if (trackAudio.Value == 0)
            {
                audioToolTip.SetToolTip(trackAudio, LanguageUtils.GetSafeLocalizedString("SeekAudio"));
            }
            else
            {
                int currentSliderPosition = audioManager.GetCurrentPosition();
                trackAudio.Value = currentSliderPosition;

                updateTimeRecording(currentSliderPosition, false);
                textMessageLength.Refresh();
                audioToolTip.SetToolTip(trackAudio, textMessageLength.Text);
            }
        }
        
    }
}
