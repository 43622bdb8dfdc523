namespace VMOLibrary.CnxRestSvc
{
    /// <summary>
    /// Values the REST service hands out as plain numbers.
    /// </summary>
    public static class CxnRestSvcConstants
    {
        /// <summary>
        /// The class of service's secure messaging rule (Cos.RequireSecureMessages, cast to this
        /// enum): never secure, always secure, the user chooses, or secure when private.
        /// </summary>
        public enum RequireSecureMessage
        {
            NEVER = 0,
            ALWAYS = 1,
            ASK = 2,
            PRIVATE = 3
        }
    }
}
