using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds a client channel of contract T to the service valueB on the application server valueA
    /// (host:port). It goes over net.tcp, which carries the session the contract requires.
    /// </summary>
    internal class ServiceWrapper<T>
    {
        private readonly ChannelFactory<T> factory;

        public ServiceWrapper(string valueA, string valueB)
        {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + valueA + "/" + valueB));
        }

        /// <summary>
        /// A new channel, connected at once.
        /// </summary>
        public T Channel
        {
            get { return factory.CreateChannel(); }
        }
    }
}
