/*
 * Defines the behavior for matrix rules used inside rule chains. Users cannot select this
 * behavior, swap it or edit the rule's inputs, but they may change the output type and the matrix
 * rule type. The inputs are the base declaration plus the data visible at the owning flow step,
 * which is found from the flow and step ids in the rule's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.ServiceModel.Web;
using System.ServiceModel;
using System.Xml.Serialization;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.Flow.RuleChaining
{
    public class RuleChainMatrixRule : DefaultMatrixRuleBehavior
    {
        public override string Name
        {
            get
            {
                return "Rule Chain Matrix Rule";
            }
        }

        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }

        public override bool CanChangeBehavior
        {
            get
            {
                return false;
            }
        }

        public override bool AllowUserToEditRuleInputs(MatrixRule matrix)
        {
            return false;
        }

        public override DataDescription[] ProcessInputDeclaration(MatrixRule r, DataDescription[] inputData)
        {
            // A null base result is treated as empty, so the merge below always has an array to
            // work with.
            DataDescription[] dd = base.ProcessInputDeclaration(r, inputData) ?? new DataDescription[0];

            List<DataDescription> newDds = new List<DataDescription>();
            // Without a '.' in the id, no flow data is added and only the base inputs remain.
            if (r.MatrixRuleId != null && r.MatrixRuleId.Contains("."))
            {
                string[] regIds = r.MatrixRuleId.Split('.');
                string flowId = regIds[0];
                string stepId = regIds[1];
                
                FlowStep[] steps = null;
                // Loads the data descriptions available at that step of that flow.
                DataDescription[] dds = FlowEditService.GetDataDescriptionForFlowAndStep(flowId, stepId, out steps);
                for(int i = 0; i < dds.Length; i++)
                {
                   DataDescription t = dds[i];
                   // Names already in the base list or already added are skipped, so the base
                   // entry wins and the first flow entry of a repeated name wins; for example,
                   // base [A] and flow [A, B, B] give [A, B].
                   if(dd.FirstOrDefault(dd => t.Name == dd.Name) == null &&
                        newDds.FirstOrDefault(dd => dd.Name == t.Name) == null)
                    {
                        newDds.Add(t);
                    }
                }
                
            }
            
            return dd.Concat(newDds).ToArray();
        }

        public override bool AllowUserToChangeOutputType(MatrixRule matrix)
        {
            return true;
        }

        public override bool AllowUserToChangeMatrixRuleType(MatrixRule matrix)
        {
            return true;
        }



    }
}
