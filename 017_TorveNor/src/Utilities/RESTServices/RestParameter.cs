namespace TorveNor.Utilities.RESTServices
{
    /// <summary>
    /// One named argument of a REST call. The name must match the server method's parameter name,
    /// because the server binds the posted values by name.
    /// </summary>
    public class RestParameter
    {
        public RestParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }
}
