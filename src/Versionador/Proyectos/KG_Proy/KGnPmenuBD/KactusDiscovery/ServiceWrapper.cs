/*
 * Builds a net.tcp channel of contract T with transport security to server/service and exposes it
 * as Channel.
 */
using System.ServiceModel;

namespace KactusDiscovery
{
	public class ServiceWrapper<T>
	{
		public ServiceWrapper(string pStServidor, string pStServicio)
		{
			ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), "net.tcp://" + pStServidor + "/" + pStServicio);
			this.Channel = factory.CreateChannel();
		}

		public T Channel { get; private set; }
	}
}
