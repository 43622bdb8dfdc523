// Message contracts of AuthenticationSoap (urn:Authentication): each request is wrapped in the
// operation's name, each response in <Operation>Response; times in milliseconds.
namespace VMOLibrary.SOAP.Unity7.Authentication
{
    using System.ServiceModel;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="Login", WrapperNamespace="urn:Authentication", IsWrapped=true)]
    public partial class LoginRequest
    {
        [MessageBodyMemberAttribute(Namespace="urn:Authentication", Order=0)]
        public string userName;

        [MessageBodyMemberAttribute(Namespace="urn:Authentication", Order=1)]
        public string password;

        public LoginRequest()
        {
        }

        public LoginRequest(string userName, string password)
        {
            this.userName = userName;
            this.password = password;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="LoginResponse", WrapperNamespace="urn:Authentication", IsWrapped=true)]
    public partial class LoginResponse
    {
        [MessageBodyMemberAttribute(Namespace="urn:Authentication", Order=0)]
        public string sessionId;

        public LoginResponse()
        {
        }

        public LoginResponse(string sessionId)
        {
            this.sessionId = sessionId;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="Logout", WrapperNamespace="urn:Authentication", IsWrapped=true)]
    public partial class LogoutRequest
    {
        [MessageBodyMemberAttribute(Namespace="urn:Authentication", Order=0)]
        public string sessionId;

        public LogoutRequest()
        {
        }

        public LogoutRequest(string sessionId)
        {
            this.sessionId = sessionId;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="LogoutResponse", WrapperNamespace="urn:Authentication", IsWrapped=true)]
    public partial class LogoutResponse
    {
        public LogoutResponse()
        {
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="RenewLogin", WrapperNamespace="urn:Authentication", IsWrapped=true)]
    public partial class RenewLoginRequest
    {
        [MessageBodyMemberAttribute(Namespace="urn:Authentication", Order=0)]
        public string sessionId;

        public RenewLoginRequest()
        {
        }

        public RenewLoginRequest(string sessionId)
        {
            this.sessionId = sessionId;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [MessageContractAttribute(WrapperName="RenewLoginResponse", WrapperNamespace="urn:Authentication", IsWrapped=true)]
    public partial class RenewLoginResponse
    {
        [MessageBodyMemberAttribute(Namespace="urn:Authentication", Order=0)]
        public string sessionId;

        public RenewLoginResponse()
        {
        }

        public RenewLoginResponse(string sessionId)
        {
            this.sessionId = sessionId;
        }
    }
}
