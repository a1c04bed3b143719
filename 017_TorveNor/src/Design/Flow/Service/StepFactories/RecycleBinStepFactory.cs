/*
 * Offers removed step snippets back as toolbox steps under a single "[Recycle Bin]" category.
 * CreateRecycleBinData only builds and returns a RecycleBinData record; storing it is left to the
 * caller. Every listing and lookup here reads its entries from FlowEditService.ToolboxFlow through
 * GetRecycleData. Entries flagged delete are hidden, and nothing here filters entries by account.
 * CreateStep turns a listed "recycle:<id>" step id back into a StepGraphSnippet.
 */
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    /// <summary>
    /// One removed snippet, with every field marked WritableValue. expires is set one hour after
    /// construction, and CompareTo orders by it while treating any other object type as equal.
    /// </summary>
    [Writable]
    class RecycleBinData : IComparable
    {
        [WritableValue]
        internal String id;
        [WritableValue]
        internal String name;
        [WritableValue]
        internal String accountId;
        [WritableValue]
        internal byte[] data;
        [WritableValue]
        internal DateTime removedOn = DateTime.Now;
        [WritableValue]
        internal DateTime expires = DateTime.Now.AddHours(1);

        /// <summary>
        /// Hides the entry from the category and listing while it stays in the flow's recycle data.
        /// </summary>
        [WritableValue]
        internal bool delete = false;
        public int CompareTo(object obj)
        {
            if (obj is RecycleBinData)
                return expires.CompareTo((obj as RecycleBinData).expires);

            return 0;
        }
    }

    public class RecycleBinStepFactory : IFlowEntityFactory
    {
        /// <summary>
        /// The label is the single step's ToString or the step count, such as "3 Steps", followed
        /// by " by " and the current account's email address. Any exception, such as a failing
        /// serialization or account lookup, is swallowed and gives null, so callers must check the
        /// result.
        /// </summary>
        internal static RecycleBinData CreateRecycleBinData(StepGraphSnippet snippet)
        {
            try
            {
                RecycleBinData newData = new RecycleBinData();
                newData.data = ObjectGraphSerializer.Serialize(snippet);
                string name = (snippet.Steps.Length == 1) ? snippet.Steps.FirstOrDefault().ToString() : snippet.Steps.Length + " Steps";
                newData.name = $"{name} by {UserContextHolder.GetRootUserContext().GetAccount().EmailAddress}"; 

                newData.accountId = UserContextHolder.GetRootUserContext().GetAccount().AccountID;

                newData.id = Guid.NewGuid().ToString();

                return newData;
            }
            catch
            {
                return null;  
            }

        }


        #region IFlowEntityFactory implementation

        
        /// <summary>
        /// A null ToolboxFlow leaves data null. The category is returned only when some entry is
        /// not flagged delete; otherwise the method returns null.
        /// </summary>
        public string[] GetRootCategories(string flowId, string folderId)
        {
            Flow flow = FlowEditService.ToolboxFlow;
            RecycleBinData[] data = flow?.GetRecycleData().Where(i => i.delete == false).ToArray();

            if (ArrayUtilities.IsNotEmpty(data))
            {
                return new string[] { "[Recycle Bin]" };
            }

            return null;
        }

        public string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            return new string[0];
        }

        public FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            if (ArrayUtilities.IsNotEmpty(nodes) && nodes.FirstOrDefault() == "[Recycle Bin]")
            {

                Flow flow = FlowEditService.ToolboxFlow;
                RecycleBinData[] data = flow?.GetRecycleData().Where(i => i.delete == false).ToArray();
                // A missing ToolboxFlow becomes an empty array, so the method returns an empty
                // list instead of failing.
                RecycleBinData[] rr = data ?? new RecycleBinData[0];
                // Sorted descending by expires, so the most recently removed snippet is numbered
                // 01.
                if (rr.Length > 1)
                {
                    Array.Sort<RecycleBinData>(rr);
                    Array.Reverse(rr);
                }

                int i = 1;

                List<FlowStepToolboxInformation> list = new List<FlowStepToolboxInformation>();

                foreach (RecycleBinData r in rr)
                {
                    //"(5 minutes ago)"
                    var timespan = DateTime.Now.Subtract(r.removedOn);

                    String name = i.ToString().PadLeft(2, '0') + " - [" + DateUtilities.GetTimeSpanString(timespan) + " ago] " + r.name;

                    // The "recycle:" prefix plus the entry id forms the step id that CreateStep
                    // parses. The help layer is turned off for these items.
                    list.Add(new FlowStepToolboxInformation(name, new String[] { "[Recycle Bin]" }, "recycle:" + r.id)
                    {
                        ShowHelpLayer = false
                    });
                    i++;
                }

                return list.ToArray();
            }
            
            return new FlowStepToolboxInformation[0];
        }

        public IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            if (ArrayUtilities.IsNotEmpty(nodes) && nodes.FirstOrDefault() == "[Recycle Bin]")
            {
                // The prefix test omits the colon. The id is the text after the last colon, or the
                // whole stepId when it contains none.
                if (stepId.StartsWith("recycle"))
                {
                    String id = stepId.Split(':').Last();

                    Flow flow = FlowEditService.ToolboxFlow;
                    // The lookup searches every recycle entry, including those flagged delete. An
                    // unknown id or a missing flow gives null.
                    RecycleBinData data = flow?.GetRecycleData().FirstOrDefault(i => i.id == id);
                    RecycleBinData r = data;
                    if (r != null)
                    {
                        try
                        {
                            object desValue = ObjectGraphSerializer.Deserialize<StepGraphSnippet>(r.data);
                            return desValue as StepGraphSnippet;
                        }
                        catch (Exception)
                        {
                            // A snippet that cannot be deserialized is flagged delete so it leaves
                            // later listings, and the caller gets null.
                            r.delete = true;
                            return null;
                        }
                    }
                }
            }

            return null;
        }



        /// <summary>
        /// The other interface members return empty arrays, so recycled snippets show only when the
        /// category is browsed.
        /// </summary>
        public FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            return new FlowStepToolboxInformation[0];
        }

        public FlowStepToolboxInformation[] GetStepsInformationForDataDescription(DataDescription dataDescription, string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }

        public FlowStepToolboxInformation[] SearchStepsInformationForDataDescription(DataDescription dataDescription, string flowId, string folderId, string searchString)
        {
            return new FlowStepToolboxInformation[0];
        }


        public FlowStepToolboxInformation[] FindStepsByAnchorData(String flowSessionId, String stepId)
        {
            return new FlowStepToolboxInformation[0];
        }

        public FlowStepToolboxInformation[] SearchStepsByAnchorData(String flowSessionId, String stepId, String searchString)
        {
            return new FlowStepToolboxInformation[0];
        }

        public FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }
        #endregion
    }
}
