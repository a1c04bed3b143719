namespace TorveNor.Design.ToolboxFilter
{
    /// <summary>
    /// One name/value pair a lookup list provider offers.
    /// </summary>
    public class LookupListValue : ILookupListValue
    {
        public LookupListValue(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }

        public string Name { get; private set; }

        public string Value { get; private set; }
    }
}
