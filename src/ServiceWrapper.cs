using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Crea el canal WCF de tipo T hacia el servidor de aplicaciones.
    /// </summary>
    /// <typeparam name="T">Contrato del servicio</typeparam>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Canal al servicio
        /// </summary>
        public T Channel { get; private set; }

        /// <summary>
        /// Crea el canal a net.tcp://pMaquina/pNombreDireccion. El contrato exige sesión, por eso NetTcpBinding.
        /// </summary>
        /// <param name="pNombreDireccion">nombre de la dirección</param>
        /// <param name="pMaquina">Maquina o IP, con :puerto si lo lleva</param>
        public ServiceWrapper(string pNombreDireccion, string pMaquina)
        {
            ChannelFactory<T> l_factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                                                                new EndpointAddress("net.tcp://" + pMaquina + "/" + pNombreDireccion));
            Channel = l_factory.CreateChannel();
        }
    }
}
