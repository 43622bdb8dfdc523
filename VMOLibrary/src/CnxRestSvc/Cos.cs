#pragma warning disable 1591

namespace VMOLibrary.CnxRestSvc {
    /// <remarks/>
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public class Cos {
        
        private string uRIField;
        
        private string objectIdField;
        
        private bool accessFaxMailField;
        
        private bool accessFaxMailFieldSpecified;
        
        private bool accessTtsField;
        
        private bool accessTtsFieldSpecified;
        
        private bool callHoldAvailableField;
        
        private bool callHoldAvailableFieldSpecified;
        
        private bool callScreenAvailableField;
        
        private bool callScreenAvailableFieldSpecified;
        
        private bool canRecordNameField;
        
        private bool canRecordNameFieldSpecified;
        
        private string faxRestrictionObjectIdField;
        
        private bool listInDirectoryStatusField;
        
        private bool listInDirectoryStatusFieldSpecified;
        
        private string locationObjectIdField;
        
        private string locationURIField;
        
        private int maxGreetingLengthField;
        
        private bool maxGreetingLengthFieldSpecified;
        
        private int maxMsgLengthField;
        
        private bool maxMsgLengthFieldSpecified;
        
        private int maxNameLengthField;
        
        private bool maxNameLengthFieldSpecified;
        
        private int maxPrivateDlistsField;
        
        private bool maxPrivateDlistsFieldSpecified;
        
        private bool movetoDeleteFolderField;
        
        private bool movetoDeleteFolderFieldSpecified;
        
        private string outcallRestrictionObjectIdField;
        
        private bool personalAdministratorField;
        
        private bool personalAdministratorFieldSpecified;
        
        private string displayNameField;
        
        private string xferRestrictionObjectIdField;
        
        private bool undeletableField;
        
        private bool undeletableFieldSpecified;
        
        private int warnIntervalMsgEndField;
        
        private bool warnIntervalMsgEndFieldSpecified;
        
        private bool canSendToPublicDlField;
        
        private bool canSendToPublicDlFieldSpecified;
        
        private bool enableEnhancedSecurityField;
        
        private bool enableEnhancedSecurityFieldSpecified;
        
        private bool accessVmiField;
        
        private bool accessVmiFieldSpecified;
        
        private bool accessLiveReplyField;
        
        private bool accessLiveReplyFieldSpecified;
        
        private int uaAlternateExtensionAccessField;
        
        private bool uaAlternateExtensionAccessFieldSpecified;
        
        private bool accessCallRoutingRulesField;
        
        private bool accessCallRoutingRulesFieldSpecified;
        
        private int warnMinMsgLengthField;
        
        private bool warnMinMsgLengthFieldSpecified;
        
        private bool sendBroadcastMessageField;
        
        private bool sendBroadcastMessageFieldSpecified;
        
        private bool updateBroadcastMessageField;
        
        private bool updateBroadcastMessageFieldSpecified;
        
        private bool accessVuiField;
        
        private bool accessVuiFieldSpecified;
        
        private bool imapCanFetchMessageBodyField;
        
        private bool imapCanFetchMessageBodyFieldSpecified;
        
        private bool imapCanFetchPrivateMessageBodyField;
        
        private bool imapCanFetchPrivateMessageBodyFieldSpecified;
        
        private int maxMembersPVLField;
        
        private bool maxMembersPVLFieldSpecified;
        
        private bool accessIMAPField;
        
        private bool accessIMAPFieldSpecified;
        
        private bool readOnlyField;
        
        private bool readOnlyFieldSpecified;
        
        private bool accessAdvancedUserFeaturesField;
        
        private bool accessAdvancedUserFeaturesFieldSpecified;
        
        private bool accessUnifiedClientField;
        
        private bool accessUnifiedClientFieldSpecified;
        
        private int requireSecureMessagesField;
        
        private bool requireSecureMessagesFieldSpecified;
        
        private bool accessOutsideLiveReplyField;
        
        private bool accessOutsideLiveReplyFieldSpecified;
        
        private bool accessSTTField;
        
        private bool accessSTTFieldSpecified;
        
        private int enableSTTSecureMessageField;
        
        private bool enableSTTSecureMessageFieldSpecified;
        
        private int messagePlaybackRestrictionField;
        
        private bool messagePlaybackRestrictionFieldSpecified;
        
        private System.Xml.XmlElement[] anyField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string URI {
            get {
                return this.uRIField;
            }
            set {
                this.uRIField = value;
            }
        }

        /// <remarks/>
        public string ObjectId {
            get {
                return this.objectIdField;
            }
            set {
                this.objectIdField = value;
            }
        }

        /// <remarks/>
        public bool AccessFaxMail {
            get {
                return this.accessFaxMailField;
            }
            set {
                this.accessFaxMailField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AccessFaxMailSpecified {
            get {
                return this.accessFaxMailFieldSpecified;
            }
            set {
                this.accessFaxMailFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool AccessTts {
            get {
                return this.accessTtsField;
            }
            set {
                this.accessTtsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AccessTtsSpecified {
            get {
                return this.accessTtsFieldSpecified;
            }
            set {
                this.accessTtsFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool CallHoldAvailable {
            get {
                return this.callHoldAvailableField;
            }
            set {
                this.callHoldAvailableField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CallHoldAvailableSpecified {
            get {
                return this.callHoldAvailableFieldSpecified;
            }
            set {
                this.callHoldAvailableFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool CallScreenAvailable {
            get {
                return this.callScreenAvailableField;
            }
            set {
                this.callScreenAvailableField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CallScreenAvailableSpecified {
            get {
                return this.callScreenAvailableFieldSpecified;
            }
            set {
                this.callScreenAvailableFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool CanRecordName {
            get {
                return this.canRecordNameField;
            }
            set {
                this.canRecordNameField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CanRecordNameSpecified {
            get {
                return this.canRecordNameFieldSpecified;
            }
            set {
                this.canRecordNameFieldSpecified = value;
            }
        }

        /// <remarks/>
        public string FaxRestrictionObjectId {
            get {
                return this.faxRestrictionObjectIdField;
            }
            set {
                this.faxRestrictionObjectIdField = value;
            }
        }

        /// <remarks/>
        public bool ListInDirectoryStatus {
            get {
                return this.listInDirectoryStatusField;
            }
            set {
                this.listInDirectoryStatusField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ListInDirectoryStatusSpecified {
            get {
                return this.listInDirectoryStatusFieldSpecified;
            }
            set {
                this.listInDirectoryStatusFieldSpecified = value;
            }
        }

        /// <remarks/>
        public string LocationObjectId {
            get {
                return this.locationObjectIdField;
            }
            set {
                this.locationObjectIdField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string LocationURI {
            get {
                return this.locationURIField;
            }
            set {
                this.locationURIField = value;
            }
        }

        /// <remarks/>
        public int MaxGreetingLength {
            get {
                return this.maxGreetingLengthField;
            }
            set {
                this.maxGreetingLengthField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxGreetingLengthSpecified {
            get {
                return this.maxGreetingLengthFieldSpecified;
            }
            set {
                this.maxGreetingLengthFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int MaxMsgLength {
            get {
                return this.maxMsgLengthField;
            }
            set {
                this.maxMsgLengthField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxMsgLengthSpecified {
            get {
                return this.maxMsgLengthFieldSpecified;
            }
            set {
                this.maxMsgLengthFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int MaxNameLength {
            get {
                return this.maxNameLengthField;
            }
            set {
                this.maxNameLengthField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxNameLengthSpecified {
            get {
                return this.maxNameLengthFieldSpecified;
            }
            set {
                this.maxNameLengthFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int MaxPrivateDlists {
            get {
                return this.maxPrivateDlistsField;
            }
            set {
                this.maxPrivateDlistsField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxPrivateDlistsSpecified {
            get {
                return this.maxPrivateDlistsFieldSpecified;
            }
            set {
                this.maxPrivateDlistsFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool MovetoDeleteFolder {
            get {
                return this.movetoDeleteFolderField;
            }
            set {
                this.movetoDeleteFolderField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MovetoDeleteFolderSpecified {
            get {
                return this.movetoDeleteFolderFieldSpecified;
            }
            set {
                this.movetoDeleteFolderFieldSpecified = value;
            }
        }

        /// <remarks/>
        public string OutcallRestrictionObjectId {
            get {
                return this.outcallRestrictionObjectIdField;
            }
            set {
                this.outcallRestrictionObjectIdField = value;
            }
        }

        /// <remarks/>
        public bool PersonalAdministrator {
            get {
                return this.personalAdministratorField;
            }
            set {
                this.personalAdministratorField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PersonalAdministratorSpecified {
            get {
                return this.personalAdministratorFieldSpecified;
            }
            set {
                this.personalAdministratorFieldSpecified = value;
            }
        }

        /// <remarks/>
        public string DisplayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }

        /// <remarks/>
        public string XferRestrictionObjectId {
            get {
                return this.xferRestrictionObjectIdField;
            }
            set {
                this.xferRestrictionObjectIdField = value;
            }
        }

        /// <remarks/>
        public bool Undeletable {
            get {
                return this.undeletableField;
            }
            set {
                this.undeletableField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UndeletableSpecified {
            get {
                return this.undeletableFieldSpecified;
            }
            set {
                this.undeletableFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int WarnIntervalMsgEnd {
            get {
                return this.warnIntervalMsgEndField;
            }
            set {
                this.warnIntervalMsgEndField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WarnIntervalMsgEndSpecified {
            get {
                return this.warnIntervalMsgEndFieldSpecified;
            }
            set {
                this.warnIntervalMsgEndFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool CanSendToPublicDl {
            get {
                return this.canSendToPublicDlField;
            }
            set {
                this.canSendToPublicDlField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CanSendToPublicDlSpecified {
            get {
                return this.canSendToPublicDlFieldSpecified;
            }
            set {
                this.canSendToPublicDlFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool EnableEnhancedSecurity {
            get {
                return this.enableEnhancedSecurityField;
            }
            set {
                this.enableEnhancedSecurityField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableEnhancedSecuritySpecified {
            get {
                return this.enableEnhancedSecurityFieldSpecified;
            }
            set {
                this.enableEnhancedSecurityFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool AccessVmi {
            get {
                return this.accessVmiField;
            }
            set {
                this.accessVmiField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AccessVmiSpecified {
            get {
                return this.accessVmiFieldSpecified;
            }
            set {
                this.accessVmiFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool AccessLiveReply {
            get {
                return this.accessLiveReplyField;
            }
            set {
                this.accessLiveReplyField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AccessLiveReplySpecified {
            get {
                return this.accessLiveReplyFieldSpecified;
            }
            set {
                this.accessLiveReplyFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int UaAlternateExtensionAccess {
            get {
                return this.uaAlternateExtensionAccessField;
            }
            set {
                this.uaAlternateExtensionAccessField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UaAlternateExtensionAccessSpecified {
            get {
                return this.uaAlternateExtensionAccessFieldSpecified;
            }
            set {
                this.uaAlternateExtensionAccessFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool AccessCallRoutingRules {
            get {
                return this.accessCallRoutingRulesField;
            }
            set {
                this.accessCallRoutingRulesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AccessCallRoutingRulesSpecified {
            get {
                return this.accessCallRoutingRulesFieldSpecified;
            }
            set {
                this.accessCallRoutingRulesFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int WarnMinMsgLength {
            get {
                return this.warnMinMsgLengthField;
            }
            set {
                this.warnMinMsgLengthField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WarnMinMsgLengthSpecified {
            get {
                return this.warnMinMsgLengthFieldSpecified;
            }
            set {
                this.warnMinMsgLengthFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool SendBroadcastMessage {
            get {
                return this.sendBroadcastMessageField;
            }
            set {
                this.sendBroadcastMessageField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SendBroadcastMessageSpecified {
            get {
                return this.sendBroadcastMessageFieldSpecified;
            }
            set {
                this.sendBroadcastMessageFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool UpdateBroadcastMessage {
            get {
                return this.updateBroadcastMessageField;
            }
            set {
                this.updateBroadcastMessageField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UpdateBroadcastMessageSpecified {
            get {
                return this.updateBroadcastMessageFieldSpecified;
            }
            set {
                this.updateBroadcastMessageFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool AccessVui {
            get {
                return this.accessVuiField;
            }
            set {
                this.accessVuiField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AccessVuiSpecified {
            get {
                return this.accessVuiFieldSpecified;
            }
            set {
                this.accessVuiFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool ImapCanFetchMessageBody {
            get {
                return this.imapCanFetchMessageBodyField;
            }
            set {
                this.imapCanFetchMessageBodyField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ImapCanFetchMessageBodySpecified {
            get {
                return this.imapCanFetchMessageBodyFieldSpecified;
            }
            set {
                this.imapCanFetchMessageBodyFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool ImapCanFetchPrivateMessageBody {
            get {
                return this.imapCanFetchPrivateMessageBodyField;
            }
            set {
                this.imapCanFetchPrivateMessageBodyField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ImapCanFetchPrivateMessageBodySpecified {
            get {
                return this.imapCanFetchPrivateMessageBodyFieldSpecified;
            }
            set {
                this.imapCanFetchPrivateMessageBodyFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int MaxMembersPVL {
            get {
                return this.maxMembersPVLField;
            }
            set {
                this.maxMembersPVLField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxMembersPVLSpecified {
            get {
                return this.maxMembersPVLFieldSpecified;
            }
            set {
                this.maxMembersPVLFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool AccessIMAP {
            get {
                return this.accessIMAPField;
            }
            set {
                this.accessIMAPField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AccessIMAPSpecified {
            get {
                return this.accessIMAPFieldSpecified;
            }
            set {
                this.accessIMAPFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool ReadOnly {
            get {
                return this.readOnlyField;
            }
            set {
                this.readOnlyField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReadOnlySpecified {
            get {
                return this.readOnlyFieldSpecified;
            }
            set {
                this.readOnlyFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool AccessAdvancedUserFeatures {
            get {
                return this.accessAdvancedUserFeaturesField;
            }
            set {
                this.accessAdvancedUserFeaturesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AccessAdvancedUserFeaturesSpecified {
            get {
                return this.accessAdvancedUserFeaturesFieldSpecified;
            }
            set {
                this.accessAdvancedUserFeaturesFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool AccessUnifiedClient {
            get {
                return this.accessUnifiedClientField;
            }
            set {
                this.accessUnifiedClientField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AccessUnifiedClientSpecified {
            get {
                return this.accessUnifiedClientFieldSpecified;
            }
            set {
                this.accessUnifiedClientFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int RequireSecureMessages {
            get {
                return this.requireSecureMessagesField;
            }
            set {
                this.requireSecureMessagesField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RequireSecureMessagesSpecified {
            get {
                return this.requireSecureMessagesFieldSpecified;
            }
            set {
                this.requireSecureMessagesFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool AccessOutsideLiveReply {
            get {
                return this.accessOutsideLiveReplyField;
            }
            set {
                this.accessOutsideLiveReplyField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AccessOutsideLiveReplySpecified {
            get {
                return this.accessOutsideLiveReplyFieldSpecified;
            }
            set {
                this.accessOutsideLiveReplyFieldSpecified = value;
            }
        }

        /// <remarks/>
        public bool AccessSTT {
            get {
                return this.accessSTTField;
            }
            set {
                this.accessSTTField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AccessSTTSpecified {
            get {
                return this.accessSTTFieldSpecified;
            }
            set {
                this.accessSTTFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int EnableSTTSecureMessage {
            get {
                return this.enableSTTSecureMessageField;
            }
            set {
                this.enableSTTSecureMessageField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EnableSTTSecureMessageSpecified {
            get {
                return this.enableSTTSecureMessageFieldSpecified;
            }
            set {
                this.enableSTTSecureMessageFieldSpecified = value;
            }
        }

        /// <remarks/>
        public int MessagePlaybackRestriction {
            get {
                return this.messagePlaybackRestrictionField;
            }
            set {
                this.messagePlaybackRestrictionField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MessagePlaybackRestrictionSpecified {
            get {
                return this.messagePlaybackRestrictionFieldSpecified;
            }
            set {
                this.messagePlaybackRestrictionFieldSpecified = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAnyElementAttribute()]
        public System.Xml.XmlElement[] Any {
            get {
                return this.anyField;
            }
            set {
                this.anyField = value;
            }
        }
    }

    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.SerializableAttribute()]
    public class Coses {
        
        private Cos[] cosField;
        
        private string totalField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Cos")]
        public Cos[] Cos {
            get {
                return this.cosField;
            }
            set {
                this.cosField = value;
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="integer")]
        public string total {
            get {
                return this.totalField;
            }
            set {
                this.totalField = value;
            }
        }
    }
}
