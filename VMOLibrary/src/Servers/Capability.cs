namespace VMOLibrary.Servers
{
    /// <summary>
    /// Four settings for a feature: forced on, forced off, not allowed, or allowed.
    /// </summary>
    public enum Capability
    {
        ForceOn = 0,
        ForceOff = 1,
        NotAllowed = 2,
        Allowed = 3
    }
}
