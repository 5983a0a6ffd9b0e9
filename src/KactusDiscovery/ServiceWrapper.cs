using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
	/// <summary>
	/// Creates the session channel of contract T to the application server at
	/// net.tcp://servidor:puerto/.
	/// </summary>
	public class ServiceWrapper<T>
	{
		public T Channel { get; private set; }

		public ServiceWrapper(string servidor, string puerto)
		{
			ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/"));
			KnownTypesSerializerBehavior.ApplyTo(factory.Endpoint);
			Channel = factory.CreateChannel();
		}
	}

	/// <summary>
	/// Hands each operation's own known types (ServiceKnownType) to its serializer, which Mono's
	/// WCF leaves out for synchronous operations.
	/// </summary>
	public class KnownTypesSerializerBehavior : DataContractSerializerOperationBehavior
	{
		private OperationDescription operation;

		public KnownTypesSerializerBehavior(OperationDescription operation) : base(operation)
		{
			this.operation = operation;
		}

		public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
		{
			return new DataContractSerializer(type, name, ns, knownTypes.Union(operation.KnownTypes));
		}

		public static void ApplyTo(ServiceEndpoint endpoint)
		{
			foreach (OperationDescription operation in endpoint.Contract.Operations)
			{
				operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
				operation.Behaviors.Add(new KnownTypesSerializerBehavior(operation));
			}
		}
	}
}
