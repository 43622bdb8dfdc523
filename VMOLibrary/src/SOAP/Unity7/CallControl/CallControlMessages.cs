// Message contracts of CallControlSoap (urn:CallControl): each request is wrapped in the
// operation's name, each response in <Operation>Response; times in milliseconds, speed and
// volume in percent.
namespace VMOLibrary.SOAP.Unity7.CallControl
{
    using System.ServiceModel;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="GetCallId", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class GetCallIdRequest
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public string sessionId;

        public GetCallIdRequest()
        {
        }

        public GetCallIdRequest(string sessionId)
        {
            this.sessionId = sessionId;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="GetCallIdResponse", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class GetCallIdResponse
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public string callId;

        public GetCallIdResponse()
        {
        }

        public GetCallIdResponse(string callId)
        {
            this.callId = callId;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="PlaceCall", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class PlaceCallRequest
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public string sessionId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=1)]
        public string phoneNumber;

        public PlaceCallRequest()
        {
        }

        public PlaceCallRequest(string sessionId, string phoneNumber)
        {
            this.sessionId = sessionId;
            this.phoneNumber = phoneNumber;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="PlaceCallResponse", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class PlaceCallResponse
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public string callId;

        public PlaceCallResponse()
        {
        }

        public PlaceCallResponse(string callId)
        {
            this.callId = callId;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="Record", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class RecordRequest
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public string sessionId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=1)]
        public string callId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=2)]
        public string messageId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=3)]
        public int startPosition;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=4)]
        public int minLength;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=5)]
        public int maxLength;

        public RecordRequest()
        {
        }

        public RecordRequest(string sessionId, string callId, string messageId, int startPosition, int minLength, int maxLength)
        {
            this.sessionId = sessionId;
            this.callId = callId;
            this.messageId = messageId;
            this.startPosition = startPosition;
            this.minLength = minLength;
            this.maxLength = maxLength;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="RecordResponse", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class RecordResponse
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public string messageId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=1)]
        public int duration;

        public RecordResponse()
        {
        }

        public RecordResponse(string messageId, int duration)
        {
            this.messageId = messageId;
            this.duration = duration;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="Play", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class PlayRequest
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public string sessionId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=1)]
        public string callId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=2)]
        public string messageId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=3)]
        public int startPosition;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=4)]
        public int speed;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=5)]
        public int volume;

        public PlayRequest()
        {
        }

        public PlayRequest(string sessionId, string callId, string messageId, int startPosition, int speed, int volume)
        {
            this.sessionId = sessionId;
            this.callId = callId;
            this.messageId = messageId;
            this.startPosition = startPosition;
            this.speed = speed;
            this.volume = volume;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="PlayResponse", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class PlayResponse
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public int duration;

        public PlayResponse()
        {
        }

        public PlayResponse(int duration)
        {
            this.duration = duration;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="Stop", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class StopRequest
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public string sessionId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=1)]
        public string callId;

        public StopRequest()
        {
        }

        public StopRequest(string sessionId, string callId)
        {
            this.sessionId = sessionId;
            this.callId = callId;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="StopResponse", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class StopResponse
    {
        public StopResponse()
        {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="Hangup", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class HangupRequest
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public string sessionId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=1)]
        public string callId;

        public HangupRequest()
        {
        }

        public HangupRequest(string sessionId, string callId)
        {
            this.sessionId = sessionId;
            this.callId = callId;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="HangupResponse", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class HangupResponse
    {
        public HangupResponse()
        {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="IsConnected", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class IsConnectedRequest
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public string sessionId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=1)]
        public string callId;

        public IsConnectedRequest()
        {
        }

        public IsConnectedRequest(string sessionId, string callId)
        {
            this.sessionId = sessionId;
            this.callId = callId;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="IsConnectedResponse", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class IsConnectedResponse
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public bool connected;

        public IsConnectedResponse()
        {
        }

        public IsConnectedResponse(bool connected)
        {
            this.connected = connected;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="GetVolume", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class GetVolumeRequest
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public string sessionId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=1)]
        public string callId;

        public GetVolumeRequest()
        {
        }

        public GetVolumeRequest(string sessionId, string callId)
        {
            this.sessionId = sessionId;
            this.callId = callId;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="GetVolumeResponse", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class GetVolumeResponse
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public int volume;

        public GetVolumeResponse()
        {
        }

        public GetVolumeResponse(int volume)
        {
            this.volume = volume;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="SetVolume", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class SetVolumeRequest
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public string sessionId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=1)]
        public string callId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=2)]
        public int volume;

        public SetVolumeRequest()
        {
        }

        public SetVolumeRequest(string sessionId, string callId, int volume)
        {
            this.sessionId = sessionId;
            this.callId = callId;
            this.volume = volume;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="SetVolumeResponse", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class SetVolumeResponse
    {
        public SetVolumeResponse()
        {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="GetSpeed", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class GetSpeedRequest
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public string sessionId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=1)]
        public string callId;

        public GetSpeedRequest()
        {
        }

        public GetSpeedRequest(string sessionId, string callId)
        {
            this.sessionId = sessionId;
            this.callId = callId;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="GetSpeedResponse", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class GetSpeedResponse
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public int speed;

        public GetSpeedResponse()
        {
        }

        public GetSpeedResponse(int speed)
        {
            this.speed = speed;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="SetSpeed", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class SetSpeedRequest
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public string sessionId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=1)]
        public string callId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=2)]
        public int speed;

        public SetSpeedRequest()
        {
        }

        public SetSpeedRequest(string sessionId, string callId, int speed)
        {
            this.sessionId = sessionId;
            this.callId = callId;
            this.speed = speed;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="SetSpeedResponse", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class SetSpeedResponse
    {
        public SetSpeedResponse()
        {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="RunConversation", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class RunConversationRequest
    {
        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=0)]
        public string sessionId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=1)]
        public string callId;

        [MessageBodyMemberAttribute(Namespace="urn:CallControl", Order=2)]
        public string conversation;

        public RunConversationRequest()
        {
        }

        public RunConversationRequest(string sessionId, string callId, string conversation)
        {
            this.sessionId = sessionId;
            this.callId = callId;
            this.conversation = conversation;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="RunConversationResponse", WrapperNamespace="urn:CallControl", IsWrapped=true)]
    public partial class RunConversationResponse
    {
        public RunConversationResponse()
        {
        }
    }
}
