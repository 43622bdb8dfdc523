/*
 * Account kinds. None sits at -1, so zero stays Exchange.
 */
namespace VMOLibrary.Constants
{
    public enum OlAccountType
    {
        None = -1,
        Exchange = 0,
        IMAP = 1
    }
}
