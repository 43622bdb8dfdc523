using System;

namespace VMOLibrary.SOAP.Unity7.CallControl
{
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [ServiceContractAttribute(Namespace="urn:CallControl", ConfigurationName="SOAP.Unity7.CallControl.CallControlSoap")]
    public interface CallControlSoap
    {
        [OperationContractAttribute(Action="#GetCallId", ReplyAction="*")]
        GetCallIdResponse GetCallId(GetCallIdRequest request);

        [OperationContractAttribute(Action="#PlaceCall", ReplyAction="*")]
        PlaceCallResponse PlaceCall(PlaceCallRequest request);

        [OperationContractAttribute(Action="#Record", ReplyAction="*")]
        RecordResponse Record(RecordRequest request);

        [OperationContractAttribute(Action="#Play", ReplyAction="*")]
        PlayResponse Play(PlayRequest request);

        [OperationContractAttribute(Action="#Stop", ReplyAction="*")]
        StopResponse Stop(StopRequest request);

        [OperationContractAttribute(Action="#Hangup", ReplyAction="*")]
        HangupResponse Hangup(HangupRequest request);

        [OperationContractAttribute(Action="#IsConnected", ReplyAction="*")]
        IsConnectedResponse IsConnected(IsConnectedRequest request);

        [OperationContractAttribute(Action="#GetVolume", ReplyAction="*")]
        GetVolumeResponse GetVolume(GetVolumeRequest request);

        [OperationContractAttribute(Action="#SetVolume", ReplyAction="*")]
        SetVolumeResponse SetVolume(SetVolumeRequest request);

        [OperationContractAttribute(Action="#GetSpeed", ReplyAction="*")]
        GetSpeedResponse GetSpeed(GetSpeedRequest request);

        [OperationContractAttribute(Action="#SetSpeed", ReplyAction="*")]
        SetSpeedResponse SetSpeed(SetSpeedRequest request);

        [OperationContractAttribute(Action="#RunConversation", ReplyAction="*")]
        RunConversationResponse RunConversation(RunConversationRequest request);
    }

}
