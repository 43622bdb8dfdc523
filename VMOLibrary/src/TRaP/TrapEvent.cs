/*
 * These are events for playback, recording, download, calling, stop and upload. Each activity has
 * a start event and a matching stop or complete event, and play and record also have a restart
 * event. Error is value zero and stands alone.
 */
namespace VMOLibrary.TRaP
{
    public enum TrapEvent
    {
        Error = 0,

        PlayingStarted = 1,
        PlayingStopped = 2,
        PlayingRestarted = 3,

        RecordingStarted = 4,
        RecordingStopped = 5,
        RecordingRestarted = 6,

        DownloadStarted = 7,
        DownloadComplete = 8,

        CallingStarted = 9,
        CallingComplete = 10,

        StopStarted = 11,
        StopComplete = 12,

        UploadStarted = 13,
        UploadComplete = 14
    }
}
