namespace VMOLibrary.CnxRestSvc
{
    [System.Serializable]
    [System.ComponentModel.DesignerCategory("code")]
    [System.Diagnostics.DebuggerStepThrough]
    [System.Xml.Serialization.XmlRoot(Namespace = "", IsNullable = false)]
    [System.CodeDom.Compiler.GeneratedCode("xsd", "2.0.50727.3038")]
    public class User
    {
        private string uRIField;
        private string objectIdField;
        private bool useDefaultLanguageField;
        private bool useDefaultLanguageFieldSpecified;
        private string firstNameField;
        private string initialsField;
        private string lastNameField;
        private string aliasField;
        private string cityField;
        private string stateField;
        private string countryField;
        private string postalCodeField;
        private string departmentField;
        private string managerField;
        private string titleField;
        private string buildingField;
        private string employeeIdField;
        private string addressField;
        private string displayNameField;
        private string billingIdField;
        private string emailAddressField;
        private int timeZoneField;
        private bool timeZoneFieldSpecified;
        private string creationTimeField;
        private bool isTemplateField;
        private bool isTemplateFieldSpecified;
        private string dtmfNameFirstLastField;
        private string dtmfNameLastFirstField;
        private string cosObjectIdField;
        private string cosURIField;
        private int languageField;
        private bool languageFieldSpecified;
        private string voiceNameField;
        private string voiceFileURIField;
        private string voiceNameURIField;
        private string locationObjectIdField;
        private string locationURIField;
        private string enhancedSecurityAliasField;
        private int addressModeField;
        private bool addressModeFieldSpecified;
        private int clockModeField;
        private bool clockModeFieldSpecified;
        private string conversationTuiField;
        private bool greetByNameField;
        private bool greetByNameFieldSpecified;
        private bool listInDirectoryField;
        private bool listInDirectoryFieldSpecified;
        private bool isVmEnrolledField;
        private bool isVmEnrolledFieldSpecified;
        private bool sayCopiedNamesField;
        private bool sayCopiedNamesFieldSpecified;
        private bool sayDistributionListField;
        private bool sayDistributionListFieldSpecified;
        private bool sayMsgNumberField;
        private bool sayMsgNumberFieldSpecified;
        private bool saySenderField;
        private bool saySenderFieldSpecified;
        private bool sayTimestampAfterField;
        private bool sayTimestampAfterFieldSpecified;
        private bool sayTimestampBeforeField;
        private bool sayTimestampBeforeFieldSpecified;
        private bool sayTotalNewField;
        private bool sayTotalNewFieldSpecified;
        private bool sayTotalNewEmailField;
        private bool sayTotalNewEmailFieldSpecified;
        private bool sayTotalNewFaxField;
        private bool sayTotalNewFaxFieldSpecified;
        private bool sayTotalNewVoiceField;
        private bool sayTotalNewVoiceFieldSpecified;
        private bool sayTotalReceiptsField;
        private bool sayTotalReceiptsFieldSpecified;
        private bool sayTotalSavedField;
        private bool sayTotalSavedFieldSpecified;
        private int speedField;
        private bool speedFieldSpecified;
        private string mediaSwitchObjectIdField;
        private string phoneSystemURIField;
        private bool undeletableField;
        private bool undeletableFieldSpecified;
        private bool useBriefPromptsField;
        private bool useBriefPromptsFieldSpecified;
        private int volumeField;
        private bool volumeFieldSpecified;
        private bool enAltGreetDontRingPhoneField;
        private bool enAltGreetDontRingPhoneFieldSpecified;
        private bool enAltGreetPreventSkipField;
        private bool enAltGreetPreventSkipFieldSpecified;
        private bool enAltGreetPreventMsgField;
        private bool enAltGreetPreventMsgFieldSpecified;
        private bool encryptPrivateMessagesField;
        private bool encryptPrivateMessagesFieldSpecified;
        private int deletedMessageSortOrderField;
        private bool deletedMessageSortOrderFieldSpecified;
        private bool sayAltGreetWarningField;
        private bool sayAltGreetWarningFieldSpecified;
        private bool saySenderExtensionField;
        private bool saySenderExtensionFieldSpecified;
        private bool sayAniField;
        private bool sayAniFieldSpecified;
        private string xferStringField;
        private int callAnswerTimeoutField;
        private bool callAnswerTimeoutFieldSpecified;
        private string callHandlerObjectIdField;
        private string callhandlerURIField;
        private string altFirstNameField;
        private string altLastNameField;
        private bool messageTypeMenuField;
        private bool messageTypeMenuFieldSpecified;
        private int newMessageSortOrderField;
        private bool newMessageSortOrderFieldSpecified;
        private int savedMessageSortOrderField;
        private bool savedMessageSortOrderFieldSpecified;
        private int messageLocatorSortOrderField;
        private bool messageLocatorSortOrderFieldSpecified;
        private string newMessageStackOrderField;
        private string savedMessageStackOrderField;
        private bool enablePersonalRulesField;
        private bool enablePersonalRulesFieldSpecified;
        private string forcedAuthorizationCodeField;
        private bool recordUnknownCallerNameField;
        private bool recordUnknownCallerNameFieldSpecified;
        private bool ringPrimaryPhoneFirstField;
        private bool ringPrimaryPhoneFirstFieldSpecified;
        private int exitActionField;
        private bool exitActionFieldSpecified;
        private string exitTargetConversationField;
        private int promptSpeedField;
        private bool promptSpeedFieldSpecified;
        private string exitTargetHandlerObjectIdField;
        private int repeatMenuField;
        private bool repeatMenuFieldSpecified;
        private int firstDigitTimeoutField;
        private bool firstDigitTimeoutFieldSpecified;
        private int interdigitDelayField;
        private bool interdigitDelayFieldSpecified;
        private int promptVolumeField;
        private bool promptVolumeFieldSpecified;
        private int delayAfterGreetingField;
        private bool delayAfterGreetingFieldSpecified;
        private string clientMatterCodeField;
        private string exitCallActionObjectIdField;
        private bool addressAfterRecordField;
        private bool addressAfterRecordFieldSpecified;
        private string dtmfAccessIdField;
        private bool confirmDeleteMessageField;
        private bool confirmDeleteMessageFieldSpecified;
        private bool confirmDeleteDeletedMessageField;
        private bool confirmDeleteDeletedMessageFieldSpecified;
        private bool confirmDeleteMultipleMessagesField;
        private bool confirmDeleteMultipleMessagesFieldSpecified;
        private string mailboxDnField;
        private string pabLastImportedField;
        private bool isClockMode24HourField;
        private bool isClockMode24HourFieldSpecified;
        private string synchScheduleObjectIdField;
        private string synchScheduleURIField;
        private bool routeNDRToSenderField;
        private bool routeNDRToSenderFieldSpecified;
        private bool isSetForVmEnrollmentField;
        private bool isSetForVmEnrollmentFieldSpecified;
        private bool voiceNameRequiredField;
        private bool voiceNameRequiredFieldSpecified;
        private bool sendBroadcastMsgField;
        private bool sendBroadcastMsgFieldSpecified;
        private bool updateBroadcastMsgField;
        private bool updateBroadcastMsgFieldSpecified;
        private string conversationVuiField;
        private string conversationNameField;
        private int speechCompleteTimeoutField;
        private bool speechCompleteTimeoutFieldSpecified;
        private int speechIncompleteTimeoutField;
        private bool speechIncompleteTimeoutFieldSpecified;
        private bool useVuiField;
        private bool useVuiFieldSpecified;
        private bool skipPasswordForKnownDeviceField;
        private bool skipPasswordForKnownDeviceFieldSpecified;
        private bool jumpToMessagesOnLoginField;
        private bool jumpToMessagesOnLoginFieldSpecified;
        private bool useDefaultTimeZoneField;
        private bool useDefaultTimeZoneFieldSpecified;
        private bool enableMessageLocatorField;
        private bool enableMessageLocatorFieldSpecified;
        private string ccmIdField;
        private int ccmIdTypeField;
        private bool ccmIdTypeFieldSpecified;
        private string dtmfNameFirstField;
        private string dtmfNameLastField;
        private int assistantRowsPerPageField;
        private bool assistantRowsPerPageFieldSpecified;
        private int inboxMessagesPerPageField;
        private bool inboxMessagesPerPageFieldSpecified;
        private int inboxAutoRefreshField;
        private bool inboxAutoRefreshFieldSpecified;
        private bool inboxAutoResolveMessageRecipientsField;
        private bool inboxAutoResolveMessageRecipientsFieldSpecified;
        private int pcaAddressBookRowsPerPageField;
        private bool pcaAddressBookRowsPerPageFieldSpecified;
        private string pcaHomePageField;
        private bool readOnlyField;
        private bool readOnlyFieldSpecified;
        private bool enableTtsField;
        private bool enableTtsFieldSpecified;
        private string smtpAddressField;
        private int confirmationConfidenceThresholdField;
        private bool confirmationConfidenceThresholdFieldSpecified;
        private int announceUpcomingMeetingsField;
        private bool announceUpcomingMeetingsFieldSpecified;
        private int speechConfidenceThresholdField;
        private bool speechConfidenceThresholdFieldSpecified;
        private int speechSpeedVsAccuracyField;
        private bool speechSpeedVsAccuracyFieldSpecified;
        private int speechSensitivityField;
        private bool speechSensitivityFieldSpecified;
        private bool enableVisualMessageLocatorField;
        private bool enableVisualMessageLocatorFieldSpecified;
        private bool continuousAddModeField;
        private bool continuousAddModeFieldSpecified;
        private bool nameConfirmationField;
        private bool nameConfirmationFieldSpecified;
        private int commandDigitTimeoutField;
        private bool commandDigitTimeoutFieldSpecified;
        private bool saveMessageOnHangupField;
        private bool saveMessageOnHangupFieldSpecified;
        private int sendMessageOnHangupField;
        private bool sendMessageOnHangupFieldSpecified;
        private int skipForwardTimeField;
        private bool skipForwardTimeFieldSpecified;
        private int skipReverseTimeField;
        private bool skipReverseTimeFieldSpecified;
        private bool useShortPollForCacheField;
        private bool useShortPollForCacheFieldSpecified;
        private string searchByExtensionSearchSpaceObjectIdField;
        private string searchByExtensionSearchSpaceURIField;
        private string searchByNameSearchSpaceObjectIdField;
        private string searchByNameSearchSpaceURIField;
        private string partitionObjectIdField;
        private string partitionURIField;
        private bool useDynamicNameSearchWeightField;
        private bool useDynamicNameSearchWeightFieldSpecified;
        private string ldapCcmPkidField;
        private int ldapTypeField;
        private bool ldapTypeFieldSpecified;
        private string faxServerObjectIdField;
        private string faxServerURIField;
        private string ldapCcmUserIdField;
        private string mwisURIField;
        private string notificationDevicesURIField;
        private string messageHandlersURIField;
        private string externalServiceAccountsURIField;
        private string alternateExtensionsURIField;
        private string privateListsURIField;
        private System.Xml.XmlElement[] anyField;
        private string smtpProxyAddressesURIField;
        private string alternateNamesURIField;

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string URI
        {
            get { return this.uRIField; }
            set { this.uRIField = value; }
        }

