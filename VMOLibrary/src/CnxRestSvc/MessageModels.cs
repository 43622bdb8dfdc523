using System.Xml.Serialization;

namespace VMOLibrary.CnxRestSvc
{
    /// <summary>
    /// A mailbox folder's message list, as GET /vmrest/mailbox/folders/{folder}/messages returns it.
    /// </summary>
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class Messages
    {
        [XmlElement("Message")]
        public Message[] Message { get; set; }
    }

    /// <summary>
    /// One voice message. In a folder list it carries its id and relative URI; GET {URI}?details=true
    /// adds its attachments. When a secure message is sent, Subject, Sensitivity and Secure describe it.
    /// </summary>
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class Message
    {
        /// <summary>
        /// The server's message id; it contains the message's database id.
        /// </summary>
        public string MsgId { get; set; }

        /// <summary>
        /// Server-relative URI of the message, e.g. "/vmrest/messages/{MsgId}".
        /// </summary>
        public string URI { get; set; }

        public string Subject { get; set; }

        public sensitivityType Sensitivity { get; set; }

        public bool Secure { get; set; }

        [XmlArrayItem("Attachment")]
        public Attachment[] Attachments { get; set; }
    }

    /// <summary>
    /// One part of a message: the voice recording (audio/wav) or a transcription (text/plain,
    /// contentID "STT.…"), fetched from its server-relative URI.
    /// </summary>
    public class Attachment
    {
        public string URI { get; set; }

        public string contentType { get; set; }

        public string contentID { get; set; }
    }

    /// <summary>
    /// One recipient of a sent message; the recipients part of the multipart post is a
    /// &lt;Recipients&gt; list of these &lt;Recipient&gt; elements.
    /// </summary>
    [XmlType("Recipient")]
    public class MessageRecipient
    {
        /// <summary>
        /// TO, CC or BCC.
        /// </summary>
        public string Type { get; set; }

        public string DisplayName { get; set; }

        public string SmtpAddress { get; set; }
    }
}
