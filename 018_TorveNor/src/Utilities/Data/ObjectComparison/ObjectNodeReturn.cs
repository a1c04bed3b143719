/*
 * Holds the two root nodes produced by one comparison, exposed through plain get/set properties
 * over private fields.
 */
namespace TorveNor.Utilities.Data.ObjectComparison
{
    public class ObjectNodeReturn
    {
        ObjectNode node1;
        ObjectNode node2;

        public ObjectNode Node1
        {
            get { return this.node1; }
            set { this.node1 = value; }
        }

        public ObjectNode Node2
        {
            get { return this.node2; }
            set { this.node2 = value; }
        }
    }
}
