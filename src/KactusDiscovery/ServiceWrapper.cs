using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Gives the channel for contract T at the application server net.tcp://host:port.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                                                "net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
            Channel = factory.CreateChannel();
        }
    }
}
