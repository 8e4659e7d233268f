using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Abre el canal con el servidor de aplicaciones en host y port; el
    /// servicio atiende en net.tcp://host:port/NombreDelContrato.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            // The contract requires a session, which net.tcp gives; no security is negotiated.
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
