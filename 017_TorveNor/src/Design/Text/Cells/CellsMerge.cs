/*
 * Produces the HTML output of a table-template merge by posting to a web handler, and builds the
 * template-plus-data result that this handler works from. DoHTMLMerge registers the incoming data
 * under a new context id. It then posts that id, this merge's Id and the current session id to the
 * handler URL and returns the response body as the merged HTML. DoMerge builds the other half: it
 * keeps from the inputs only the data fields the template references and returns them with the
 * template. GetHtmlOutputUrl puts the same three values into a GET query string instead of a POST
 * body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Session;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Portal;

using Dec = TorveNor;

using System.Net;
using System.Web;
using System.IO;

using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;

using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

using TorveNor.Design.ConfigurationStorage.Attributes;

using TorveNor.Design;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;

namespace TorveNor.Design.Text.Cells
{
    public class CellsMerge : AbstractTextMerge
    {
		private const string MERGE_HTML_ACTION_URL = "Page/GetCellsMergeOutput";

        /// <summary>
        /// Holds the table template whose data fields DoMerge resolves.
        /// </summary>
        [WritableValue]
        private TableTemplate cellTemplate;

        public CellsMerge() { }

        public CellsMerge(Type behaviorType) : base(behaviorType) { }

        [PropertyHidden]
        public TableTemplate CellTemplate
        {
            get { return cellTemplate; }
            set 
            { 
                // The change notification is raised only when the new value differs by !=, so
                // assigning the same template again sends nothing.
                if(cellTemplate != value)
                {
                    cellTemplate = value;
                    OnPropertyChanged("CellTemplate");
                }
            }
        }
        public override string DoHTMLMerge(DataPair[] data)
        {
            // The data is registered first because the handler receives only the returned context
            // id, not the data itself.
            string contextId = TextMergeEditService.Instance.RegisterContextProviderForInputsWithData(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), this.Id, data);
            
            string url = GetMVCHandlerUrl();
            string postData = BuildPostData(SessionService.GetInstance().GetSessionForUserContext(UserContextHolder.GetCurrent()), this.Id, contextId);
            return GetResponseFromUrl(url, postData);
        }
		internal CellsMergeResult DoMerge(DataPair[] inputs)
		{
			CellsMergeResult result = new CellsMergeResult();

            List<DataPair> dataPairs = new List<DataPair>();
            // Each field named in the template is looked up. Fields that cannot be resolved, or
            // that resolve to null, are left out, so the result can hold fewer pairs than the
            // template has fields.
            foreach (string dataField in TableTemplate.GetDataFields(CellTemplate))
            {
                object val;
                if (TryToGetDataFieldValue(inputs, dataField, out val, true))
                {
                    if (val != null)
                    dataPairs.Add(new DataPair(dataField, val));
                }
            }

			result.Template = TableTemplate.CloneTemplate(CellTemplate);
			result.Data = dataPairs.ToArray();
			return result;
		}

		internal static string GetHtmlOutputUrl(AbstractUserContext userContext, string cellsMergeId, string inputsContextId)
		{
			string sessionId = SessionService.GetInstance().GetSessionForUserContext(UserContextHolder.GetCurrent());
			// Uses the same three values as the POST body, appended as a query, e.g. base +
			// "Page/GetCellsMergeOutput?cellsMergeId=...&inputsContextId=...&sessionId=...". The
			// session id comes from the current user context holder.
			return GetMVCHandlerUrl() + '?' + BuildPostData(sessionId, cellsMergeId, inputsContextId);
		}

		private static string GetMVCHandlerUrl()
		{
			return PortalHelper.GetMVCBaseUrl() + MERGE_HTML_ACTION_URL;
		}

		private static string BuildPostData(string sessionId, string cellsMergeId, string inputsContextId)
		{
			return string.Format("cellsMergeId={0}&inputsContextId={1}&sessionId={2}",
				HttpUtility.HtmlEncode(cellsMergeId),
				HttpUtility.HtmlEncode(inputsContextId),
				HttpUtility.HtmlEncode(sessionId));
		}
		
		private string GetResponseFromUrl(string url, string postData)
        {
            string responseStr = string.Empty;
            try
            {
                // The body is sent as UTF-8, and ContentLength must equal its byte count before
                // the request stream is opened.
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);

                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = byteArray.Length;

                using (Stream dataStream = request.GetRequestStream())
                {
                    dataStream.Write(byteArray, 0, byteArray.Length);
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    Stream stream = response.GetResponseStream();
                    // If there is no response stream, the result stays the empty string.
                    if (stream != null)
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            responseStr = reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while sending or reading is rethrown as a LoggedException that names
                // the handler action and keeps the original exception as the inner exception.
                throw new LoggedException("Error occured reading the response from MVC handler: " + MERGE_HTML_ACTION_URL, ex);
            }

            return responseStr;
        }
    }
}
