/*
 * Per-page session state: the user, the URL, the folder shown, a base context id and a dictionary
 * of named page parameters. The scalar properties are marked [WritableValue]. The parameters are
 * written and read by hand through Save and Read as a DataPair array under the key
 * "PageParameters". GetPageVariable looks up a session by context id and reads FolderId or a
 * parameter from it.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [Writable]
    public class PageSession : IWritable
    {
        /// <summary>
        /// Unlike the other properties, this one is not marked [WritableValue].
        /// </summary>
        private string clientEventContext;
        public string ClientEventContext
        {
            get { return this.clientEventContext; }
            set { this.clientEventContext = value; }
        }

        private string userId;
        [WritableValue]
        public string UserId
        {
            get { return this.userId; }
            set { this.userId = value; }
        }

        private string url;
        [WritableValue]
        public string Url
        {
            get { return this.url; }
            set { this.url = value; }
        }

        private string folderId;
        [WritableValue]
        public string FolderId
        {
            get { return this.folderId; }
            set { this.folderId = value; }
        }

        private string baseContextId;
        [WritableValue]
        public string BaseContextId
        {
            get { return this.baseContextId; }
            set { this.baseContextId = value; }
        }

        /// <summary>
        /// There is no setter, so callers change the contents of the dictionary but never replace
        /// the instance.
        /// </summary>
        private Dictionary<string, object> parameters = new Dictionary<string, object>();
        public Dictionary<string, object> Parameters
        {
            get { return this.parameters; }
        }

        public void Read(ReadStream stream)
        {
            if (stream.ContainsValue("PageParameters"))
            {
                DataPair[] pageParams = stream.GetValue<DataPair[]>("PageParameters");
                // Read merges into the existing dictionary without clearing it. Keys missing from
                // the stream keep their current values, and a name repeated in the stream keeps
                // its last value.
                if (parameters == null)
                {
                    parameters = new Dictionary<string, object>();
                }
                if (pageParams == null)
                {
                    pageParams = new DataPair[0];
                }
                foreach (DataPair p in pageParams)
                {
                    // Pairs without a name are skipped.
                    if (! string.IsNullOrEmpty(p.Name))
                    {
                        parameters[p.Name] = p.OutputValue;
                    }
                }
            }
        }

        public void Save(WriteStream stream)
        {
            stream.Add("PageParameters", this.Parameters.ToDataPairArray());
        }
    }
}
