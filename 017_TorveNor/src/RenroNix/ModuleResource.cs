namespace RenroNix
{
    public class ModuleResource
    {
    }
}
