/*
 * Reports a single validation issue, tagged as an SMTP issue, whenever the mail settings enable
 * bypassing the SMTP server, and reports nothing otherwise. The setting is read through
 * Settings.GetSettings() on each GetIssues call, and an empty list rather than null comes back
 * when the option is off.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Utilities.SystemValidation;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public class ByPassSMTPServerSystemValidationIssue : ISystemValidationSource
    {
        public IEnumerable<SystemValidationIssue> GetIssues()
        {
            List<SystemValidationIssue> issueList = new List<SystemValidationIssue>();

            bool byPass = Settings.GetSettings().Mail.ByPassSmtpServer;
            if (byPass)
            {
                issueList.Add(new SystemValidationIssue
                {
                    Id = new Guid().ToString(),
                    Name = "ByPassSMTPServer Enabled",
                    Details =
                        "Using ByPassSMTPServer is unreliable for sending emails and is not recommended for a production environment.",
                    ValidationItemType = "SMTP Issue"
                });
            }

            return issueList;
        }
    }
}
