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
        OL2003withWord = 4,
        /// <summary>
        /// The message went out: close its window without saving.
        /// </summary>
        CloseWindow = 5,
        /// <summary>
        /// The server took the message; Outlook sends it on as usual.
        /// </summary>
        SendMessage = 6
    }
}
