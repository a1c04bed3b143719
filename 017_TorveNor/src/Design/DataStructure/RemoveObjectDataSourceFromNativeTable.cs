/*
 * Deletes the stored native data type records for the object data source and flow step types when
 * the entity cache holds them. Each record is looked up by its type's full name, and a missing
 * record is skipped.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.DatabaseIntegration;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// Remove Object Data Source table and Flow Step native tables.
    /// </summary>
    class RemoveObjectDataSourceFromNativeTable : IInitializable
    {
        public void Initialize()
        {
            // The key is the CLR full type name, so renaming or moving either class changes which
            // record is found.
            NativeDataType objectDataSourceType = EntityCache<NativeDataType>.GetCache().GetById(typeof(DatabaseObjectsDataSource).FullName);
            // Null means the cache has no record under that name, so nothing is deleted.
            if (objectDataSourceType != null)
                objectDataSourceType.Delete();

            NativeDataType flowStepType = EntityCache<NativeDataType>.GetCache().GetById(typeof(FlowStep).FullName);
            if (flowStepType != null)
                flowStepType.Delete();
        }
    }
}
