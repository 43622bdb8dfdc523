namespace VMOLibrary.Servers
{
    public enum MessageAction
    {
        /// <summary>
        /// Zero is CancelSend, so a default-initialised value means the send is cancelled.
        /// </summary>
        CancelSend = 0,
        DoNothing = 1,
        DontSend = 2,
        DoNotDelete = 3,
        OL2003withWord = 4
    }
}
