namespace TorveNor.ServiceLayer.Services.Theme.ThemeEdit
{
    /// <summary>
    /// One level of the theme editor tree: the variables listed at this level and the names of
    /// the categories below it.
    /// </summary>
    public class ThemeTreeCategory
    {
        public ThemeVariableNode[] ThemeVariables { get; set; }

        public string[] Categories { get; set; }
    }
}
