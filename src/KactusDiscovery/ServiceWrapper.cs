using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Gives the channel for contract T at the application server valueA (host), port valueB.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                                                "net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
            Channel = factory.CreateChannel();
        }
    }
}
