// Stand-in server: a small AMQP 1.0 broker with in-memory queues (usage: AmqpBroker [port] [user password]).
using System;
using System.Threading;
using Amqp;
using Amqp.Listener;

namespace AmqpBroker
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 5672;
			ContainerHost host = new ContainerHost(new Address("127.0.0.1", port, null, null, "/", "AMQP"));
			host.Listeners[0].SASL.EnableAnonymousMechanism = true;
			if (args.Length > 2)
			{
				host.Listeners[0].SASL.EnablePlainMechanism(args[1], args[2]);
			}
			host.RegisterLinkProcessor(new QueueLinkProcessor());
			host.Open();
			Console.WriteLine("AMQP broker listening on 127.0.0.1:" + port);
			new ManualResetEvent(false).WaitOne();
		}
	}
}
