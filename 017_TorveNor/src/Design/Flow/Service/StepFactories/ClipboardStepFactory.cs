/*
 * Keeps copied step snippets in a process-wide in-memory dictionary and offers them back as
 * toolbox steps under a single "[Clipboard]" category. AddToClipboard serializes a snippet and
 * tags it with the current account. GetRootCategories and GetStepsInformation show only that
 * account's entries that are not flagged delete, and CreateStep turns a listed "clipboard:<id>"
 * step id back into a StepGraphSnippet. The other interface members return empty arrays.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    public class ClipboardStepFactory : IFlowEntityFactory
    {
        /// <summary>
        /// Each call adds a new entry under a fresh GUID, so copying the same snippet twice gives
        /// two entries. The label is the single step's ToString, or else the step count: three
        /// steps give "3 Steps", and an empty Steps array gives "0 Steps".
        /// </summary>
        internal static void AddToClipboard(StepGraphSnippet snippet)
        {
            ClipboardData newData = new ClipboardData();
            newData.data = ObjectGraphSerializer.Serialize(snippet);
            newData.name = (snippet.Steps.Length == 1) ? snippet.Steps.FirstOrDefault().ToString() : snippet.Steps.Length + " Steps" ;

            newData.accountId = UserContextHolder.GetRootUserContext().GetAccount().AccountID;

            newData.id = Guid.NewGuid().ToString();

            clipboard[newData.id] = newData;

        }


        /// <summary>
        /// Shared by every instance and every account in the process; readers filter by accountId,
        /// so each account sees only its own entries.
        /// </summary>
        internal static ConcurrentDictionary<String, ClipboardData> clipboard = new ConcurrentDictionary<string, ClipboardData>();

        /// <summary>
        /// One copied snippet. created and expires are taken at construction, with expires one hour
        /// later, and CompareTo orders by expires while treating any other object type as equal.
        /// </summary>
        internal class ClipboardData : IComparable
        {
            internal String id;
            internal String name;
            internal String accountId;
            internal byte[] data;
            internal DateTime created = DateTime.Now;
            internal DateTime expires = DateTime.Now.AddHours(1);

            /// <summary>
            /// Hides the entry from the category and listing without removing it from the
            /// dictionary.
            /// </summary>
            internal bool delete = false;
            public int CompareTo(object obj)
            {
                if (obj is ClipboardData)
                    return this.expires.CompareTo((obj as ClipboardData).expires);

                return 0;
            }
        }

        #region IFlowEntityFactory implementation

        public string[] GetRootCategories(string flowId, string folderId)
        {

            // Returns null rather than an empty array when the current account has no visible
            // entry.
            if (ArrayUtilities.IsNotEmpty(clipboard
                .Where(v => v.Value.accountId == UserContextHolder.GetRootUserContext().GetAccount().AccountID && !v.Value.delete).ToArray()))
            {
                return new string[] { "[Clipboard]" };
            }

            return null;
        }

        public string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            return new string[0];
        }

        public FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            if (ArrayUtilities.IsNotEmpty(nodes) && nodes.FirstOrDefault() == "[Clipboard]")
            {
                ClipboardData[] rr = clipboard.Where(v => v.Value.accountId == UserContextHolder.GetRootUserContext().GetAccount().AccountID && !v.Value.delete)
                    .Select(v => v.Value).ToArray();

                // Sorting ascending by expires and then reversing puts the newest copy first:
                // copies made at 10:00 and 10:05 expire at 11:00 and 11:05, so the 10:05 copy is
                // listed as 01.
                if (rr.Length > 1)
                {
                    Array.Sort<ClipboardData>(rr);
                    Array.Reverse(rr);
                }

                int i = 1;

                List<FlowStepToolboxInformation> list = new List<FlowStepToolboxInformation>();

                foreach (var r in rr)
                {
                    //"(5 minutes ago)"
                    var timespan = DateTime.Now.Subtract(r.created);

                    // The counter is padded to two digits, so 1 becomes "01" and 12 stays "12". It
                    // is followed by the age text from DateUtilities.GetTimeSpanString and the
                    // entry name.
                    String name = i.ToString().PadLeft(2, '0') + " - [" + DateUtilities.GetTimeSpanString(timespan) + " ago] " + r.name;

                    // The "clipboard:" prefix plus the entry id forms the step id that CreateStep
                    // parses.
                    list.Add(new FlowStepToolboxInformation(name, new String[] { "[Clipboard]" }, "clipboard:" + r.id));
                    i++;
                }

                return list.ToArray();
            }
            
            return new FlowStepToolboxInformation[0];
        }

        public IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            if (ArrayUtilities.IsNotEmpty(nodes) && nodes.FirstOrDefault() == "[Clipboard]")
            {
                // The dictionary key is the text after the last colon; a GUID holds no colon, so
                // "clipboard:<guid>" yields the GUID.
                if (stepId.StartsWith("clipboard:"))
                {
                    //clipboard
                    String id = stepId.Split(':').Last();

                    ClipboardData r = null;
                    // An unknown id leaves r null, and the method falls through to return null.
                    clipboard.TryGetValue(id, out r);

                    if (r != null)
                    {
                        // If the data cannot be deserialized, the entry is flagged delete so it
                        // drops out of later listings, and the caller gets null.
                        try
                        {
                            object o = ObjectGraphSerializer.Deserialize<StepGraphSnippet>(r.data);
                            return o as StepGraphSnippet;
                        }
                        catch(Exception)
                        {
                            r.delete = true;
                            return null;
                        }
                    }
                }
            }

            return null;
        }



        /// <summary>
        /// Search, data-description, anchor and favorite lookups all return empty arrays, so
        /// clipboard entries show only when the category is browsed.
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
