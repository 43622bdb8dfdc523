using System;

namespace VMOLibrary.SOAP.Unity7.Authentication
{
    using System.ServiceModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [ServiceContractAttribute(Namespace="urn:Authentication", ConfigurationName="SOAP.Unity7.Authentication.AuthenticationSoap")]
    public interface AuthenticationSoap
    {
        
        [OperationContractAttribute(Action="#Login", ReplyAction="*")]
        LoginResponse Login(LoginRequest request);
        
        [OperationContractAttribute(Action="#Logout", ReplyAction="*")]
        LogoutResponse Logout(LogoutRequest request);
        
        [OperationContractAttribute(Action="#RenewLogin", ReplyAction="*")]
        RenewLoginResponse RenewLogin(RenewLoginRequest request);
    }
}
