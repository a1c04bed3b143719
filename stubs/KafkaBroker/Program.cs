// Stand-in server: a single-node Kafka broker on loopback (usage: KafkaBroker [port]).
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KafkaBroker
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 9092;
			Broker broker = new Broker("127.0.0.1", port);
			// Unlike Kafka, listens only on loopback and reads no configuration.
			TcpListener listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			Console.WriteLine("Kafka broker listening on 127.0.0.1:" + port);
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				new Thread(() => broker.Serve(client)) { IsBackground = true }.Start();
			}
		}
	}
}
