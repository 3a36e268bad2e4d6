using System.Configuration;

using System.Diagnostics;

namespace Rendario.Applications.xTUIServices
{
    /// <summary>
    /// Builds the connection string for the manual match remote object.
    /// </summary>
    public class ManualMatchRemoteObjectConnectionHelper
    {
        /// <summary>
        /// Reads the client config settings.
        /// </summary>
        public ManualMatchRemoteObjectConnectionHelper()
        {
            // The section is cast with "as", so a section of another type is treated the same as a
            // missing one and falls through to the appSettings lookup.
            Rendario.Applications.SAL.Infrastructure.ISALConfiguration salConfiguration = ConfigurationManager.GetSection("SALConfiguration")
                as Rendario.Applications.SAL.Infrastructure.ISALConfiguration;

            // When the section is present its server address is used, else the appSettings one; the
            // "localhost" default applies whenever the address found is empty.
            if (salConfiguration != null)
            {
                this.rmmPC = salConfiguration.ConnectionSettings.ServerAddress;
            }
            else
            {
                rmmPC = ConfigurationManager.AppSettings.Get("RemoteOperatorAssistanceMachine");
            }
            if (string.IsNullOrEmpty(rmmPC))
            {
                this.rmmPC = "localhost";
            }
            // The port is read as text and never parsed, so a non-numeric value still ends up in
            // the URL.
            rmmPort = ConfigurationManager.AppSettings.Get("RemoteOperatorAssistanceMachineTCPPort");
            if (string.IsNullOrEmpty(rmmPort))
            {
                this.rmmPort = "5350";
            }
            this.connectingString = "tcp://" + this.rmmPC + ":" + this.rmmPort + "/ManualMatchRemoteType";

            Debug.Write(connectingString);

        }

        /// <summary>
        /// the ipaddress of the machine where the ManualMatchRemoteObjct is hosted
        /// </summary>
        public string ManualMatchRemoteObjectPC {  get { return this.rmmPC; } set { this.rmmPC = value; } }

        /// <summary>
        /// the tcpport of the machine where the ManualMatchRemoteObjct is hosted
        /// </summary>
        public string ManualMatchRemoteObjectPCPort { get { return this.rmmPort; } set { this.rmmPort = value; } }

        /// <summary>
        /// Returns the url for remoting object activation.
        /// </summary>
        /// <returns></returns>
        public string GetConnectingString()
        {
            // Built again here so that a host or port set after construction is used.
            this.connectingString = "tcp://" + this.rmmPC + ":" + this.rmmPort + "/ManualMatchRemoteType";
            return this.connectingString;
        }

        private string rmmPC;
        private string rmmPort;
        private string connectingString;


    }

}
