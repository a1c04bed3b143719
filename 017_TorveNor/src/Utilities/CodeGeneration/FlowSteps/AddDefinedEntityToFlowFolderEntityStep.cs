/*
 * A flow step that stores an entity passed in from the flow after setting that entity's folder to
 * the persistent folder of the running flow. The data structure comes from the base class, looked
 * up by the stored definition id. InputData publishes one input named "Item to Create", typed from
 * that structure, and Run reads the same name back, so the two strings must stay in step. Run
 * stores only when the flow's tracking data is persistent, then exits on the "Done" path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.CodeGeneration.FlowSteps;
using TorveNor.ServiceLayer;
using TorveNor.Design.DataStructure;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service;



namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{   
    [Writable]
    public class AddDefinedEntityToFlowFolderEntityStep : BaseDefinedFolderEntityStep,  ISyncStep, IDataConsumer
    {
        public AddDefinedEntityToFlowFolderEntityStep(string definitionId) : base(definitionId)
        {
        }

        public AddDefinedEntityToFlowFolderEntityStep():base()
        {
        }

        public override string StepName
        {
            get
            {
                // The name uses the structure's type name, or "not found" plus the id when the
                // lookup fails; passing false means a missing structure only logs a warning here.
                return string.Format("Add {0} to Flow Folder", GetDataStructure(false) == null ? ("not found " + _definitionID) : GetDataStructure(false).DataTypeName);
            }
        }
        
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> data = new List<DataDescription>();
                // With no resolved structure the step declares no inputs and returns an empty
                // array.
                if (DataStructure != null)
                {
                    Type t = TypeUtilities.FindTypeByFullName(DataStructure.DataTypeFullName, true);
                    data.Add(new DataDescription(new QuameVex(t), "Item to Create"));
                }
                return data.ToArray();
            }
        }

        public ResultData Run(StepStartData data)
        {
            if (DataStructure == null)
                throw new LoggedException("Cannot find Entity DataStructure " + _definitionID);
            AbstractFlowTrackingData trackingData = FlowEngine.GetFlowTrackingData(data.FlowTrackingID);
            // Non-persistent flows are rejected before anything is stored, because a folder entity
            // needs the flow's persisted folder id.
            if (!trackingData.IsPersistent) throw new NotSupportedException("cannot add a folder without a persistence folder");
            string folderId = trackingData.PersistentFolderId;
            
            AbstractFolderEntity entity = data.Data["Item to Create"] as AbstractFolderEntity;
            DynamicORM orm = new DynamicORM();
            
            // The folder id is assigned before Store so the saved record carries it.
            entity.EntityFolderID = folderId;
            orm.Store(entity);

            return new ResultData(RESULT_PATH);
        }
    }
}
