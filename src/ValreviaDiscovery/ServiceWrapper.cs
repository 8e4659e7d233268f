using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Abre el canal con el servidor de aplicaciones: valueA es el host y valueB el puerto; el
    /// servicio atiende en net.tcp://host:puerto/NombreDelContrato.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            // The contract requires a session, which net.tcp gives; no security is negotiated.
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }
    }
}
