/*
 * Renames or moves a file on the remote server as a flow step, reading the source and destination
 * paths from two string inputs. Any exception thrown by the rename becomes an "Error" outcome
 * carrying the exception text instead of propagating. Otherwise the step reports "Moved".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using Rebex.Net;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.CoreSteps.SFtp
{
    [Writable, ValidationRules]
    [AutoRegisterStep("Move File by SFTP", "Integration", "FTP")]
    public class MoveFileBySFTP : BaseSFtpStep
    {
        private const string OUTCOME_MOVED_PATH = "Moved";

        private const string INPUT_REMOTE_TO_PATH_VAR_NAME = "Remote Destination File Path";
        private const string INPUT_REMOTE_FROM_PATH_VAR_NAME = "Remote Source File Path";
        
        /// <summary>
        /// "Error" is both the outcome name and the name of its one string data item, which holds
        /// the exception text.
        /// </summary>
        private const string ERROR = "Error";

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(ERROR, new DataDescription(new QuameVex(typeof(string)), ERROR)),
                    new OutcomeScenarioData(OUTCOME_MOVED_PATH)
                };
            }
        }

        protected override ResultData RunSFtpStep(Sftp sftpClient, StepStartData data)
        {
            // Both inputs are read by direct indexing, so each key must be present; unlike the
            // download step, no empty check is made.
            string fromPath = (string)data.Data[INPUT_REMOTE_FROM_PATH_VAR_NAME];
            string toPath = (string)data.Data[INPUT_REMOTE_TO_PATH_VAR_NAME];

            try
            {
                sftpClient.Rename(fromPath, toPath);
            }
            catch(Exception e)
            {
                // e.ToString() carries the exception type, message and stack trace into the
                // outcome data.
                return new ResultData(ERROR, new Dictionary<string, object> { { ERROR, e.ToString() } });
            }

            // Reached only when Rename returns without throwing.
            return new ResultData(OUTCOME_MOVED_PATH);

        }

        public override string StepName
        {
            get
            {
                return "Move File in SFTP Server";
            }
        }

        public override DataDescription[] InputData
        {
            get
            {
                // The destination is declared before the source, but values are looked up by name,
                // so this order does not affect RunSFtpStep.
                return base.InputData.Concat(new[]
                {
                    new DataDescription((QuameVex)typeof(string), INPUT_REMOTE_TO_PATH_VAR_NAME),
                    new DataDescription((QuameVex)typeof(string), INPUT_REMOTE_FROM_PATH_VAR_NAME)
                })
                .ToArray();
            }
        }
    }
}
