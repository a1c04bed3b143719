/*
 * Records a per-thread tree of rule runs and writes it to audit history when the capture ends.
 * StartCapture creates the thread's capture. Each StartRuleCapture/EndRuleCapture pair pushes and
 * pops a CaptureDetails node: a rule started while another is open becomes its child and links
 * back through Parent. AddPhrase attaches phrase data to the innermost open rule. EndCapture walks
 * each top-level tree, storing one RuleAuditHistory row per rule, with each child pointing at its
 * parent's row Id, plus phrase rows when phrase capture is on, and then clears the thread's state.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace TorveNor.Design.Flow
{
    public class RuleAuditCapture
    {
        /// <summary>
        /// Thread-static, so each thread sees only its own capture; StartCapture, the rule calls
        /// and EndCapture must all run on the same thread.
        /// </summary>
        [ThreadStatic]
        public static RuleAuditCapture CurrentCapture;

        /// <summary>
        /// One rule run, and a node in the capture tree whose children are the rules started while
        /// it was open.
        /// </summary>
        public class CaptureDetails
        {
            public CaptureDetails Parent { get; set; }
            private List<CaptureDetails> sub;
            /// <summary>
            /// Returns a fresh array, or an empty array when no child was ever added, so callers
            /// can iterate without a null check.
            /// </summary>
            public CaptureDetails[] SubDetails => this.sub?.ToArray() ?? new CaptureDetails[0];

            public void AddSub(CaptureDetails details)
            {
                if (this.sub == null) this.sub = new List<CaptureDetails>();
                // Setting Parent here is what lets EndRuleCapture step back up to this node once
                // the child ends.
                details.Parent = this;
                this.sub.Add(details);
            }

            public string RuleId { get; set; }
            public string RuleName { get; set; }
            public string RunDetailsHtml { get; set; }
            public string RunDetailsText { get; set; }
            public string RuleType { get; set; }
            private List<PhraseData> phrases;
            public PhraseData[] Phrases => this.phrases?.ToArray() ?? new PhraseData[0];

            public TimeSpan TimeTaken { get; set; }
            public DataPair[] StartData { get; set; }
            public object Result { get; set; }

            /// <summary>
            /// Phrases are collected whether or not the capture's CapturePhrases flag is set; that
            /// flag is only checked when saving.
            /// </summary>
            public void AddCapturePhrase(PhraseData phrase)
            {
                if (this.phrases == null) this.phrases = new List<PhraseData>();
                phrases.Add(phrase);
            }
        }

        /// <summary>
        /// Holder for one evaluated phrase, copied field for field into a RuleAuditPhraseHistory
        /// row at save time.
        /// </summary>
        public class PhraseData
        {
            public PhraseData(){}

            public PhraseData(string ruleStepId, bool phraseResult, string phraseRuleText, string phraseRuleValueText, string phraseRuleValueTextHtml, string anchorVariableName, string anchorVariableData, string verbName, string valueInfo, string valueData)
            {
                this.ruleStepId = ruleStepId;
                this.phraseResult = phraseResult;
                this.phraseRuleText = phraseRuleText;
                this.phraseRuleValueText = phraseRuleValueText;
                this.phraseRuleValueTextHTML = phraseRuleValueTextHtml;
                this.anchorVariableName = anchorVariableName;
                this._anchorVariableData = anchorVariableData;
                this.verbName = verbName;
                this._valueInfo = valueInfo;
                this._valueData = valueData;
            }

            private string ruleStepId;
            private bool phraseResult;
            private string phraseRuleText;
            private string phraseRuleValueText;
            private string phraseRuleValueTextHTML;
            private string anchorVariableName;
            private string _anchorVariableData;
            private string verbName;
            private string _valueInfo;
            private string _valueData;

            public string RuleStepId
            {
                get => this.ruleStepId;
                set => this.ruleStepId = value;
            }
            public bool PhraseResult
            {
                get => this.phraseResult;
                set => this.phraseResult = value;
            }
            public string PhraseRuleText
            {
                get => this.phraseRuleText;
                set => this.phraseRuleText = value;
            }
            public string PhraseRuleValueText
            {
                get => this.phraseRuleValueText;
                set => this.phraseRuleValueText = value;
            }
            public string PhraseRuleValueTextHtml
            {
                get => this.phraseRuleValueTextHTML;
                set => this.phraseRuleValueTextHTML = value;
            }
            public string AnchorVariableName
            {
                get => this.anchorVariableName;
                set => this.anchorVariableName = value;
            }
            public string AnchorVariableData
            {
                get => this._anchorVariableData;
                set => this._anchorVariableData = value;
            }
            public string VerbName
            {
                get => this.verbName;
                set => this.verbName = value;
            }
            public string ValueInfo
            {
                get => this._valueInfo;
                set => this._valueInfo = value;
            }
            public string ValueData
            {
                get => this._valueData;
                set => this._valueData = value;
            }
        }

        /// <summary>
        /// The innermost rule currently open on this thread, or null when none is open; it acts as
        /// the top of the nesting stack.
        /// </summary>
        [ThreadStatic]
        public static CaptureDetails CurrentCaptureDetails;

        /// <summary>
        /// Saves one node and then its children recursively, depth first. Each child receives this
        /// node's new row Id as its ParentAuditId, while top-level nodes are passed null. Audit id,
        /// name and folder come from the capture, and the rule fields come from the node.
        /// </summary>
        private void SaveCap(string parentId, CaptureDetails capDetails)
        {
            // save this one
            RuleAuditHistory ruleAuditRow = new RuleAuditHistory {Id = SequentialGuid.NewGuid().ToString()};
            ruleAuditRow.AuditId = this.AuditId;
            ruleAuditRow.AuditName = this.AuditName;
            ruleAuditRow.EntityFolderId = this.AuditFolderId;
            ruleAuditRow.RuleId = capDetails.RuleId;
            ruleAuditRow.RuleName = capDetails.RuleName;
            ruleAuditRow.RuleText = capDetails.RunDetailsHtml;
            ruleAuditRow.RulePlainText = capDetails.RunDetailsText;

            // The result is flattened to text: null becomes the literal string "null"; a DataPair
            // array is written as JSON, once with the flag true for ResultData and once with false
            // for the plain-text column; anything else uses ToString for both.
            if (capDetails.Result == null)
            {
                ruleAuditRow.ResultData = "null";
                ruleAuditRow.ResultDataPlainText = "null";
            }
            else if(capDetails.Result is DataPair[])
            {
                ruleAuditRow.ResultData = StringUtils.WriteToJSON(capDetails.Result as DataPair[], true);
                ruleAuditRow.ResultDataPlainText = StringUtils.WriteToJSON(capDetails.Result as DataPair[], false);
            }
            else
            {
                ruleAuditRow.ResultData = capDetails.Result.ToString();
                ruleAuditRow.ResultDataPlainText = capDetails.Result.ToString();
            }
                
            ruleAuditRow.ParentAuditId = parentId;

            // Under the unit-test controller the row is stored at once; otherwise it is handed to
            // the ORM's AutoBatchInsert with a one-second interval.
            if (UnitTestController.IsRunningTest)
            {
                ruleAuditRow.Store();
            }
            else
            {
                this.ruleOrm.AutoBatchInsert(ruleAuditRow, TimeSpan.FromSeconds(1));
            }

            // Phrase rows are written only when CapturePhrases was set at StartCapture. Each row
            // repeats the capture's audit fields and the rule's id and name alongside the phrase
            // data.
            if (this.CapturePhrases)
            {
                foreach (PhraseData phrase in capDetails.Phrases)
                {
                    RuleAuditPhraseHistory phraseRow = new RuleAuditPhraseHistory
                    {
                        EntityFolderId = this.AuditFolderId,
                        AuditId = this.AuditId,
                        AuditName = this.AuditName,
                        RuleId = capDetails.RuleId,
                        RuleName = capDetails.RuleName,

                        RuleStepId = phrase.RuleStepId,
                        PhraseResult = phrase.PhraseResult,
                        PhraseRuleText = phrase.PhraseRuleText,
                        PhraseRuleValueText = phrase.PhraseRuleValueText,
                        PhraseRuleValueTextHtml = phrase.PhraseRuleValueTextHtml,
                        AnchorVariableName = phrase.AnchorVariableName,
                        AnchorVariableData = phrase.AnchorVariableData,
                        VerbName = phrase.VerbName,
                        ValueInfo = phrase.ValueInfo,
                        ValueData = phrase.ValueData
                    };

                    if (UnitTestController.IsRunningTest)
                    {
                        phraseRow.Store();
                    }
                    else
                    {
                        this.phraseOrm.AutoBatchInsert(phraseRow, TimeSpan.FromSeconds(1));
                    }
                }
            }

            // save all subs
            foreach (CaptureDetails subDetails in capDetails.SubDetails)
            {
                // The row Id generated above becomes the child's parent link, which is why the
                // parent row is built before recursing.
                this.SaveCap(ruleAuditRow.Id, subDetails);
            }
        }
        /// <summary>
        /// Each capture holds its own ORM instances, used for the inserts made outside tests.
        /// </summary>
        private ORM<RuleAuditHistory> ruleOrm = new ORM<RuleAuditHistory>();
        private ORM<RuleAuditPhraseHistory> phraseOrm = new ORM<RuleAuditPhraseHistory>();

        public string AuditId { get; set; }
        public string AuditFolderId { get; set; }
        public string AuditName { get; set; }
        public bool CapturePhrases { get; set; }

        public static void StartCapture(string auditId, string name, string folderId, bool phraseCapture)
        {
            CurrentCapture = new RuleAuditCapture
            {
                AuditFolderId = folderId,
                AuditId = auditId,
                AuditName = name,
                CapturePhrases = phraseCapture
                                 
            };
        }

        /// <summary>
        /// Saves everything recorded, then clears both thread-static fields so the thread starts
        /// clean. A prior StartCapture on this thread is required, since CurrentCapture is
        /// dereferenced.
        /// </summary>
        public static void EndCapture()
        {
            CurrentCapture.DoEndCapture();
            CurrentCapture = null;
            CurrentCaptureDetails = null;
        }

        /// <summary>
        /// Only top-level rule runs are kept here; nested runs are reached through each node's
        /// SubDetails.
        /// </summary>
        private List<CaptureDetails> AllCaptureDetails = new List<CaptureDetails>();

        private void DoEndCapture()
        {
            foreach (CaptureDetails details in this.AllCaptureDetails)
            {
                this.SaveCap(null, details);
            }
        }

        /// <summary>
        /// Example: A starts with nothing open, so it becomes a top-level entry and the current
        /// node. B then starts inside A, so it becomes A's child and the current node. When B ends,
        /// the current node returns to A.
        /// </summary>
        public static void StartRuleCapture(string ruleId, string ruleName, string ruleType, DataPair[] data)
        {
            CaptureDetails details = new CaptureDetails();
            details.RuleId = ruleId;
            details.RuleType = ruleType;
            details.StartData = data;
            details.RuleName = ruleName;
            // find the right spot for it
            if (CurrentCaptureDetails != null)
            {
                CurrentCaptureDetails.AddSub(details);
                CurrentCaptureDetails = details;
            }
            else
            {
                CurrentCaptureDetails = details;
                // This branch needs CurrentCapture to be set, so StartCapture must come first on
                // this thread.
                CurrentCapture.AllCaptureDetails.Add(details);
            }
        }

        public static void EndRuleCapture(string ruleId, string detailsHtml, string detailsText, object ruleResult, TimeSpan timeTaken)
        {
            // Ends must mirror starts in reverse order: ending when no rule is open, or for a rule
            // other than the innermost one, throws instead of recording.
            if (CurrentCaptureDetails == null) 
                throw new LoggedException("Current capture details are null");
            if (CurrentCaptureDetails.RuleId != ruleId)
                throw new LoggedException("Current capture is for a different rule");

            CurrentCaptureDetails.RunDetailsHtml = detailsHtml;
            CurrentCaptureDetails.RunDetailsText = detailsText;
            CurrentCaptureDetails.TimeTaken = timeTaken;
            CurrentCaptureDetails.Result = ruleResult;
            // At a top-level rule the current details go back to null, so a following top-level
            // rule is added as a new top-level entry rather than as its child.
            CurrentCaptureDetails = CurrentCaptureDetails.Parent;
        }

        public static void AddPhrase(PhraseData phrase)
        {
            // Ignored when no rule is open on this thread, so phrases outside a rule run are
            // dropped.
            CurrentCaptureDetails?.AddCapturePhrase(phrase);
        }
    }
}
