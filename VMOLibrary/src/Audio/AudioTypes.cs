namespace VMOLibrary.Audio
{
    /// <summary>
    /// What a device is used for: Playback plays messages, Compose records new ones; All is the
    /// telephone, which does both.
    /// </summary>
    public enum AudioDeviceRole
    {
        Playback,
        Compose,
        All,
    }

    /// <summary>
    /// Where the audio goes: a sound device of this computer or the user's telephone, which the
    /// voicemail server calls.
    /// </summary>
    public enum AudioDeviceType
    {
        LocalDevice,
        Telephone,
    }

    /// <summary>
    /// WAVE format tags, as the RIFF "fmt " chunk, the server's FormatTag and the registry value
    /// RecordingCodec carry them.
    /// </summary>
    public enum WaveFmt
    {
        UNKNOWN = 0,
        PCM = 1,
        ALAW = 6,
        MULAW = 7,
        GSM610 = 0x31,
        G729 = 0x133,
    }

    /// <summary>
    /// Playback speed in percent of normal speed, as VmoAudio.Speed and the TRaP play requests
    /// take it.
    /// </summary>
    public enum Speed
    {
        SLOW = 50,
        NORMAL = 100,
        FAST = 150,
        FASTEST = 200,
    }

    /// <summary>
    /// Why an audio action could not be done; carried by AudioException.
    /// </summary>
    public enum AudioProblemErrorCode
    {
        NotInIdleState,
        NoLocalRecordingDeviceFound,
        NoLocalPlaybackDeviceFound,
        NoPhoneDeviceAvailable,
        NoAudioContentAvailable,
        NotInCorrectRole,
        AudioEventInProgress,
        PlaybackDeviceNoLongerValid,
        RecordingDeviceNoLongerValid,
    }
}
