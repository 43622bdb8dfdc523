namespace VMOLibrary.Servers
{
    /// <summary>
    /// Connection states wrt. to a CUCI or CUPI server.
    /// </summary>
    public enum ServerState
    {
        /// <summary>
        /// Later members are numbered implicitly; inserting one renumbers every member after it.
        /// </summary>
        NotConnected = 0,
        NotAuthenticated,
        Connected,
        NotApplicable
    };
}
