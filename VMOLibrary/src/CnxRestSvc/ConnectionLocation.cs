using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.ComponentModel;

namespace VMOLibrary.CnxRestSvc {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ConnectionLocations {
        
        private ConnectionLocation[] connectionLocationField;
        
        private string totalField;
        
        [System.Xml.Serialization.XmlElementAttribute("ConnectionLocation")]
        public ConnectionLocation[] ConnectionLocation {
            get {
                return this.connectionLocationField;
            }
            set {
                this.connectionLocationField = value;
            }
        }
        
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ConnectionLocation {
        
        private string uRIField;
        
        private string transferDialStringField;

        private int transferNumberOfRingsField;

        private bool transferNumberOfRingsFieldSpecified;

        private int transferTimeoutField;

        private bool transferTimeoutFieldSpecified;
        
        private string objectIdField;
        
        private string localPhonePrefixField;
        
        private bool isPrimaryField;
        
        private bool isPrimaryFieldSpecified;
        
        private string defaultWaveFormatObjectIdField;
        
        private string defaultWaveFormatURIField;
        
        private bool includeLocationsField;
        
        private bool includeLocationsFieldSpecified;
        
        private int keypadMapIdField;
        
        private bool keypadMapIdFieldSpecified;
        
        private int destinationTypeField;
        
        private bool destinationTypeFieldSpecified;
        
        private string dtmfNameField;
        
        private string smtpDomainField;
        
        private string displayNameField;
        
        private string dtmfAccessIdField;
        
        private string skinnyLocalCACertificateField;
        
        private string skinnyLocalCAPrivateKeyField;
        
        private int timeZoneField;
        
        private bool timeZoneFieldSpecified;
        
        private string skinnyLocalCACertificateFileNameField;
        
        private int defaultLanguageField;
        
        private bool defaultLanguageFieldSpecified;
        
        private int defaultTTSLanguageField;
        
        private bool defaultTTSLanguageFieldSpecified;
        
        private int maxGreetingLengthField;
        
        private bool maxGreetingLengthFieldSpecified;
        
        private string voiceNameField;
        
        private string voiceFileURIField;
        
        private string voiceNameURIField;
        
        private int maxContactsField;
        
        private bool maxContactsFieldSpecified;
        
        private string smtpSmartHostField;
        
        private int agcTargetDbField;
        
        private bool agcTargetDbFieldSpecified;
        
        private string synchronizationUserObjectIdField;
        
        private string synchronizationUserURIField;
        
        private int lastUSNSentField;
        
        private bool lastUSNSentFieldSpecified;
        
        private string systemVersionField;
        
        private string defaultPartitionObjectIdField;
        
        private string defaultPartitionURIField;
        
        private string defaultSearchSpaceObjectIdField;
        
        private string defaultSearchSpaceURIField;
        
        private int smtpUnknownRecipientActionField;
        
        private bool smtpUnknownRecipientActionFieldSpecified;
        
        private int lastUSNReceivedField;
        
        private bool lastUSNReceivedFieldSpecified;
        
        private string hostAddressField;
        
        private bool pushDirectoryField;
        
        private bool pushDirectoryFieldSpecified;
        
        private bool pullDirectoryField;
        
        private bool pullDirectoryFieldSpecified;
        
        private string lastDirectoryPushDateField;
        
        private string lastDirectoryPullDateField;
        
        private int replicationSetField;
        
        private bool replicationSetFieldSpecified;
        
        private string encryptionKeyField;
        
        private bool useSmartSmtpHostField;
        
        private bool useSmartSmtpHostFieldSpecified;
        
        private bool allowCrossBoxLoginField;
        
        private bool allowCrossBoxLoginFieldSpecified;
        
        private string crossBoxDialStringField;
        
        private bool allowCrossBoxTransferField;
        
        private bool allowCrossBoxTransferFieldSpecified;
        
        private int crossBoxMaxRingsField;
        
        private bool crossBoxMaxRingsFieldSpecified;
        
        private int crossBoxSendDelayField;
        
        private bool crossBoxSendDelayFieldSpecified;
        
        private int crossBoxResponseTimeoutField;
        
        private bool crossBoxResponseTimeoutFieldSpecified;
        
        private int lastUSNAckField;
        
        private bool lastUSNAckFieldSpecified;
        
        private int replicationSetIncomingField;
        
        private bool replicationSetIncomingFieldSpecified;
        
        private int replicationSetOutgoingField;
        
        private bool replicationSetOutgoingFieldSpecified;
        
        private int pushStateField;
        
        private bool pushStateFieldSpecified;
        
        private int pullStateField;
        
        private bool pullStateFieldSpecified;
        
        private int statusField;
        
        private bool statusFieldSpecified;
        
        private System.Xml.XmlElement[] anyField;
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string URI {
            get {
                return this.uRIField;
            }
            set {
                this.uRIField = value;
            }
        }
        
        public string TransferDialString {
            get {
                return this.transferDialStringField;
            }
            set {
                this.transferDialStringField = value;
            }
        }
        
        public int TransferNumberOfRings {
            get {
                return this.transferNumberOfRingsField;
            }
            set {
                this.transferNumberOfRingsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TransferNumberOfRingsSpecified {
            get {
                return this.transferNumberOfRingsFieldSpecified;
            }
            set {
                this.transferNumberOfRingsFieldSpecified = value;
            }
        }
        
        public int TransferTimeout {
            get {
                return this.transferTimeoutField;
            }
            set {
                this.transferTimeoutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TransferTimeoutSpecified {
            get {
                return this.transferTimeoutFieldSpecified;
            }
            set {
                this.transferTimeoutFieldSpecified = value;
            }
        }
        
        public string ObjectId {
            get {
                return this.objectIdField;
            }
            set {
                this.objectIdField = value;
            }
        }
        
        public string LocalPhonePrefix {
            get {
                return this.localPhonePrefixField;
            }
            set {
                this.localPhonePrefixField = value;
            }
        }
        
        public bool IsPrimary {
            get {
                return this.isPrimaryField;
            }
            set {
                this.isPrimaryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IsPrimarySpecified {
            get {
                return this.isPrimaryFieldSpecified;
            }
            set {
                this.isPrimaryFieldSpecified = value;
            }
        }
        
        public string DefaultWaveFormatObjectId {
            get {
                return this.defaultWaveFormatObjectIdField;
            }
            set {
                this.defaultWaveFormatObjectIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string DefaultWaveFormatURI {
            get {
                return this.defaultWaveFormatURIField;
            }
            set {
                this.defaultWaveFormatURIField = value;
            }
        }
        
        public bool IncludeLocations {
            get {
                return this.includeLocationsField;
            }
            set {
                this.includeLocationsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncludeLocationsSpecified {
            get {
                return this.includeLocationsFieldSpecified;
            }
            set {
                this.includeLocationsFieldSpecified = value;
            }
        }
        
        public int KeypadMapId {
            get {
                return this.keypadMapIdField;
            }
            set {
                this.keypadMapIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool KeypadMapIdSpecified {
            get {
                return this.keypadMapIdFieldSpecified;
            }
            set {
                this.keypadMapIdFieldSpecified = value;
            }
        }
        
        public int DestinationType {
            get {
                return this.destinationTypeField;
            }
            set {
                this.destinationTypeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DestinationTypeSpecified {
            get {
                return this.destinationTypeFieldSpecified;
            }
            set {
                this.destinationTypeFieldSpecified = value;
            }
        }
        
        public string DtmfName {
            get {
                return this.dtmfNameField;
            }
            set {
                this.dtmfNameField = value;
            }
        }
        
        public string SmtpDomain {
            get {
                return this.smtpDomainField;
            }
            set {
                this.smtpDomainField = value;
            }
        }
        
        public string DisplayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
            }
        }
        
        public string DtmfAccessId {
            get {
                return this.dtmfAccessIdField;
            }
            set {
                this.dtmfAccessIdField = value;
            }
        }
        
        public string SkinnyLocalCACertificate {
            get {
                return this.skinnyLocalCACertificateField;
            }
            set {
                this.skinnyLocalCACertificateField = value;
            }
        }
        
        public string SkinnyLocalCAPrivateKey {
            get {
                return this.skinnyLocalCAPrivateKeyField;
            }
            set {
                this.skinnyLocalCAPrivateKeyField = value;
            }
        }
        
        public int TimeZone {
            get {
                return this.timeZoneField;
            }
            set {
                this.timeZoneField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TimeZoneSpecified {
            get {
                return this.timeZoneFieldSpecified;
            }
            set {
                this.timeZoneFieldSpecified = value;
            }
        }
        
        public string SkinnyLocalCACertificateFileName {
            get {
                return this.skinnyLocalCACertificateFileNameField;
            }
            set {
                this.skinnyLocalCACertificateFileNameField = value;
            }
        }
        
        public int DefaultLanguage {
            get {
                return this.defaultLanguageField;
            }
            set {
                this.defaultLanguageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DefaultLanguageSpecified {
            get {
                return this.defaultLanguageFieldSpecified;
            }
            set {
                this.defaultLanguageFieldSpecified = value;
            }
        }
        
        public int DefaultTTSLanguage {
            get {
                return this.defaultTTSLanguageField;
            }
            set {
                this.defaultTTSLanguageField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DefaultTTSLanguageSpecified {
            get {
                return this.defaultTTSLanguageFieldSpecified;
            }
            set {
                this.defaultTTSLanguageFieldSpecified = value;
            }
        }
        
        public int MaxGreetingLength {
            get {
                return this.maxGreetingLengthField;
            }
            set {
                this.maxGreetingLengthField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxGreetingLengthSpecified {
            get {
                return this.maxGreetingLengthFieldSpecified;
            }
            set {
                this.maxGreetingLengthFieldSpecified = value;
            }
        }
        
        public string VoiceName {
            get {
                return this.voiceNameField;
            }
            set {
                this.voiceNameField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string VoiceFileURI {
            get {
                return this.voiceFileURIField;
            }
            set {
                this.voiceFileURIField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string VoiceNameURI {
            get {
                return this.voiceNameURIField;
            }
            set {
                this.voiceNameURIField = value;
            }
        }
        
        public int MaxContacts {
            get {
                return this.maxContactsField;
            }
            set {
                this.maxContactsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxContactsSpecified {
            get {
                return this.maxContactsFieldSpecified;
            }
            set {
                this.maxContactsFieldSpecified = value;
            }
        }
        
        public string SmtpSmartHost {
            get {
                return this.smtpSmartHostField;
            }
            set {
                this.smtpSmartHostField = value;
            }
        }
        
        public int AgcTargetDb {
            get {
                return this.agcTargetDbField;
            }
            set {
                this.agcTargetDbField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AgcTargetDbSpecified {
            get {
                return this.agcTargetDbFieldSpecified;
            }
            set {
                this.agcTargetDbFieldSpecified = value;
            }
        }
        
        public string SynchronizationUserObjectId {
            get {
                return this.synchronizationUserObjectIdField;
            }
            set {
                this.synchronizationUserObjectIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string SynchronizationUserURI {
            get {
                return this.synchronizationUserURIField;
            }
            set {
                this.synchronizationUserURIField = value;
            }
        }
        
        public int LastUSNSent {
            get {
                return this.lastUSNSentField;
            }
            set {
                this.lastUSNSentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LastUSNSentSpecified {
            get {
                return this.lastUSNSentFieldSpecified;
            }
            set {
                this.lastUSNSentFieldSpecified = value;
            }
        }
        
        public string SystemVersion {
            get {
                return this.systemVersionField;
            }
            set {
                this.systemVersionField = value;
            }
        }
        
        public string DefaultPartitionObjectId {
            get {
                return this.defaultPartitionObjectIdField;
            }
            set {
                this.defaultPartitionObjectIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string DefaultPartitionURI {
            get {
                return this.defaultPartitionURIField;
            }
            set {
                this.defaultPartitionURIField = value;
            }
        }
        
        public string DefaultSearchSpaceObjectId {
            get {
                return this.defaultSearchSpaceObjectIdField;
            }
            set {
                this.defaultSearchSpaceObjectIdField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="anyURI")]
        public string DefaultSearchSpaceURI {
            get {
                return this.defaultSearchSpaceURIField;
            }
            set {
                this.defaultSearchSpaceURIField = value;
            }
        }
        
        public int SmtpUnknownRecipientAction {
            get {
                return this.smtpUnknownRecipientActionField;
            }
            set {
                this.smtpUnknownRecipientActionField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SmtpUnknownRecipientActionSpecified {
            get {
                return this.smtpUnknownRecipientActionFieldSpecified;
            }
            set {
                this.smtpUnknownRecipientActionFieldSpecified = value;
            }
        }
        
        public int LastUSNReceived {
            get {
                return this.lastUSNReceivedField;
            }
            set {
                this.lastUSNReceivedField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LastUSNReceivedSpecified {
            get {
                return this.lastUSNReceivedFieldSpecified;
            }
            set {
                this.lastUSNReceivedFieldSpecified = value;
            }
        }
        
        public string HostAddress {
            get {
                return this.hostAddressField;
            }
            set {
                this.hostAddressField = value;
            }
        }
        
        public bool PushDirectory {
            get {
                return this.pushDirectoryField;
            }
            set {
                this.pushDirectoryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PushDirectorySpecified {
            get {
                return this.pushDirectoryFieldSpecified;
            }
            set {
                this.pushDirectoryFieldSpecified = value;
            }
        }
        
        public bool PullDirectory {
            get {
                return this.pullDirectoryField;
            }
            set {
                this.pullDirectoryField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PullDirectorySpecified {
            get {
                return this.pullDirectoryFieldSpecified;
            }
            set {
                this.pullDirectoryFieldSpecified = value;
            }
        }
        
        public string LastDirectoryPushDate {
            get {
                return this.lastDirectoryPushDateField;
            }
            set {
                this.lastDirectoryPushDateField = value;
            }
        }
        
        public string LastDirectoryPullDate {
            get {
                return this.lastDirectoryPullDateField;
            }
            set {
                this.lastDirectoryPullDateField = value;
            }
        }
        
        public int ReplicationSet {
            get {
                return this.replicationSetField;
            }
            set {
                this.replicationSetField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReplicationSetSpecified {
            get {
                return this.replicationSetFieldSpecified;
            }
            set {
                this.replicationSetFieldSpecified = value;
            }
        }
        
        public string EncryptionKey {
            get {
                return this.encryptionKeyField;
            }
            set {
                this.encryptionKeyField = value;
            }
        }
        
        public bool UseSmartSmtpHost {
            get {
                return this.useSmartSmtpHostField;
            }
            set {
                this.useSmartSmtpHostField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UseSmartSmtpHostSpecified {
            get {
                return this.useSmartSmtpHostFieldSpecified;
            }
            set {
                this.useSmartSmtpHostFieldSpecified = value;
            }
        }
        
        public bool AllowCrossBoxLogin {
            get {
                return this.allowCrossBoxLoginField;
            }
            set {
                this.allowCrossBoxLoginField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllowCrossBoxLoginSpecified {
            get {
                return this.allowCrossBoxLoginFieldSpecified;
            }
            set {
                this.allowCrossBoxLoginFieldSpecified = value;
            }
        }
        
        public string CrossBoxDialString {
            get {
                return this.crossBoxDialStringField;
            }
            set {
                this.crossBoxDialStringField = value;
            }
        }
        
        public bool AllowCrossBoxTransfer {
            get {
                return this.allowCrossBoxTransferField;
            }
            set {
                this.allowCrossBoxTransferField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllowCrossBoxTransferSpecified {
            get {
                return this.allowCrossBoxTransferFieldSpecified;
            }
            set {
                this.allowCrossBoxTransferFieldSpecified = value;
            }
        }
        
        public int CrossBoxMaxRings {
            get {
                return this.crossBoxMaxRingsField;
            }
            set {
                this.crossBoxMaxRingsField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CrossBoxMaxRingsSpecified {
            get {
                return this.crossBoxMaxRingsFieldSpecified;
            }
            set {
                this.crossBoxMaxRingsFieldSpecified = value;
            }
        }
        
        public int CrossBoxSendDelay {
            get {
                return this.crossBoxSendDelayField;
            }
            set {
                this.crossBoxSendDelayField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CrossBoxSendDelaySpecified {
            get {
                return this.crossBoxSendDelayFieldSpecified;
            }
            set {
                this.crossBoxSendDelayFieldSpecified = value;
            }
        }
        
        public int CrossBoxResponseTimeout {
            get {
                return this.crossBoxResponseTimeoutField;
            }
            set {
                this.crossBoxResponseTimeoutField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CrossBoxResponseTimeoutSpecified {
            get {
                return this.crossBoxResponseTimeoutFieldSpecified;
            }
            set {
                this.crossBoxResponseTimeoutFieldSpecified = value;
            }
        }
        
        public int LastUSNAck {
            get {
                return this.lastUSNAckField;
            }
            set {
                this.lastUSNAckField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LastUSNAckSpecified {
            get {
                return this.lastUSNAckFieldSpecified;
            }
            set {
                this.lastUSNAckFieldSpecified = value;
            }
        }
        
        public int ReplicationSetIncoming {
            get {
                return this.replicationSetIncomingField;
            }
            set {
                this.replicationSetIncomingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReplicationSetIncomingSpecified {
            get {
                return this.replicationSetIncomingFieldSpecified;
            }
            set {
                this.replicationSetIncomingFieldSpecified = value;
            }
        }
        
        public int ReplicationSetOutgoing {
            get {
                return this.replicationSetOutgoingField;
            }
            set {
                this.replicationSetOutgoingField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReplicationSetOutgoingSpecified {
            get {
                return this.replicationSetOutgoingFieldSpecified;
            }
            set {
                this.replicationSetOutgoingFieldSpecified = value;
            }
        }
        
        public int PushState {
            get {
                return this.pushStateField;
            }
            set {
                this.pushStateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PushStateSpecified {
            get {
                return this.pushStateFieldSpecified;
            }
            set {
                this.pushStateFieldSpecified = value;
            }
        }
        
        public int PullState {
            get {
                return this.pullStateField;
            }
            set {
                this.pullStateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PullStateSpecified {
            get {
                return this.pullStateFieldSpecified;
            }
            set {
                this.pullStateFieldSpecified = value;
            }
        }
        
        public int Status {
            get {
                return this.statusField;
            }
            set {
                this.statusField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool StatusSpecified {
            get {
                return this.statusFieldSpecified;
            }
            set {
                this.statusFieldSpecified = value;
            }
        }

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
}
