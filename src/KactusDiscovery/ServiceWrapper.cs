using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Makes the sessionful channel to a service of the application server:
    /// net.tcp://server/service, server being the host and port and service the service's name.
    /// </summary>
    public class ServiceWrapper<T>
    {
        #region Constructor

        public ServiceWrapper(string server, string service)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + server + "/" + service));
            // The channel opens on its first call.
            Channel = factory.CreateChannel();
        }

        #endregion

        #region Properties

        public T Channel { get; private set; }

        #endregion
    }
}
