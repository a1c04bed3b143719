namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// An exportable entity whose export dependencies are recomputed when it is saved (see
    /// ModuleResourceDependency.UpdateDependenciesForEntity).
    /// </summary>
    public interface IUpdatableDependencies : IExportable
    {
    }
}
