/*
 * Finds rule sets that still use a given type name, so that deleting the type can be flagged. It
 * scans every cached rule set data entry whose folder still exists and checks the entry's flow
 * inputs and its output type.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using System;
using System.Collections.Generic;
using System.Linq;
using Decisions.FlowSets;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Flow.RuleSet
{
    public class FlowSetTypeChecker : ICanDeleteTypeChecker
    {
        public ValidationIssue[] GetTypeDeleteIssues(string typeName)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            FlowSetTemplateFolderData[] items = EntityCache<FlowSetTemplateFolderData>.GetCache().AllEntities;
            ORM<Folder> folderOrm = new ORM<Folder>();
            foreach(FlowSetTemplateFolderData item in items)
            {
                // Data left behind for a folder that no longer exists is ignored.
                if(folderOrm.Exists(item.EntityId, false, false))
                {
                    // A null FlowInputs list counts as no match because of the ?. operator.
                    if(item.FlowInputs?.FirstOrDefault(fi => fi.Type.Name == typeName) != null)
                    {
                        issues.Add(new ValidationIssue(this, "Used by Rule Set: " + item.GetEntity().EntityName));
                        // The scan stops at the first match, so at most one issue comes back,
                        // naming the first rule set found.
                        break;
                    }
                    else if(item.RuleOutputType != null && item.RuleOutputType.GetTypeName() == typeName)
                    {
                        issues.Add(new ValidationIssue(this, "Used by Rule Set: " + item.GetEntity().EntityName));
                        break;
                    }
                }
            }

            return issues.ToArray();
        }
    }
}
