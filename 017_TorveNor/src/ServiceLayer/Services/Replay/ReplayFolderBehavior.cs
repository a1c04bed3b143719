/*
 * Builds the action list for a replay folder, and starts or stops replay recordings from that
 * list. GetFolderActions keeps only the navigate and export actions it is offered. It then adds an
 * end-record action while a recording is running or starting, or three replay dialogs otherwise.
 * Each dialog edits a fresh parameter object seeded with a timestamped result name and the
 * folder's ID. On OK, the matching Start method opens one profiler session and launches one
 * playback per requested thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Email;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Profiler;

namespace TorveNor.ServiceLayer.Services.Replay
{
    class ReplayFolderBehavior : TorveNor.ServiceLayer.Utilities.SystemFolderBehavior
    {
		/// <summary>
		/// The list is rebuilt on each call from a filtered proposedActions. An offered action is
		/// kept only if it is a NavigateToFolderAction or its name contains "Export".
		/// </summary>
		public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
		{
			List<BaseActionType> actions = new List<BaseActionType>();
            actions.AddRange(proposedActions.Where(a => a is TorveNor.ServiceLayer.Actions.Common.NavigateToFolderAction));
            // string.Contains is ordinal and case-sensitive, so a name containing "export" in
            // lower case is not kept.
            actions.AddRange(proposedActions.Where(a => a.Name.Contains("Export")));

            // While a recording is active or about to start, only the end action is added, so no
            // replay can be launched from this folder in that state.
            if (ReplayService.IsRecording || ReplayService.IsStartingRecording)
            {
                actions.Add(new SimpleAction("End Record", "", new InvokeServiceMethod(EndRecord)));
            }
            else
            {
                
                // Each dialog gets its own parameter object built now, so the default name, e.g.
                // "Orders - <current time>", records when the list was built rather than when OK
                // is pressed. The folder ID becomes the object's id, which the Start method passes
                // on to playback.
                actions.Add(new EditObjectAction(typeof(ReplayParameters), "Replay Recording (no wait)", "", "Replay Parameters", new ReplayParameters(folder.ContainingFolderName + " - " + DateUtilities.Now().ToString(), folder.FolderID), null, this.StartNoWaitReplay)
                {
                    OkActionName = "REPLAY",
                    CancelActionName = null
                });

                actions.Add(new EditObjectAction(typeof(ReplayParameters), "Replay Recording (pre-recorded wait times)", "", "Replay Parameters", new ReplayParameters(folder.ContainingFolderName + " - " + DateUtilities.Now().ToString(), folder.FolderID), null, this.StartReplayWithPreRecordedTimes)
                {
                    OkActionName = "REPLAY",
                    CancelActionName = null
                });

                // This dialog uses the subclass, so the form also edits MinWaitTime and
                // MaxWaitTime, which StartReplayWithSpecifiedTimes reads.
                actions.Add(new EditObjectAction(typeof(ReplayParametersWithWait), "Replay Recording (specify wait times)", "", "Replay Parameters", new ReplayParametersWithWait(folder.ContainingFolderName + " - " + DateUtilities.Now().ToString(), folder.FolderID), null, this.StartReplayWithSpecifiedTimes)
                {
                    OkActionName = "REPLAY",
                    CancelActionName = null
                });
            }
			
			return actions.ToArray();
		}

        /// <summary>
        /// Runs on OK in the no-wait dialog, and obj is the edited ReplayParameters. With
        /// ResultName "Run" and Threads 3, it opens one session named "Run:3 Threads" and starts
        /// playbacks named Run0, Run1 and Run2. With Threads at zero or less, the session starts
        /// but no playback does.
        /// </summary>
        private void StartNoWaitReplay(AbstractUserContext usercontext, object obj)
        {
            ReplayParameters rp = (ReplayParameters)obj;

            ProfilerService.StartProfileSession(rp.ResultName + ":" + rp.Threads.ToString() + " Threads", (int)ProfilerDepth.All);
            for (int i = 0; i < rp.Threads; i++)
            {
                // Every playback runs under the root user context, not the usercontext passed in.
                ReplayService.Instance.PlaybackRecordingWithNoWaitTimes(UserContextHolder.GetRootUserContext(), rp.ResultName + i.ToString(), rp.id);
            }
        }

        /// <summary>
        /// Follows the same sequence as StartNoWaitReplay, but requests playback with the wait
        /// times captured in the recording.
        /// </summary>
        private void StartReplayWithPreRecordedTimes(AbstractUserContext usercontext, object obj)
        {
            ReplayParameters rp = (ReplayParameters)obj;

            ProfilerService.StartProfileSession(rp.ResultName + ":" + rp.Threads.ToString() + " Threads", (int)ProfilerDepth.All);
            for (int i = 0; i < rp.Threads; i++)
            {
                ReplayService.Instance.PlaybackRecordingWithRecordedWaitTimes(UserContextHolder.GetRootUserContext(), rp.ResultName + i.ToString(), rp.id);
            }
        }

        /// <summary>
        /// Follows the same sequence, passing each playback the dialog's min and max wait, which
        /// are both 250 unless edited.
        /// </summary>
        private void StartReplayWithSpecifiedTimes(AbstractUserContext usercontext, object obj)
        {
            ReplayParametersWithWait rp = (ReplayParametersWithWait)obj;

            ProfilerService.StartProfileSession(rp.ResultName + ":" + rp.Threads.ToString() + " Threads", (int)ProfilerDepth.All);
            for (int i = 0; i < rp.Threads; i++)
            {
                ReplayService.Instance.PlaybackRecordingWithArtificalWaitTimes(UserContextHolder.GetRootUserContext(), rp.ResultName + i.ToString(), rp.id, rp.MinWaitTime, rp.MaxWaitTime);
            }
        }

        /// <summary>
        /// Bound to the End Record action, it completes the recording under a newly created system
        /// user context, whatever the caller's context or entity id.
        /// </summary>
        private void EndRecord(TorveNor.ServiceLayer.Utilities.AbstractUserContext usercontext, String entityid)
        {
            ReplayService.Instance.CompleteRecord(new TorveNor.ServiceLayer.Utilities.SystemUserContext());
        }

        protected override string GetDefaultCacheConfigurationName()
        {
            return "Default.DefaultTimeCache";
        }
        /// <summary>
        /// Deleting is allowed for any folder ID.
        /// </summary>
        public override bool CanDeleteFolder(string folderID)
        {
            return true;
        }

	}

    public class ReplayParameters
    {
        string resultName;
        int threads = 1;
        /// <summary>
        /// Static, so every ReplayParameters instance reads and writes this one flag, and setting
        /// it in any dialog changes it for all.
        /// </summary>
        static bool breakUpResultsByStepNumber = false;
        /// <summary>
        /// Set only by the constructor here, where it receives the folder ID from GetFolderActions.
        /// </summary>
        internal string id;

        public ReplayParameters(string resultName, string id)
        {
            this.resultName = resultName;
            this.id = id;
        }

        [PropertyClassification(new string[] { "Parameters" }, 0)]
        public string ResultName
        {
            get { return this.resultName; }
            set { this.resultName = value; }
        }

        [PropertyClassification(new string[] { "Parameters" }, 1)]
        public int Threads
        {
            get { return this.threads; }
            set { this.threads = value; }
        }

        [PropertyClassification(new string[] { "Parameters" }, 2)]
        public bool BreakUpResultsByStepNumber
        {
            get { return ReplayParameters.breakUpResultsByStepNumber; }
            set { ReplayParameters.breakUpResultsByStepNumber = value; }
        }

        /// <summary>
        /// Lets other code read the shared flag without holding a ReplayParameters instance.
        /// </summary>
        [PropertyHidden]
        public static bool BreakUpByStepNumbers
        {
            get { return ReplayParameters.breakUpResultsByStepNumber; }
        }
    }

    public class ReplayParametersWithWait : ReplayParameters
    {
        /// <summary>
        /// Both default to 250, so an unedited dialog passes equal min and max.
        /// </summary>
        int minWaitTime = 250;
        int maxWaitTime = 250;

        public ReplayParametersWithWait(string resultName, string id)
            : base(resultName, id)
        {   
        }

        [PropertyClassification(new string[] { "Parameters" }, 3)]
        public int MinWaitTime
        {
            get { return this.minWaitTime; }
            set { this.minWaitTime = value; }
        }

        [PropertyClassification(new string[] { "Parameters" }, 4)]
        public int MaxWaitTime
        {
            get { return this.maxWaitTime; }
            set { this.maxWaitTime = value; }
        }
    }
}
