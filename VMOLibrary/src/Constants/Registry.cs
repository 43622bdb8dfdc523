/*
 * Registry key paths and value names used for stored settings. KEY_ constants are full paths with
 * no hive prefix, so whoever opens them chooses the hive. The other constants are bare names meant
 * to be used inside a key that is already open.
 */
namespace VMOLibrary.Constants
{
    public static class Registry
    {
        /// <summary>
        /// Every other KEY_USER_ path repeats this root as a literal prefix instead of being built
        /// from it. Changing the root means editing each of those paths too.
        /// </summary>
        public const string KEY_USER_ROOT = @"SOFTWARE\Calranex Systems\ViewMail for Outlook";
        public const string KEY_USER_PROFILES = @"SOFTWARE\Calranex Systems\ViewMail for Outlook\Profiles";
        public const string KEY_USER_LOGGING = @"SOFTWARE\Calranex Systems\ViewMail for Outlook\Logging";
        public const string KEY_USER_LANGUAGE = @"SOFTWARE\Calranex Systems\ViewMail for Outlook\Language";
        /// <summary>
        /// This key's last segment and VAL_VOICEMAIL_HOTKEY are the same text. One names a subkey
        /// and the other names a value, so they are separate registry entries.
        /// </summary>
        public const string KEY_USER_VOICEMAIL_HOTKEY = @"SOFTWARE\Calranex Systems\ViewMail for Outlook\VoiceMailHotKey";
        public const string KEY_USER_VOICEMAIL_REPLYWITHTEXT = @"SOFTWARE\Calranex Systems\ViewMail for Outlook\VoiceMailReplywithText";
        public const string KEY_USER_VOICEMAIL_USETUI = @"SOFTWARE\Calranex Systems\ViewMail for Outlook\VoiceMailTUI";
        public const string KEY_USER_VOICEMAIL_UPLOAD_PLAY = @"SOFTWARE\Calranex Systems\ViewMail for Outlook\VoiceMailUpload_Play";
        public const string KEY_USER_VOICEMAIL_ICON_NOTIFICATION = @"SOFTWARE\Calranex Systems\ViewMail for Outlook\VoiceMailIcon_Notification";
        /// <summary>
        /// These two paths are outside the product root. One is the file-type key for the .wav
        /// extension, and the other is an Outlook key with a fixed Office version segment.
        /// </summary>
        public const string KEY_LOCAL_MACHINE_VOICEMAIL_WAVE = @"SOFTWARE\Classes\.wav";
        public const string KEY_LOCAL_MACHINE_OUTLOOK = @"SOFTWARE\Microsoft\Office\14.0\Outlook";

        /// <summary>
        /// SUBKEY_ names are opened beneath another key, such as the profiles key, and not from a
        /// hive root. VAL_ names are value names read or written within an opened key.
        /// </summary>
        public const string SUBKEY_USER_WIZARD = @"Wizard";
        public const string SUBKEY_USER_SERVERS = @"Servers";
        public const string VAL_AUDIO_PLAYBACK_DEVICE = @"PlaybackDevice";
        public const string VAL_AUDIO_RECORD_DEVICE = @"RecordDevice";
        public const string VAL_DEFAULT_SERVER = @"DefaultServer";
        public const string VAL_HAS_RUN = @"HasRun";
        public const string VAL_HOST = @"Host";
        public const string VAL_SERVER_TYPE = @"Type";
        public const string VAL_PASSWORD = @"Password";
        public const string VAL_PASSWORD_ENCRYPTED = @"PasswordEnc";
        public const string VAL_PHONE_NUMBER = @"Phone";
        public const string VAL_USER_NAME = @"UserName";
        public const string VAL_LOG_LEVEL = @"LogLevel";
        public const string VAL_RECORDING_CODEC = @"RecordingCodec";
        public const string VAL_SELECTED_LANGUAGE = @"SelectedLanguage";
        public const string VAL_ENTRY_ID = @"EntryID";
        public const string VAL_STORE_ID = @"StoreID";
        public const string VAL_VIEWMAIL_CATEGORY = @"ViewMailCategory";
        public const string VAL_VOICEMAIL_HOTKEY = @"VoiceMailHotKey";
        public const string VAL_VIEWMAIL_REPLYWITHTEXT = @"VoiceMailReplywithText";
        public const string VAL_VOICEMAIL_USETUI = @"VoiceMailTUI";
        public const string VAL_VOICEMAIL_UPLOAD_PLAY = @"VoiceMailUpload_Play";
        public const string VAL_VOICEMAIL_REQUIRES_USERNAME_AND_PASSWORD = @"VoiceMailRequiresUserNameAndPassword"; //"0" for PIN (default) or "1" for username + password
        public const string VAL_VOICEMAIL_CONTENT_TYPE = @"Content Type";
        public const string VAL_VOICEMAIL_OUTLOOK_BITNESS = @"Bitness";
        public const string VAL_VOICEMAIL_SSO_MODE = @"VoiceMailSSOStrictMode";
        public const string VAL_VOICEMAIL_ICON_NOTIFICATION = @"VoiceMailIcon_Notification";
    }
}
