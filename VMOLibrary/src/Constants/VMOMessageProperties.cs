/*
 * Custom message property names and the values written into them. The names are mostly X- prefixed
 * strings. Most names are followed by their allowed values, so VMO_MSG_ORIGIN_TYPE carries
 * Forward, Reply or ReplyAll, and VMO_REPLY_MSG_TYPE carries Private.
 */
namespace VMOLibrary.Constants
{
    public static class VMOMessageProperties
    {
        /// <summary>
        /// Names and values are plain strings, so any comparison against them depends on the exact
        /// text, including case.
        /// </summary>
        public const string VMO_REPLY_MSG_TYPE =                    @"X-CalranexUnity-ReplyType";
        public const string VMO_REPLY_MSG_TYPE_PRIVATE =            @"Private";
        public const string VMO_REPLY_PRIVATE_ORIG_SENDER =         @"X-CalranexUnity-ReplyPrivate-Sender";
        public const string VMO_REPLY_PRIVATE_ORIG_RECIPIENTS =     @"X-CalranexUnity-ReplyPrivate-Recipients";
        public const string VMO_SECURE_FORWARD_ORIG_MSGID =         @"X-CalranexUnity-Secure-Forward-OrigMsgId";

        public const string VMO_MSG_SENT_BY_API =                   @"X-CalranexUnity-VMO-Sent-By-Api";
        public const string VMO_MSG_TO_BE_SENT_BY_API =             @"X-CalranexUnity-VMO-To-Be-Sent-By-Api";
        public const string VMO_MSG_SEND_EMAIL_ACCOUNT =            @"X-CalranexUnity-VMO-Send-Email-Account";
        /// <summary>
        /// This is a literal flag value, kept as text because it is stored in a string property.
        /// </summary>
        public const string TRUE = "true";
        public const string PRIMARY_AUDIO_DEVICE_GUID = "00000000-0000-0000-0000-000000000000";

        /// <summary>
        /// This name and VMO_MSG_FORCE_SECURE are written with different prefixes and casing from
        /// the others.
        /// </summary>
        public const string VMO_SEND_ACCOUNT_NAME =                 @"x-ciscounity-sendaccountname";

        public const string VMO_MSG_FORCE_SECURE =                  @"x-CalranexUnity-VMO-ForceSecure";

        public const string VMO_MSG_ORIGIN_TYPE =                   @"X-CalranexUnity-VMO-MsgOriginType";
        public const string VMO_MSG_ORIGIN_TYPE_FORWARD =           @"Forward";
        public const string VMO_MSG_ORIGIN_TYPE_REPLY =             @"Reply";
        public const string VMO_MSG_ORIGIN_TYPE_REPLY_ALL =         @"ReplyAll";

        public const string TELEPHONE = @"Telephone";
        public const string COMPUTER_DEFAULT = @"Computer Default";
    }
}
