namespace VMOLibrary.Servers
{
    /// <summary>
    /// Error states wrt. connecting to a CUCI or CUPI server.
    /// </summary>
    public enum ServerError
    {
        /// <summary>
        /// Zero is None, so a default value reports no error.
        /// </summary>
        None = 0,
        ServerNotFound = 1,
        NoConnectivity = 2,
        Unauthorized = 3,
        ServiceTempUnavailable = 4,
        ServiceNotAvailable = 5,
        MailboxSendQuotaExceeded = 6,
        Other = 7,
        NotApplicable = 8,
        BadGateway = 9
    };
}