        public string ObjectId
        {
            get { return this.objectIdField; }
            set { this.objectIdField = value; }
        }

        public bool UseDefaultLanguage
        {
            get { return this.useDefaultLanguageField; }
            set { this.useDefaultLanguageField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool UseDefaultLanguageSpecified
        {
            get { return this.useDefaultLanguageFieldSpecified; }
            set { this.useDefaultLanguageFieldSpecified = value; }
        }

        public string FirstName
        {
            get { return this.firstNameField; }
            set { this.firstNameField = value; }
        }

        public string Initials
        {
            get { return this.initialsField; }
            set { this.initialsField = value; }
        }

        public string LastName
        {
            get { return this.lastNameField; }
            set { this.lastNameField = value; }
        }

        public string Alias
        {
            get { return this.aliasField; }
            set { this.aliasField = value; }
        }

        public string City
        {
            get { return this.cityField; }
            set { this.cityField = value; }
        }

        public string State
        {
            get { return this.stateField; }
            set { this.stateField = value; }
        }

        public string Country
        {
            get { return this.countryField; }
            set { this.countryField = value; }
        }

        public string PostalCode
        {
            get { return this.postalCodeField; }
            set { this.postalCodeField = value; }
        }

        public string Department
        {
            get { return this.departmentField; }
            set { this.departmentField = value; }
        }

        public string Manager
        {
            get { return this.managerField; }
            set { this.managerField = value; }
        }

        public string Title
        {
            get { return this.titleField; }
            set { this.titleField = value; }
        }

        public string Building
        {
            get { return this.buildingField; }
            set { this.buildingField = value; }
        }

        public string EmployeeId
        {
            get { return this.employeeIdField; }
            set { this.employeeIdField = value; }
        }

        public string Address
        {
            get { return this.addressField; }
            set { this.addressField = value; }
        }

        public string DisplayName
        {
            get { return this.displayNameField; }
            set { this.displayNameField = value; }
        }

        public string BillingId
        {
            get { return this.billingIdField; }
            set { this.billingIdField = value; }
        }

        public string EmailAddress
        {
            get { return this.emailAddressField; }
            set { this.emailAddressField = value; }
        }

        public int TimeZone
        {
            get { return this.timeZoneField; }
            set { this.timeZoneField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool TimeZoneSpecified
        {
            get { return this.timeZoneFieldSpecified; }
            set { this.timeZoneFieldSpecified = value; }
        }

        public string CreationTime
        {
            get { return this.creationTimeField; }
            set { this.creationTimeField = value; }
        }

        public bool IsTemplate
        {
            get { return this.isTemplateField; }
            set { this.isTemplateField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsTemplateSpecified
        {
            get { return this.isTemplateFieldSpecified; }
            set { this.isTemplateFieldSpecified = value; }
        }

        public string DtmfNameFirstLast
        {
            get { return this.dtmfNameFirstLastField; }
            set { this.dtmfNameFirstLastField = value; }
        }

        public string DtmfNameLastFirst
        {
            get { return this.dtmfNameLastFirstField; }
            set { this.dtmfNameLastFirstField = value; }
        }

        public string CosObjectId
        {
            get { return this.cosObjectIdField; }
            set { this.cosObjectIdField = value; }
        }

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string CosURI
        {
            get { return this.cosURIField; }
            set { this.cosURIField = value; }
        }

        public int Language
        {
            get { return this.languageField; }
            set { this.languageField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool LanguageSpecified
        {
            get { return this.languageFieldSpecified; }
            set { this.languageFieldSpecified = value; }
        }

        public string VoiceName
        {
            get { return this.voiceNameField; }
            set { this.voiceNameField = value; }
        }

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string VoiceFileURI
        {
            get { return this.voiceFileURIField; }
            set { this.voiceFileURIField = value; }
        }

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string VoiceNameURI
        {
            get { return this.voiceNameURIField; }
            set { this.voiceNameURIField = value; }
        }

        public string LocationObjectId
        {
            get { return this.locationObjectIdField; }
            set { this.locationObjectIdField = value; }
        }

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string LocationURI
        {
            get { return this.locationURIField; }
            set { this.locationURIField = value; }
        }

        public string EnhancedSecurityAlias
        {
            get { return this.enhancedSecurityAliasField; }
            set { this.enhancedSecurityAliasField = value; }
        }

        public int AddressMode
        {
            get { return this.addressModeField; }
            set { this.addressModeField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool AddressModeSpecified
        {
            get { return this.addressModeFieldSpecified; }
            set { this.addressModeFieldSpecified = value; }
        }

        public int ClockMode
        {
            get { return this.clockModeField; }
            set { this.clockModeField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool ClockModeSpecified
        {
            get { return this.clockModeFieldSpecified; }
            set { this.clockModeFieldSpecified = value; }
        }

        public string ConversationTui
        {
            get { return this.conversationTuiField; }
            set { this.conversationTuiField = value; }
        }

        public bool GreetByName
        {
            get { return this.greetByNameField; }
            set { this.greetByNameField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool GreetByNameSpecified
        {
            get { return this.greetByNameFieldSpecified; }
            set { this.greetByNameFieldSpecified = value; }
        }

        public bool ListInDirectory
        {
            get { return this.listInDirectoryField; }
            set { this.listInDirectoryField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool ListInDirectorySpecified
        {
            get { return this.listInDirectoryFieldSpecified; }
            set { this.listInDirectoryFieldSpecified = value; }
        }

        public bool IsVmEnrolled
        {
            get { return this.isVmEnrolledField; }
            set { this.isVmEnrolledField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsVmEnrolledSpecified
        {
            get { return this.isVmEnrolledFieldSpecified; }
            set { this.isVmEnrolledFieldSpecified = value; }
        }

        public bool SayCopiedNames
        {
            get { return this.sayCopiedNamesField; }
            set { this.sayCopiedNamesField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SayCopiedNamesSpecified
        {
            get { return this.sayCopiedNamesFieldSpecified; }
            set { this.sayCopiedNamesFieldSpecified = value; }
        }

        public bool SayDistributionList
        {
            get { return this.sayDistributionListField; }
            set { this.sayDistributionListField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SayDistributionListSpecified
        {
            get { return this.sayDistributionListFieldSpecified; }
            set { this.sayDistributionListFieldSpecified = value; }
        }

        public bool SayMsgNumber
        {
            get { return this.sayMsgNumberField; }
            set { this.sayMsgNumberField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SayMsgNumberSpecified
        {
            get { return this.sayMsgNumberFieldSpecified; }
            set { this.sayMsgNumberFieldSpecified = value; }
        }

        public bool SaySender
        {
            get { return this.saySenderField; }
            set { this.saySenderField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SaySenderSpecified
        {
            get { return this.saySenderFieldSpecified; }
            set { this.saySenderFieldSpecified = value; }
        }

        public bool SayTimestampAfter
        {
            get { return this.sayTimestampAfterField; }
            set { this.sayTimestampAfterField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SayTimestampAfterSpecified
        {
            get { return this.sayTimestampAfterFieldSpecified; }
            set { this.sayTimestampAfterFieldSpecified = value; }
        }

        public bool SayTimestampBefore
        {
            get { return this.sayTimestampBeforeField; }
            set { this.sayTimestampBeforeField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SayTimestampBeforeSpecified
        {
            get { return this.sayTimestampBeforeFieldSpecified; }
            set { this.sayTimestampBeforeFieldSpecified = value; }
        }

        public bool SayTotalNew
        {
            get { return this.sayTotalNewField; }
            set { this.sayTotalNewField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SayTotalNewSpecified
        {
            get { return this.sayTotalNewFieldSpecified; }
            set { this.sayTotalNewFieldSpecified = value; }
        }

        public bool SayTotalNewEmail
        {
            get { return this.sayTotalNewEmailField; }
            set { this.sayTotalNewEmailField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SayTotalNewEmailSpecified
        {
            get { return this.sayTotalNewEmailFieldSpecified; }
            set { this.sayTotalNewEmailFieldSpecified = value; }
        }

        public bool SayTotalNewFax
        {
            get { return this.sayTotalNewFaxField; }
            set { this.sayTotalNewFaxField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SayTotalNewFaxSpecified
        {
            get { return this.sayTotalNewFaxFieldSpecified; }
            set { this.sayTotalNewFaxFieldSpecified = value; }
        }

        public bool SayTotalNewVoice
        {
            get { return this.sayTotalNewVoiceField; }
            set { this.sayTotalNewVoiceField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SayTotalNewVoiceSpecified
        {
            get { return this.sayTotalNewVoiceFieldSpecified; }
            set { this.sayTotalNewVoiceFieldSpecified = value; }
        }

        public bool SayTotalReceipts
        {
            get { return this.sayTotalReceiptsField; }
            set { this.sayTotalReceiptsField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SayTotalReceiptsSpecified
        {
            get { return this.sayTotalReceiptsFieldSpecified; }
            set { this.sayTotalReceiptsFieldSpecified = value; }
        }

        public bool SayTotalSaved
        {
            get { return this.sayTotalSavedField; }
            set { this.sayTotalSavedField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SayTotalSavedSpecified
        {
            get { return this.sayTotalSavedFieldSpecified; }
            set { this.sayTotalSavedFieldSpecified = value; }
        }

        public int Speed
        {
            get { return this.speedField; }
            set { this.speedField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SpeedSpecified
        {
            get { return this.speedFieldSpecified; }
            set { this.speedFieldSpecified = value; }
        }

        public string MediaSwitchObjectId
        {
            get { return this.mediaSwitchObjectIdField; }
            set { this.mediaSwitchObjectIdField = value; }
        }

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string PhoneSystemURI
        {
            get { return this.phoneSystemURIField; }
            set { this.phoneSystemURIField = value; }
        }

        public bool Undeletable
        {
            get { return this.undeletableField; }
            set { this.undeletableField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool UndeletableSpecified
        {
            get { return this.undeletableFieldSpecified; }
            set { this.undeletableFieldSpecified = value; }
        }

        public bool UseBriefPrompts
        {
            get { return this.useBriefPromptsField; }
            set { this.useBriefPromptsField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool UseBriefPromptsSpecified
        {
            get { return this.useBriefPromptsFieldSpecified; }
            set { this.useBriefPromptsFieldSpecified = value; }
        }

        public int Volume
        {
            get { return this.volumeField; }
            set { this.volumeField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool VolumeSpecified
        {
            get { return this.volumeFieldSpecified; }
            set { this.volumeFieldSpecified = value; }
        }

        public bool EnAltGreetDontRingPhone
        {
            get { return this.enAltGreetDontRingPhoneField; }
            set { this.enAltGreetDontRingPhoneField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool EnAltGreetDontRingPhoneSpecified
        {
            get { return this.enAltGreetDontRingPhoneFieldSpecified; }
            set { this.enAltGreetDontRingPhoneFieldSpecified = value; }
        }

        public bool EnAltGreetPreventSkip
        {
            get { return this.enAltGreetPreventSkipField; }
            set { this.enAltGreetPreventSkipField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool EnAltGreetPreventSkipSpecified
        {
            get { return this.enAltGreetPreventSkipFieldSpecified; }
            set { this.enAltGreetPreventSkipFieldSpecified = value; }
        }

        public bool EnAltGreetPreventMsg
        {
            get { return this.enAltGreetPreventMsgField; }
            set { this.enAltGreetPreventMsgField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool EnAltGreetPreventMsgSpecified
        {
            get { return this.enAltGreetPreventMsgFieldSpecified; }
            set { this.enAltGreetPreventMsgFieldSpecified = value; }
        }

        public bool EncryptPrivateMessages
        {
            get { return this.encryptPrivateMessagesField; }
            set { this.encryptPrivateMessagesField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool EncryptPrivateMessagesSpecified
        {
            get { return this.encryptPrivateMessagesFieldSpecified; }
            set { this.encryptPrivateMessagesFieldSpecified = value; }
        }

        public int DeletedMessageSortOrder
        {
            get { return this.deletedMessageSortOrderField; }
            set { this.deletedMessageSortOrderField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool DeletedMessageSortOrderSpecified
        {
            get { return this.deletedMessageSortOrderFieldSpecified; }
            set { this.deletedMessageSortOrderFieldSpecified = value; }
        }

        public bool SayAltGreetWarning
        {
            get { return this.sayAltGreetWarningField; }
            set { this.sayAltGreetWarningField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SayAltGreetWarningSpecified
        {
            get { return this.sayAltGreetWarningFieldSpecified; }
            set { this.sayAltGreetWarningFieldSpecified = value; }
        }

        public bool SaySenderExtension
        {
            get { return this.saySenderExtensionField; }
            set { this.saySenderExtensionField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SaySenderExtensionSpecified
        {
            get { return this.saySenderExtensionFieldSpecified; }
            set { this.saySenderExtensionFieldSpecified = value; }
        }

        public bool SayAni
        {
            get { return this.sayAniField; }
            set { this.sayAniField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SayAniSpecified
        {
            get { return this.sayAniFieldSpecified; }
            set { this.sayAniFieldSpecified = value; }
        }

        public string XferString
        {
            get { return this.xferStringField; }
            set { this.xferStringField = value; }
        }

        public int CallAnswerTimeout
        {
            get { return this.callAnswerTimeoutField; }
            set { this.callAnswerTimeoutField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool CallAnswerTimeoutSpecified
        {
            get { return this.callAnswerTimeoutFieldSpecified; }
            set { this.callAnswerTimeoutFieldSpecified = value; }
        }

        public string CallHandlerObjectId
        {
            get { return this.callHandlerObjectIdField; }
            set { this.callHandlerObjectIdField = value; }
        }

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string CallhandlerURI
        {
            get { return this.callhandlerURIField; }
            set { this.callhandlerURIField = value; }
        }

        public string AltFirstName
        {
            get { return this.altFirstNameField; }
            set { this.altFirstNameField = value; }
        }

        public string AltLastName
        {
            get { return this.altLastNameField; }
            set { this.altLastNameField = value; }
        }

        public bool MessageTypeMenu
        {
            get { return this.messageTypeMenuField; }
            set { this.messageTypeMenuField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool MessageTypeMenuSpecified
        {
            get { return this.messageTypeMenuFieldSpecified; }
            set { this.messageTypeMenuFieldSpecified = value; }
        }

        public int NewMessageSortOrder
        {
            get { return this.newMessageSortOrderField; }
            set { this.newMessageSortOrderField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool NewMessageSortOrderSpecified
        {
            get { return this.newMessageSortOrderFieldSpecified; }
            set { this.newMessageSortOrderFieldSpecified = value; }
        }

        public int SavedMessageSortOrder
        {
            get { return this.savedMessageSortOrderField; }
            set { this.savedMessageSortOrderField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SavedMessageSortOrderSpecified
        {
            get { return this.savedMessageSortOrderFieldSpecified; }
            set { this.savedMessageSortOrderFieldSpecified = value; }
        }

        public int MessageLocatorSortOrder
        {
            get { return this.messageLocatorSortOrderField; }
            set { this.messageLocatorSortOrderField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool MessageLocatorSortOrderSpecified
        {
            get { return this.messageLocatorSortOrderFieldSpecified; }
            set { this.messageLocatorSortOrderFieldSpecified = value; }
        }

        public string NewMessageStackOrder
        {
            get { return this.newMessageStackOrderField; }
            set { this.newMessageStackOrderField = value; }
        }

        public string SavedMessageStackOrder
        {
            get { return this.savedMessageStackOrderField; }
            set { this.savedMessageStackOrderField = value; }
        }

        public bool EnablePersonalRules
        {
            get { return this.enablePersonalRulesField; }
            set { this.enablePersonalRulesField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool EnablePersonalRulesSpecified
        {
            get { return this.enablePersonalRulesFieldSpecified; }
            set { this.enablePersonalRulesFieldSpecified = value; }
        }

        public string ForcedAuthorizationCode
        {
            get { return this.forcedAuthorizationCodeField; }
            set { this.forcedAuthorizationCodeField = value; }
        }

        public bool RecordUnknownCallerName
        {
            get { return this.recordUnknownCallerNameField; }
            set { this.recordUnknownCallerNameField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool RecordUnknownCallerNameSpecified
        {
            get { return this.recordUnknownCallerNameFieldSpecified; }
            set { this.recordUnknownCallerNameFieldSpecified = value; }
        }

        public bool RingPrimaryPhoneFirst
        {
            get { return this.ringPrimaryPhoneFirstField; }
            set { this.ringPrimaryPhoneFirstField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool RingPrimaryPhoneFirstSpecified
        {
            get { return this.ringPrimaryPhoneFirstFieldSpecified; }
            set { this.ringPrimaryPhoneFirstFieldSpecified = value; }
        }

        public int ExitAction
        {
            get { return this.exitActionField; }
            set { this.exitActionField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool ExitActionSpecified
        {
            get { return this.exitActionFieldSpecified; }
            set { this.exitActionFieldSpecified = value; }
        }

        public string ExitTargetConversation
        {
            get { return this.exitTargetConversationField; }
            set { this.exitTargetConversationField = value; }
        }

        public int PromptSpeed
        {
            get { return this.promptSpeedField; }
            set { this.promptSpeedField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool PromptSpeedSpecified
        {
            get { return this.promptSpeedFieldSpecified; }
            set { this.promptSpeedFieldSpecified = value; }
        }

        public string ExitTargetHandlerObjectId
        {
            get { return this.exitTargetHandlerObjectIdField; }
            set { this.exitTargetHandlerObjectIdField = value; }
        }

        public int RepeatMenu
        {
            get { return this.repeatMenuField; }
            set { this.repeatMenuField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool RepeatMenuSpecified
        {
            get { return this.repeatMenuFieldSpecified; }
            set { this.repeatMenuFieldSpecified = value; }
        }

        public int FirstDigitTimeout
        {
            get { return this.firstDigitTimeoutField; }
            set { this.firstDigitTimeoutField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool FirstDigitTimeoutSpecified
        {
            get { return this.firstDigitTimeoutFieldSpecified; }
            set { this.firstDigitTimeoutFieldSpecified = value; }
        }

        public int InterdigitDelay
        {
            get { return this.interdigitDelayField; }
            set { this.interdigitDelayField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool InterdigitDelaySpecified
        {
            get { return this.interdigitDelayFieldSpecified; }
            set { this.interdigitDelayFieldSpecified = value; }
        }

        public int PromptVolume
        {
            get { return this.promptVolumeField; }
            set { this.promptVolumeField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool PromptVolumeSpecified
        {
            get { return this.promptVolumeFieldSpecified; }
            set { this.promptVolumeFieldSpecified = value; }
        }

        public int DelayAfterGreeting
        {
            get { return this.delayAfterGreetingField; }
            set { this.delayAfterGreetingField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool DelayAfterGreetingSpecified
        {
            get { return this.delayAfterGreetingFieldSpecified; }
            set { this.delayAfterGreetingFieldSpecified = value; }
        }

        public string ClientMatterCode
        {
            get { return this.clientMatterCodeField; }
            set { this.clientMatterCodeField = value; }
        }

        public string ExitCallActionObjectId
        {
            get { return this.exitCallActionObjectIdField; }
            set { this.exitCallActionObjectIdField = value; }
        }

        public bool AddressAfterRecord
        {
            get { return this.addressAfterRecordField; }
            set { this.addressAfterRecordField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool AddressAfterRecordSpecified
        {
            get { return this.addressAfterRecordFieldSpecified; }
            set { this.addressAfterRecordFieldSpecified = value; }
        }

        public string DtmfAccessId
        {
            get { return this.dtmfAccessIdField; }
            set { this.dtmfAccessIdField = value; }
        }

        public bool ConfirmDeleteMessage
        {
            get { return this.confirmDeleteMessageField; }
            set { this.confirmDeleteMessageField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool ConfirmDeleteMessageSpecified
        {
            get { return this.confirmDeleteMessageFieldSpecified; }
            set { this.confirmDeleteMessageFieldSpecified = value; }
        }

        public bool ConfirmDeleteDeletedMessage
        {
            get { return this.confirmDeleteDeletedMessageField; }
            set { this.confirmDeleteDeletedMessageField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool ConfirmDeleteDeletedMessageSpecified
        {
            get { return this.confirmDeleteDeletedMessageFieldSpecified; }
            set { this.confirmDeleteDeletedMessageFieldSpecified = value; }
        }

        public bool ConfirmDeleteMultipleMessages
        {
            get { return this.confirmDeleteMultipleMessagesField; }
            set { this.confirmDeleteMultipleMessagesField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool ConfirmDeleteMultipleMessagesSpecified
        {
            get { return this.confirmDeleteMultipleMessagesFieldSpecified; }
            set { this.confirmDeleteMultipleMessagesFieldSpecified = value; }
        }

        public string MailboxDn
        {
            get { return this.mailboxDnField; }
            set { this.mailboxDnField = value; }
        }

        public string PabLastImported
        {
            get { return this.pabLastImportedField; }
            set { this.pabLastImportedField = value; }
        }

        public bool IsClockMode24Hour
        {
            get { return this.isClockMode24HourField; }
            set { this.isClockMode24HourField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsClockMode24HourSpecified
        {
            get { return this.isClockMode24HourFieldSpecified; }
            set { this.isClockMode24HourFieldSpecified = value; }
        }

        public string SynchScheduleObjectId
        {
            get { return this.synchScheduleObjectIdField; }
            set { this.synchScheduleObjectIdField = value; }
        }

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string SynchScheduleURI
        {
            get { return this.synchScheduleURIField; }
            set { this.synchScheduleURIField = value; }
        }

        public bool RouteNDRToSender
        {
            get { return this.routeNDRToSenderField; }
            set { this.routeNDRToSenderField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool RouteNDRToSenderSpecified
        {
            get { return this.routeNDRToSenderFieldSpecified; }
            set { this.routeNDRToSenderFieldSpecified = value; }
        }

        public bool IsSetForVmEnrollment
        {
            get { return this.isSetForVmEnrollmentField; }
            set { this.isSetForVmEnrollmentField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsSetForVmEnrollmentSpecified
        {
            get { return this.isSetForVmEnrollmentFieldSpecified; }
            set { this.isSetForVmEnrollmentFieldSpecified = value; }
        }

        public bool VoiceNameRequired
        {
            get { return this.voiceNameRequiredField; }
            set { this.voiceNameRequiredField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool VoiceNameRequiredSpecified
        {
            get { return this.voiceNameRequiredFieldSpecified; }
            set { this.voiceNameRequiredFieldSpecified = value; }
        }

        public bool SendBroadcastMsg
        {
            get { return this.sendBroadcastMsgField; }
            set { this.sendBroadcastMsgField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SendBroadcastMsgSpecified
        {
            get { return this.sendBroadcastMsgFieldSpecified; }
            set { this.sendBroadcastMsgFieldSpecified = value; }
        }

        public bool UpdateBroadcastMsg
        {
            get { return this.updateBroadcastMsgField; }
            set { this.updateBroadcastMsgField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool UpdateBroadcastMsgSpecified
        {
            get { return this.updateBroadcastMsgFieldSpecified; }
            set { this.updateBroadcastMsgFieldSpecified = value; }
        }

        public string ConversationVui
        {
            get { return this.conversationVuiField; }
            set { this.conversationVuiField = value; }
        }

        public string ConversationName
        {
            get { return this.conversationNameField; }
            set { this.conversationNameField = value; }
        }

        public int SpeechCompleteTimeout
        {
            get { return this.speechCompleteTimeoutField; }
            set { this.speechCompleteTimeoutField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SpeechCompleteTimeoutSpecified
        {
            get { return this.speechCompleteTimeoutFieldSpecified; }
            set { this.speechCompleteTimeoutFieldSpecified = value; }
        }

        public int SpeechIncompleteTimeout
        {
            get { return this.speechIncompleteTimeoutField; }
            set { this.speechIncompleteTimeoutField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SpeechIncompleteTimeoutSpecified
        {
            get { return this.speechIncompleteTimeoutFieldSpecified; }
            set { this.speechIncompleteTimeoutFieldSpecified = value; }
        }

        public bool UseVui
        {
            get { return this.useVuiField; }
            set { this.useVuiField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool UseVuiSpecified
        {
            get { return this.useVuiFieldSpecified; }
            set { this.useVuiFieldSpecified = value; }
        }

        public bool SkipPasswordForKnownDevice
        {
            get { return this.skipPasswordForKnownDeviceField; }
            set { this.skipPasswordForKnownDeviceField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SkipPasswordForKnownDeviceSpecified
        {
            get { return this.skipPasswordForKnownDeviceFieldSpecified; }
            set { this.skipPasswordForKnownDeviceFieldSpecified = value; }
        }

        public bool JumpToMessagesOnLogin
        {
            get { return this.jumpToMessagesOnLoginField; }
            set { this.jumpToMessagesOnLoginField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool JumpToMessagesOnLoginSpecified
        {
            get { return this.jumpToMessagesOnLoginFieldSpecified; }
            set { this.jumpToMessagesOnLoginFieldSpecified = value; }
        }

        public bool UseDefaultTimeZone
        {
            get { return this.useDefaultTimeZoneField; }
            set { this.useDefaultTimeZoneField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool UseDefaultTimeZoneSpecified
        {
            get { return this.useDefaultTimeZoneFieldSpecified; }
            set { this.useDefaultTimeZoneFieldSpecified = value; }
        }

        public bool EnableMessageLocator
        {
            get { return this.enableMessageLocatorField; }
            set { this.enableMessageLocatorField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool EnableMessageLocatorSpecified
        {
            get { return this.enableMessageLocatorFieldSpecified; }
            set { this.enableMessageLocatorFieldSpecified = value; }
        }

        public string CcmId
        {
            get { return this.ccmIdField; }
            set { this.ccmIdField = value; }
        }

        public int CcmIdType
        {
            get { return this.ccmIdTypeField; }
            set { this.ccmIdTypeField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool CcmIdTypeSpecified
        {
            get { return this.ccmIdTypeFieldSpecified; }
            set { this.ccmIdTypeFieldSpecified = value; }
        }

        public string DtmfNameFirst
        {
            get { return this.dtmfNameFirstField; }
            set { this.dtmfNameFirstField = value; }
        }

        public string DtmfNameLast
        {
            get { return this.dtmfNameLastField; }
            set { this.dtmfNameLastField = value; }
        }

        public int AssistantRowsPerPage
        {
            get { return this.assistantRowsPerPageField; }
            set { this.assistantRowsPerPageField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool AssistantRowsPerPageSpecified
        {
            get { return this.assistantRowsPerPageFieldSpecified; }
            set { this.assistantRowsPerPageFieldSpecified = value; }
        }

        public int InboxMessagesPerPage
        {
            get { return this.inboxMessagesPerPageField; }
            set { this.inboxMessagesPerPageField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool InboxMessagesPerPageSpecified
        {
            get { return this.inboxMessagesPerPageFieldSpecified; }
            set { this.inboxMessagesPerPageFieldSpecified = value; }
        }

        public int InboxAutoRefresh
        {
            get { return this.inboxAutoRefreshField; }
            set { this.inboxAutoRefreshField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool InboxAutoRefreshSpecified
        {
            get { return this.inboxAutoRefreshFieldSpecified; }
            set { this.inboxAutoRefreshFieldSpecified = value; }
        }

        public bool InboxAutoResolveMessageRecipients
        {
            get { return this.inboxAutoResolveMessageRecipientsField; }
            set { this.inboxAutoResolveMessageRecipientsField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool InboxAutoResolveMessageRecipientsSpecified
        {
            get { return this.inboxAutoResolveMessageRecipientsFieldSpecified; }
            set { this.inboxAutoResolveMessageRecipientsFieldSpecified = value; }
        }

        public int PcaAddressBookRowsPerPage
        {
            get { return this.pcaAddressBookRowsPerPageField; }
            set { this.pcaAddressBookRowsPerPageField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool PcaAddressBookRowsPerPageSpecified
        {
            get { return this.pcaAddressBookRowsPerPageFieldSpecified; }
            set { this.pcaAddressBookRowsPerPageFieldSpecified = value; }
        }

        public string PcaHomePage
        {
            get { return this.pcaHomePageField; }
            set { this.pcaHomePageField = value; }
        }

        public bool ReadOnly
        {
            get { return this.readOnlyField; }
            set { this.readOnlyField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool ReadOnlySpecified
        {
            get { return this.readOnlyFieldSpecified; }
            set { this.readOnlyFieldSpecified = value; }
        }

        public bool EnableTts
        {
            get { return this.enableTtsField; }
            set { this.enableTtsField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool EnableTtsSpecified
        {
            get { return this.enableTtsFieldSpecified; }
            set { this.enableTtsFieldSpecified = value; }
        }

        public string SmtpAddress
        {
            get { return this.smtpAddressField; }
            set { this.smtpAddressField = value; }
        }

        public int ConfirmationConfidenceThreshold
        {
            get { return this.confirmationConfidenceThresholdField; }
            set { this.confirmationConfidenceThresholdField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool ConfirmationConfidenceThresholdSpecified
        {
            get { return this.confirmationConfidenceThresholdFieldSpecified; }
            set { this.confirmationConfidenceThresholdFieldSpecified = value; }
        }

        public int AnnounceUpcomingMeetings
        {
            get { return this.announceUpcomingMeetingsField; }
            set { this.announceUpcomingMeetingsField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool AnnounceUpcomingMeetingsSpecified
        {
            get { return this.announceUpcomingMeetingsFieldSpecified; }
            set { this.announceUpcomingMeetingsFieldSpecified = value; }
        }

        public int SpeechConfidenceThreshold
        {
            get { return this.speechConfidenceThresholdField; }
            set { this.speechConfidenceThresholdField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SpeechConfidenceThresholdSpecified
        {
            get { return this.speechConfidenceThresholdFieldSpecified; }
            set { this.speechConfidenceThresholdFieldSpecified = value; }
        }

        public int SpeechSpeedVsAccuracy
        {
            get { return this.speechSpeedVsAccuracyField; }
            set { this.speechSpeedVsAccuracyField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SpeechSpeedVsAccuracySpecified
        {
            get { return this.speechSpeedVsAccuracyFieldSpecified; }
            set { this.speechSpeedVsAccuracyFieldSpecified = value; }
        }

        public int SpeechSensitivity
        {
            get { return this.speechSensitivityField; }
            set { this.speechSensitivityField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SpeechSensitivitySpecified
        {
            get { return this.speechSensitivityFieldSpecified; }
            set { this.speechSensitivityFieldSpecified = value; }
        }

        public bool EnableVisualMessageLocator
        {
            get { return this.enableVisualMessageLocatorField; }
            set { this.enableVisualMessageLocatorField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool EnableVisualMessageLocatorSpecified
        {
            get { return this.enableVisualMessageLocatorFieldSpecified; }
            set { this.enableVisualMessageLocatorFieldSpecified = value; }
        }

        public bool ContinuousAddMode
        {
            get { return this.continuousAddModeField; }
            set { this.continuousAddModeField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool ContinuousAddModeSpecified
        {
            get { return this.continuousAddModeFieldSpecified; }
            set { this.continuousAddModeFieldSpecified = value; }
        }

        public bool NameConfirmation
        {
            get { return this.nameConfirmationField; }
            set { this.nameConfirmationField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool NameConfirmationSpecified
        {
            get { return this.nameConfirmationFieldSpecified; }
            set { this.nameConfirmationFieldSpecified = value; }
        }

        public int CommandDigitTimeout
        {
            get { return this.commandDigitTimeoutField; }
            set { this.commandDigitTimeoutField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool CommandDigitTimeoutSpecified
        {
            get { return this.commandDigitTimeoutFieldSpecified; }
            set { this.commandDigitTimeoutFieldSpecified = value; }
        }

        public bool SaveMessageOnHangup
        {
            get { return this.saveMessageOnHangupField; }
            set { this.saveMessageOnHangupField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SaveMessageOnHangupSpecified
        {
            get { return this.saveMessageOnHangupFieldSpecified; }
            set { this.saveMessageOnHangupFieldSpecified = value; }
        }

        public int SendMessageOnHangup
        {
            get { return this.sendMessageOnHangupField; }
            set { this.sendMessageOnHangupField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SendMessageOnHangupSpecified
        {
            get { return this.sendMessageOnHangupFieldSpecified; }
            set { this.sendMessageOnHangupFieldSpecified = value; }
        }

        public int SkipForwardTime
        {
            get { return this.skipForwardTimeField; }
            set { this.skipForwardTimeField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SkipForwardTimeSpecified
        {
            get { return this.skipForwardTimeFieldSpecified; }
            set { this.skipForwardTimeFieldSpecified = value; }
        }

        public int SkipReverseTime
        {
            get { return this.skipReverseTimeField; }
            set { this.skipReverseTimeField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool SkipReverseTimeSpecified
        {
            get { return this.skipReverseTimeFieldSpecified; }
            set { this.skipReverseTimeFieldSpecified = value; }
        }

        public bool UseShortPollForCache
        {
            get { return this.useShortPollForCacheField; }
            set { this.useShortPollForCacheField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool UseShortPollForCacheSpecified
        {
            get { return this.useShortPollForCacheFieldSpecified; }
            set { this.useShortPollForCacheFieldSpecified = value; }
        }

        public string SearchByExtensionSearchSpaceObjectId
        {
            get { return this.searchByExtensionSearchSpaceObjectIdField; }
            set { this.searchByExtensionSearchSpaceObjectIdField = value; }
        }

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string SearchByExtensionSearchSpaceURI
        {
            get { return this.searchByExtensionSearchSpaceURIField; }
            set { this.searchByExtensionSearchSpaceURIField = value; }
        }

        public string SearchByNameSearchSpaceObjectId
        {
            get { return this.searchByNameSearchSpaceObjectIdField; }
            set { this.searchByNameSearchSpaceObjectIdField = value; }
        }

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string SearchByNameSearchSpaceURI
        {
            get { return this.searchByNameSearchSpaceURIField; }
            set { this.searchByNameSearchSpaceURIField = value; }
        }

        public string PartitionObjectId
        {
            get { return this.partitionObjectIdField; }
            set { this.partitionObjectIdField = value; }
        }

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string PartitionURI
        {
            get { return this.partitionURIField; }
            set { this.partitionURIField = value; }
        }

        public bool UseDynamicNameSearchWeight
        {
            get { return this.useDynamicNameSearchWeightField; }
            set { this.useDynamicNameSearchWeightField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool UseDynamicNameSearchWeightSpecified
        {
            get { return this.useDynamicNameSearchWeightFieldSpecified; }
            set { this.useDynamicNameSearchWeightFieldSpecified = value; }
        }

        public string LdapCcmPkid
        {
            get { return this.ldapCcmPkidField; }
            set { this.ldapCcmPkidField = value; }
        }

        public int LdapType
        {
            get { return this.ldapTypeField; }
            set { this.ldapTypeField = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool LdapTypeSpecified
        {
            get { return this.ldapTypeFieldSpecified; }
            set { this.ldapTypeFieldSpecified = value; }
        }

        public string FaxServerObjectId
        {
            get { return this.faxServerObjectIdField; }
            set { this.faxServerObjectIdField = value; }
        }

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string FaxServerURI
        {
            get { return this.faxServerURIField; }
            set { this.faxServerURIField = value; }
        }

        public string LdapCcmUserId
        {
            get { return this.ldapCcmUserIdField; }
            set { this.ldapCcmUserIdField = value; }
        }

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string MwisURI
        {
            get { return this.mwisURIField; }
            set { this.mwisURIField = value; }
        }

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string NotificationDevicesURI
        {
            get { return this.notificationDevicesURIField; }
            set { this.notificationDevicesURIField = value; }
        }

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string MessageHandlersURI
        {
            get { return this.messageHandlersURIField; }
            set { this.messageHandlersURIField = value; }
        }

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string ExternalServiceAccountsURI
        {
            get { return this.externalServiceAccountsURIField; }
            set { this.externalServiceAccountsURIField = value; }
        }

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string AlternateExtensionsURI
        {
            get { return this.alternateExtensionsURIField; }
            set { this.alternateExtensionsURIField = value; }
        }

        [System.Xml.Serialization.XmlElement(DataType = "anyURI")]
        public string PrivateListsURI
        {
            get { return this.privateListsURIField; }
            set { this.privateListsURIField = value; }
        }

        [System.Xml.Serialization.XmlAnyElement]
        public System.Xml.XmlElement[] Any
        {
            get { return this.anyField; }
            set { this.anyField = value; }
        }

        public string SmtpProxyAddressesURI
        {
            get { return this.smtpProxyAddressesURIField; }
            set { this.smtpProxyAddressesURIField = value; }
        }

        public string AlternateNamesURI
        {
            get { return this.alternateNamesURIField; }
            set { this.alternateNamesURIField = value; }
        }
    }
}
