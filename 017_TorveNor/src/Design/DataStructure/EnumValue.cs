namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// One value of a value list (enumeration) structure.
    /// </summary>
    public class EnumValue
    {
        public string ValueName { get; set; }
    }
}
