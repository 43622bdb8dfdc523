namespace VMOLibrary.Servers
{
    /// <summary>
    /// Unity audio-related properties
    /// 
    /// Notes:
    ///     MIXANDMATCH - custom only for now
    ///     RESTRICTED - full TUI only for now
    /// </summary>
    public enum AudioMode
    {
        /// <summary>
        /// Values are explicit, so reordering the members does not change stored or compared
        /// numbers.
        /// </summary>
        FullMixAndMatch = 0,
        Restricted = 1,
        PlayBackOnly = 2,
        RecordOnly = 3,
    };
}
