/*
 * Downloads a file from a URL to a local path and reports either the saved file's size or an error
 * message. Run builds a new WebClient for each call, clears its proxy when the
 * DoNotUseDefaultProxy setting is on, downloads, then reads the length of the written file. Any
 * exception along the way is caught and returned on the Error path, so Run itself does not throw.
 */
using System;
using System.Net;
using System.IO;
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities;


namespace TorveNor.Design.Flow.CoreSteps.Http
{
    [Writable]
    [ShapeImageAndColorProvider(null, @"flow step images|integrations.svg")]
    [AutoRegisterStep("Download File to Path", "Integration", "HTTP")]
    public class DownloadFileStep : ISyncStep, IDataConsumer, IDataProducer
    {
        #region Constants
        /// <summary>
        /// Path and data names; Run reads and returns data only under these keys, so they must
        /// match InputData and OutcomeScenarios.
        /// </summary>
        private const string PATH_SUCCESS = "Success";
        private const string PATH_ERROR = "Error";
        private const string URL_INPUT = "File URL";
        private const string PATH_INPUT = "Local Destination Path";
        private const string FILE_SIZE_OUTPUT = "File Size";
        private const string ERROR_MESSAGE_OUTPUT = "Error Message";
        #endregion

        /// <summary>
        /// Persisted backing field for the setting; when true, Run sets the WebClient proxy to null
        /// so the request connects directly instead of through the default proxy.
        /// </summary>
        [WritableValue]
        private bool donotUseDefaultProxy;

        [PropertyClassification(11, "Do Not Use Default Proxy", "Settings")]
        public bool DoNotUseDefaultProxy
        {
            get { return donotUseDefaultProxy; }
            set { donotUseDefaultProxy = value; }
        }

        public DataDescription[] InputData
        {
            get
            {
                return new[]
                {
                    new DataDescription(typeof(string), URL_INPUT),
                    new DataDescription(typeof(string), PATH_INPUT)
                };
            }
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new[]
                {
                    new OutcomeScenarioData(PATH_SUCCESS,  new DataDescription(typeof(int), FILE_SIZE_OUTPUT)),
                    new OutcomeScenarioData(PATH_ERROR, new DataDescription(typeof(string), ERROR_MESSAGE_OUTPUT )),
                };
            }
        }

        public ResultData Run(StepStartData data)
        {
            try
            {
                // The client is disposed at the end of this block, before the file's length is
                // read.
                using (WebClient webClient = new WebClient())
                {
                    if (donotUseDefaultProxy)
                    {
                        webClient.Proxy = null;
                    }
                    // Inputs are read with the indexer, so a missing key throws
                    // KeyNotFoundException, which the catch below turns into the Error path.
                    webClient.DownloadFile(data.Data[URL_INPUT] as string, data.Data[PATH_INPUT] as string);
                }

                // The same path string locates the downloaded file; a file larger than
                // int.MaxValue bytes makes the Convert.ToInt32 call below throw OverflowException,
                // which also ends on Error.
                FileInfo info = new FileInfo(data.Data[PATH_INPUT] as string);

                // FileInfo.Length is a long and is converted to the declared int output type.
                return new ResultData(PATH_SUCCESS, new KeyValuePair<string, object>(FILE_SIZE_OUTPUT, Convert.ToInt32(info.Length)));
            }
            catch (Exception e)
            {
                string message = e.Message;
                // Only one level of inner exception is added, on an indented line after the outer
                // message.
                if (e.InnerException != null)
                {
                    message = message + "\r\n  Inner exception:\r\n  " + e.InnerException.Message;
                }

                return new ResultData(PATH_ERROR, 
                    new KeyValuePair<string, object>(ERROR_MESSAGE_OUTPUT, message ));
            }
        }
    }
}
