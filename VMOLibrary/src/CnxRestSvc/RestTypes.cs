using System.Xml.Serialization;

namespace VMOLibrary.CnxRestSvc
{
    /// <summary>
    /// The body of a failed REST request: one or more error codes with their text.
    /// </summary>
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class ErrorDetails
    {
        [XmlElement("errors")]
        public ErrorDetailsErrors[] errors { get; set; }
    }

    /// <summary>
    /// One error of an ErrorDetails body.
    /// </summary>
    public class ErrorDetailsErrors
    {
        public string code { get; set; }

        public string message { get; set; }
    }

    /// <summary>
    /// Error codes the client reacts to; they are compared with ErrorDetailsErrors.code.
    /// </summary>
    public static class ErrorCode
    {
        public const string MAILBOX_SEND_QUOTA_EXCEEDED = "MAILBOX_SEND_QUOTA_EXCEEDED";
    }

    /// <summary>
    /// A recording format object (GET /vmrest/waveformats/{id}); FormatTag is the WAVE format tag.
    /// </summary>
    [XmlRoot(Namespace = "", IsNullable = false)]
    public class WaveFormat
    {
        public int FormatTag { get; set; }
    }

    /// <summary>
    /// Call control operations on a call placed through /vmrest/calls.
    /// </summary>
    public enum opType
    {
        PLAY,
        STOP
    }

    /// <summary>
    /// Mailbox folders a call control resource can be taken from.
    /// </summary>
    public enum folderType
    {
        inbox,
        deleted
    }
}
