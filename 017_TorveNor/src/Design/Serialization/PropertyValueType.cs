namespace TorveNor.Design.Serialization
{
    /// <summary>
    /// How a server data value named on a control is to be read: as the value itself, or as the
    /// name of the data item that holds it.
    /// </summary>
    public enum PropertyValueType
    {
        Normal,
        DataName
    }
}
