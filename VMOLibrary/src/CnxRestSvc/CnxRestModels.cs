using System;

namespace VMOLibrary.CnxRestSvc
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class Users
    {

        private User[] userField;

        private string totalField;

        [System.Xml.Serialization.XmlElementAttribute("User")]
        public User[] User
        {
            get
            {
                return this.userField;
            }
            set
            {
                this.userField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string total
        {
            get
            {
                return this.totalField;
            }
            set
            {
                this.totalField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class Mailbox
    {

        private string displayNameField;

        private long currentSizeInBytesField;

        private bool isPrimaryField;

        private bool isStoreMountedField;

        private bool isStoreOverFlowedField;

        private bool isMailboxMountedField;

        private bool isWarningQuotaExceededField;

        private bool isReceiveQuotaExceededField;

        private bool isSendQuotaExceededField;

        private long warningQuotaField;

        private long receiveQuotaField;

        private long sendQuotaField;

        private bool isDeletedFolderEnabledField;

        private string foldersURIField;

        public string DisplayName
        {
            get
            {
                return this.displayNameField;
            }
            set
            {
                this.displayNameField = value;
            }
        }

        public long CurrentSizeInBytes
        {
            get
            {
                return this.currentSizeInBytesField;
            }
            set
            {
                this.currentSizeInBytesField = value;
            }
        }

        public bool IsPrimary
        {
            get
            {
                return this.isPrimaryField;
            }
            set
            {
                this.isPrimaryField = value;
            }
        }

        public bool IsStoreMounted
        {
            get
            {
                return this.isStoreMountedField;
            }
            set
            {
                this.isStoreMountedField = value;
            }
        }

        public bool IsStoreOverFlowed
        {
            get
            {
                return this.isStoreOverFlowedField;
            }
            set
            {
                this.isStoreOverFlowedField = value;
            }
        }

        public bool IsMailboxMounted
        {
            get
            {
                return this.isMailboxMountedField;
            }
            set
            {
                this.isMailboxMountedField = value;
            }
        }

        public bool IsWarningQuotaExceeded
        {
            get
            {
                return this.isWarningQuotaExceededField;
            }
            set
            {
                this.isWarningQuotaExceededField = value;
            }
        }

        public bool IsReceiveQuotaExceeded
        {
            get
            {
                return this.isReceiveQuotaExceededField;
            }
            set
            {
                this.isReceiveQuotaExceededField = value;
            }
        }

        public bool IsSendQuotaExceeded
        {
            get
            {
                return this.isSendQuotaExceededField;
            }
            set
            {
                this.isSendQuotaExceededField = value;
            }
        }

        public long WarningQuota
        {
            get
            {
                return this.warningQuotaField;
            }
            set
            {
                this.warningQuotaField = value;
            }
        }

        public long ReceiveQuota
        {
            get
            {
                return this.receiveQuotaField;
            }
            set
            {
                this.receiveQuotaField = value;
            }
        }

        public long SendQuota
        {
            get
            {
                return this.sendQuotaField;
            }
            set
            {
                this.sendQuotaField = value;
            }
        }

        public bool IsDeletedFolderEnabled
        {
            get
            {
                return this.isDeletedFolderEnabledField;
            }
            set
            {
                this.isDeletedFolderEnabledField = value;
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(DataType = "anyURI")]
        public string FoldersURI
        {
            get
            {
                return this.foldersURIField;
            }
            set
            {
                this.foldersURIField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class Mailboxes
    {

        private Mailbox[] mailboxField;

        private string totalField;

        [System.Xml.Serialization.XmlElementAttribute("Mailbox")]
        public Mailbox[] Mailbox
        {
            get
            {
                return this.mailboxField;
            }
            set
            {
                this.mailboxField = value;
            }
        }

        [System.Xml.Serialization.XmlAttributeAttribute(DataType = "integer")]
        public string total
        {
            get
            {
                return this.totalField;
            }
            set
            {
                this.totalField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class Call
    {
        private string numberField;

        private string idField;

        private bool connectedField;

        private bool connectedFieldSpecified;

        private int maximumRingsField;

        private bool maximumRingsFieldSpecified;

        private string mediaSwitchObjectIdField;

        private string nativeConnectionIdField;

        public string number
        {
            get
            {
                return this.numberField;
            }
            set
            {
                this.numberField = value;
            }
        }


        public string id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        public bool connected
        {
            get
            {
                return this.connectedField;
            }
            set
            {
                this.connectedField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool connectedSpecified
        {
            get
            {
                return this.connectedFieldSpecified;
            }
            set
            {
                this.connectedFieldSpecified = value;
            }
        }

        public int maximumRings
        {
            get
            {
                return this.maximumRingsField;
            }
            set
            {
                this.maximumRingsField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool maximumRingsSpecified
        {
            get
            {
                return this.maximumRingsFieldSpecified;
            }
            set
            {
                this.maximumRingsFieldSpecified = value;
            }
        }

        public string mediaSwitchObjectId
        {
            get
            {
                return this.mediaSwitchObjectIdField;
            }
            set
            {
                this.mediaSwitchObjectIdField = value;
            }
        }

        public string nativeConnectionId
        {
            get
            {
                return this.nativeConnectionIdField;
            }
            set
            {
                this.nativeConnectionIdField = value;
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "", IsNullable = false)]
    public class CallControl
    {

        private opType opField;

        private bool opFieldSpecified;

        private resourceType resourceTypeField;

        private bool resourceTypeFieldSpecified;

        private folderType folderTypeField;

        private bool folderTypeFieldSpecified;

        private string resourceIdField;

        private int lastResultField;

        private bool lastResultFieldSpecified;

        private int speedField;

        private bool speedFieldSpecified;

        private int volumeField;

        private bool volumeFieldSpecified;

        private int startPositionField;

        private bool startPositionFieldSpecified;

        public opType op
        {
            get
            {
                return this.opField;
            }
            set
            {
                this.opField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool opSpecified
        {
            get
            {
                return this.opFieldSpecified;
            }
            set
            {
                this.opFieldSpecified = value;
            }
        }

        public resourceType resourceType
        {
            get
            {
                return this.resourceTypeField;
            }
            set
            {
                this.resourceTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool resourceTypeSpecified
        {
            get
            {
                return this.resourceTypeFieldSpecified;
            }
            set
            {
                this.resourceTypeFieldSpecified = value;
            }
        }

        public folderType folderType
        {
            get
            {
                return this.folderTypeField;
            }
            set
            {
                this.folderTypeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool folderTypeSpecified
        {
            get
            {
                return this.folderTypeFieldSpecified;
            }
            set
            {
                this.folderTypeFieldSpecified = value;
            }
        }

        public string resourceId
        {
            get
            {
                return this.resourceIdField;
            }
            set
            {
                this.resourceIdField = value;
            }
        }

        public int lastResult
        {
            get
            {
                return this.lastResultField;
            }
            set
            {
                this.lastResultField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool lastResultSpecified
        {
            get
            {
                return this.lastResultFieldSpecified;
            }
            set
            {
                this.lastResultFieldSpecified = value;
            }
        }

        public int speed
        {
            get
            {
                return this.speedField;
            }
            set
            {
                this.speedField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool speedSpecified
        {
            get
            {
                return this.speedFieldSpecified;
            }
            set
            {
                this.speedFieldSpecified = value;
            }
        }

        public int volume
        {
            get
            {
                return this.volumeField;
            }
            set
            {
                this.volumeField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool volumeSpecified
        {
            get
            {
                return this.volumeFieldSpecified;
            }
            set
            {
                this.volumeFieldSpecified = value;
            }
        }

        public int startPosition
        {
            get
            {
                return this.startPositionField;
            }
            set
            {
                this.startPositionField = value;
            }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool startPositionSpecified
        {
            get
            {
                return this.startPositionFieldSpecified;
            }
            set
            {
                this.startPositionFieldSpecified = value;
            }
        }
    }
}
