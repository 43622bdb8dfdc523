/*
 * Describes one kind of voice-mail server: its type string, the .NET class used for it, display
 * text, the Outlook account type, its audio mode and a NeedServer flag. The constructor stores
 * these values and then fills the playback and recording device lists by calling
 * Servers.GetCurrentlyAvailableAudioDevices for the Playback and Compose roles. Those lists
 * therefore show the devices that were available when the object was built.
 * CheckRecordPlaybackCombination uses the audio mode to accept or reject a pair of record and
 * playback choices.
 */
using System;
using System.Collections.Generic;
using VMOLibrary.Audio;
using VMOLibrary.Constants;

namespace VMOLibrary.Servers
{
    public class ServerInfo
    {
        // Fields
        private string type;
        private Type typeclass;
        private string displayName;
        private string description;
        private OlAccountType outlookAccountType;
        private AudioMode audioMode;
        private bool needServer;
        private List<VMOAudioDevice> m_RecordingDevices;
        private List<VMOAudioDevice> m_PlaybackDevices;

        public ServerInfo(Type typeclass, string SvrType, string SvrDisplayName, string SvrDescription, OlAccountType SvrOutlookAccountType, AudioMode audioMode, bool needServer)
        {
            this.typeclass = typeclass;
            type = SvrType;
            displayName = SvrDisplayName;
            description = SvrDescription;
            outlookAccountType = SvrOutlookAccountType;
            this.audioMode = audioMode;
            this.needServer = needServer;

            // Both lists must exist before PopulateAudioDevices runs, since it clears them and
            // passes them by ref.
            m_RecordingDevices = new List<VMOAudioDevice>();
            m_PlaybackDevices = new List<VMOAudioDevice>();

            PopulateAudioDevices();
        }

        /// <summary>
        /// Only the Restricted mode can reject a pair. The other three listed modes accept every
        /// pair, and a mode outside the four leaves the result at its initial false.
        /// </summary>
        public bool CheckRecordPlaybackCombination(bool trapRecord, bool trapPlayback)
        {
            bool result = false;

            if (this.AudioMode == AudioMode.FullMixAndMatch)
            {
                result = true;
            }
            else if (this.AudioMode == AudioMode.PlayBackOnly)
            {
                // Play only means we need play support, since we are not recording, it won't matter what the record support is.
                result = true;
            }
            else if (this.AudioMode == AudioMode.RecordOnly)
            {
                // Record only means we don't need play support, but can use it if available.
                result = true;
            }
            else if (this.AudioMode == AudioMode.Restricted)
            {
                // Restricted rejects only playback without record: (false, true) gives false,
                // while (true, true), (true, false) and (false, false) give true.
                if (!trapRecord && trapPlayback)
                    result = false;
                else
                    result = true;
            }
            return result;
        }


        // Methods
        public override string ToString()
        {
            // The display name is what appears wherever the object is turned into text.
            return this.DisplayName;
        }

        // Properties
        // server type, e.g. "CalranexUnity"
        public string Type
        {
            get { return type; }
        }
        // .Net class to instantiate Server object or null if not yet implemented
        public Type TypeClass
        {
            get { return typeclass; }
        }
        // display name e.g. "Calranex Unity"
        public string DisplayName
        {
            get { return displayName; }
        }
        public string Description
        {
            get { return description; }
        }
        public OlAccountType OutlookAccountType
        {
            get { return this.outlookAccountType; }
        }
        public AudioMode AudioMode
        {
            get { return this.audioMode; }
        }
        public bool NeedServer
        {
            get { return this.needServer; }
        }
        public List<VMOAudioDevice> PlaybackDevices
        {
            get { return m_PlaybackDevices; }
        }
        // Method
        private void PopulateAudioDevices()
        {
            m_PlaybackDevices.Clear();
            m_RecordingDevices.Clear();
            // Passing by ref lets the helper replace the list object as well as fill it; recording
            // devices are fetched under the Compose role.
            Servers.GetCurrentlyAvailableAudioDevices(this, AudioDeviceRole.Playback, ref m_PlaybackDevices);
            Servers.GetCurrentlyAvailableAudioDevices(this, AudioDeviceRole.Compose, ref m_RecordingDevices);
        }

        public List<VMOAudioDevice> RecordingDevices
        {
            get { return m_RecordingDevices; }
        }

    }
}
