using System;

namespace TorveNor.Design.Serialization
{
    /// <summary>
    /// Marks a control class as exchanging server data; Name is the value it sends and Type says
    /// whether that value is plain or a data name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ServerDataAttribute : Attribute
    {
        public ServerDataAttribute()
        {
        }

        public ServerDataAttribute(string name, PropertyValueType type)
        {
            this.Name = name;
            this.Type = type;
        }

        public string Name { get; set; }

        public PropertyValueType Type { get; set; }
    }
}
