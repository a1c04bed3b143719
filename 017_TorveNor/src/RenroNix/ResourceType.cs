namespace RenroNix
{
    public enum ResourceType
    {
    }
}
