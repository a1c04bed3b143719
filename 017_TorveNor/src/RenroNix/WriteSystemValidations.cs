/*
 * Boot-time initializer that gathers the system validation issues and records them. Initialize
 * only queues a background job for the current time. That job writes the issues as JSON to a
 * time-stamped log file in the instance base directory, or writes 'No Issues' when there are none,
 * and adds one profiler detail for each issue.
 */
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities.SystemValidation;
using TorveNor.Utilities.Profiler;
using Newtonsoft.Json;
using System;
using System.IO;

namespace RenroNix
{
    public class WriteSystemValidations : IBootInitializable
    {
        public void Initialize()
        {
            ThreadJobService.AddToQueue(DateTime.Now, new DefaultThreadJob(new SimpleDelegate(() =>
            {
                SystemValidationIssue[] systemValidations = SystemValidationIssues.GetValidationIssues(false);
                // The stamp holds the day, month, year, hour, minute and second, so each file name
                // carries the time of its run.
                string ts = DateTime.Now.ToString("dd-MM-yyyy-hh-mm-ss");
                string systemIssueFilePath = Path.Combine(TorveNor.ServiceLayer.Settings.InstanceSettings.BaseDirectory, $"SystemVaidations.{ts}.log");
                // A null result is handled like an empty one and produces the 'No Issues' file.
                if (systemValidations != null && systemValidations.Length > 0)
                {
                    File.WriteAllText(systemIssueFilePath, JsonConvert.SerializeObject(systemValidations));
                    foreach (var item in systemValidations)
                    {
                        ProfilerService.AddDetail(ProfilerDetailType.Info, $"{item.Name} Type: {item.ValidationItemType} Detail: {item.Details}");
                    }
                }
                else
                {
                    File.WriteAllText(systemIssueFilePath, "No Issues");
                }
            })));
        }

        public int Ordinal { get { return 5000; } }

        public InitializableHost[] Environments { get { return new InitializableHost[] { InitializableHost.Unmanaged, InitializableHost.User, InitializableHost.Control }; } }

        public InitializablePhase Phase { get { return InitializablePhase.ApplicationBoot; } }

        public string Name { get { return "Write System Validations"; } }
    }
}
