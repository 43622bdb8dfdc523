namespace VMO.Tests
{
    /// <summary>The stand-in voicemail server also serving https (VoicemailServerFixture); Host is the https address.</summary>
    public sealed class HttpsServerFixture : VoicemailServerFixture
    {
        public HttpsServerFixture()
            : base(true)
        {
        }
    }
}
