/*
 * Holds a server host and port, plus a name-value setting, and each one prints itself as text.
 */
namespace Decisions.Kafka
{
    public class KafkaServerInfo
    {
        public string Host { get; set; }
        public string Port { get; set; }

        public override string ToString()
        {
            // A set port gives host:port, even ":port" with no host; otherwise the host alone, or
            // a placeholder when both are empty.
            if (!string.IsNullOrEmpty(Port)) return Host + ":" + Port;
            else if (!string.IsNullOrEmpty(Host)) return Host;
            else return "(not configured)";
        }
    }
    public class KafkaConfigPair
    {
        public string Name { get; set; }
        public string Value { get; set; }

        public override string ToString()
        {
            return Name + " = " + Value;
        }

    }
}
