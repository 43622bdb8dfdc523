namespace VMOLibrary.CnxRestSvc
{
    /// <summary>
    /// Describes one part of a multipart/form-data post; the part's content is the dictionary value
    /// it is the key of (a StringBuilder holding XML, or the bytes of a WAV file). Keys compare by
    /// reference, so two parts may share a name.
    /// </summary>
    public class FormData
    {
        /// <summary>
        /// The form field name, e.g. "message", "recipients" or "voicemessage".
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// When true the part is sent as a file (with a filename equal to Name).
        /// </summary>
        public bool IsAttachment { get; set; }

        /// <summary>
        /// The part's content type; when null, "application/xml" for text and "audio/wav" for bytes.
        /// </summary>
        public string ContentType { get; set; }
    }
}
