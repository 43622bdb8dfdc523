namespace VMOLibrary.Constants
{
    /// <summary>
    /// Identifies supported Outlook releases.  Note that the underlying value is set such that it can
    /// be used in
    /// 
    ///     major-minor.PacthNumber
    ///     
    /// form.
    /// 
    /// </summary>
    public enum OutlookVersion
    {
        /// <summary>
        /// Values step by ten so each release leaves room for in-between values; Unknown stays zero
        /// so a default-initialised field reads as unknown.
        /// </summary>
        Unknown = 0,
        OK2003  = 10,
        OK2007  = 20,
        OK2010  = 30,
        OK2013  = 40,
        OK2016  = 50
    };
}
