/*
 * Supplies a flow step, auto-registered under the Database group, that creates a DynamicORM and
 * calls its FlushAutoBatchQueue, so pending auto-batched inserts are saved when a flow reaches it.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.CoreSteps.DataBase
{
	#region DEFINE: AutoBatchInsertSteps
	[AutoRegisterMethodsOnClass( true, "Database" )]
	[StepImplementations.ShapeImageAndColorProvider( null, "flow step images|database.svg" )]
	public class AutoBatchInsertSteps
	{
        #region DEFINE: Instance Methods
        [AutoRegisterMethod( "Batch Insert Entities (save pending)", false )]
		public void SavePendingAutoBatchInsertItems()
		{
			DynamicORM orm = new DynamicORM();
			orm.FlushAutoBatchQueue();
		}
		#endregion
	}
    #endregion
}
