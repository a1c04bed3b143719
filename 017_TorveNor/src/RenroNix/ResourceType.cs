namespace RenroNix
{
    /// <summary>
    /// Kind of resource a module owns: an exported entity, or a script or xml file the module
    /// installs.
    /// </summary>
    public enum ResourceType
    {
        ImportObject,
        SQLScript,
        CLIScript,
        XML
    }
}
