namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Builds the session channel to the application server: net.tcp without security, because
    /// the contract requires sessions.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// The server is the application server's host name and the port its TCP port.
        /// </summary>
        public ServiceWrapper(string server, string port)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + server + ":" + port + "/"));
            Channel = factory.CreateChannel();
        }

        /// <summary>
        /// The channel the factory created; every call of KNmAdser goes through it.
        /// </summary>
        public T Channel { get; private set; }
    }
}
