/*
 * Holds the surface that a new data type is being created for, next to the folder and existing
 * data descriptions passed to the base context, so that submitting it can place the new diagram on
 * that surface.
 */
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Flow.Service.Edit.InputData.ContextProviders
{
    // ReSharper disable once ClassCanBeSealed.Global
    [ValidationRules]
    class CreateDataTypeContext : ReduceDataContext
    {
        [PropertyHidden]
        internal readonly DataDesignerSurfaceType SurfaceType;

        public CreateDataTypeContext(Folder folder, IEnumerable<DataDescription> dataDescriptions,
            DataDesignerSurfaceType surfaceType)
            : base(folder, dataDescriptions)
        {
            SurfaceType = surfaceType;
        }
    }
}
