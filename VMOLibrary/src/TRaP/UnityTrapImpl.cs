using System.Xml.XPath;
using System.Security.Policy;
using VMOLibrary.Servers;
using System.ServiceModel;
using NLog;
using VMOLibrary.Logger;

namespace VMOLibrary.TRaP
{
    /// <summary>
    /// Subclasses supply Login and PlaceCall. The server is passed straight to the base class.
    /// </summary>
    public abstract class UnityTrapImpl : ConnectionTrapImpl
    {
        private static NLog.Logger logger = NLogger.GetLogger("UnityTrapImpl");

        /// <summary>
        /// Load status cache and prepare to log in.
        /// </summary>
        internal abstract void Login();

        /// <summary>
        /// Place a call using the phone.
        /// </summary>
        protected abstract void PlaceCall();

        public UnityTrapImpl(BaseServer server)
            : base(server)
        {
        }
    }
}
