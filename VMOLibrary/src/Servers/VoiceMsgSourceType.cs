namespace VMOLibrary.Servers
{
    /// <summary>
    /// Discerning Unity type has to be done in two distinct steps:
    /// 
    /// First, because of undesirable GetUserInfo latency, this enumeration
    /// is used to distinguish primary and non-primary VM servers:
    /// 
    /// -   A UCxn server is easily (and quickly!) identified based on
    ///     VMO_SERVER_TYPE
    ///     
    /// -   An active Unity-connected server, which is disambiguated
    ///     by its VMO_SERVER_TYPE designation 0 (PhoneClient.EXCHANGE) or 2 (PhoneClient.UNITY).
    ///
    ///     Sadly, the latter type actually represents a Unity v7.x because synchronous
    ///     OnConnect logic has to use UserInfo to distinguish SOAP (7.x) and Lotus Domino 
    ///     (v4.0-6.x).
    ///     
    /// -   An 'Exchange' server cannot be otherwise identified at the outset because of Server
    ///     instantiation considerations.  Because the object allocation is the same for all of these
    ///     servers, Default is used as a flag to query UserInfo.  Thus, the second step to discern
    ///     server type listed above is not actually a case for this enumerated type.
    ///    
    /// </summary>
    public enum VoiceMsgSourceType
    {
        /// <summary>
        /// UCXn is zero and is the default value. Default is the flag that triggers a UserInfo
        /// query for the server type.
        /// </summary>
        UCXn = 0,
        Unity = 1,
        Arbitrary = 2,
        Default = 3
    };
}
