/*
 * Base for form rule handlers, where subclasses declare their Inputs, the RulesToRun and how
 * ProcessResults handles returned values. Each instance carries a fixed Id, a State, an Error text
 * and a protected result array for subclasses. RuleRunStarted clears result and puts the handler
 * into Waiting. GetInputData turns a form's raw name/value data into one DataPair per declared
 * input, choosing the lookup by the input's type.
 */
using System;
using System.Collections.Generic;
using NorbeTix.UI.Forms;
using TorveNor.ServiceLayer.Services.ContextData;

namespace ZalvoVia.Mvc.Host.Helpers.Silverdark.Designers.Forms.Runtime
{
    public abstract class BaseFormRuleHandler : IFormRuleHandler
    {
        /// <summary>
        /// Generated once per instance, so Id is unique to each handler object and never changes.
        /// </summary>
        private string id = Guid.NewGuid().ToString();


        public string Id
        {
            get
            {
                return this.id;
            }
        }

        public abstract FormCustomRuleInput[] Inputs { get; }

        public FormRuleHandlerState State { get; set; }

        /// <summary>
        /// Cleared by RuleRunStarted so values from an earlier run are not carried over.
        /// </summary>
        protected DataPair[] result = null;


        /// <summary>
        /// Overrides that skip the base call leave result and State from the previous run.
        /// </summary>
        public virtual void RuleRunStarted()
        {
            this.result = null;
            this.State = FormRuleHandlerState.Waiting;
        }

        public string Error { get; set; }

        public abstract string[] RulesToRun { get;  }

        public abstract void ProcessResults(string flowTrackingId, string ruleId, DataPair[] results);

        /// <summary>
        /// Defaults to true; subclasses may override to report non-blocking.
        /// </summary>
        public virtual bool IsBlocking
        {
            get
            {
                return true;
            }
        }



        /// <summary>
        /// Returns pairs in the same order as inputs; null inputs give an empty array. rawData is
        /// read for every input type listed here, so it must not be null then.
        /// </summary>
        internal static DataPair[] GetInputData(IDictionary<string, object> rawData, FormCustomRuleInput[] inputs)
        {
            List<DataPair> result = new List<DataPair>();

            if (inputs != null)
            {
                foreach (FormCustomRuleInput input in inputs)
                {
                    DataPair pair = null;

                    // Component inputs look up FormDataName and Form inputs look up FormInputName;
                    // both need a non-blank name that exists in rawData.
                    if (input.InputType == FormCustomRuleInputType.Component)
                    {
                        if (!string.IsNullOrWhiteSpace(input.FormDataName) && rawData.ContainsKey(input.FormDataName))
                        {
                            pair = new DataPair { Name = input.IName, OutputValue = rawData[input.FormDataName] };
                        }
                    }
                    else if(input.InputType == FormCustomRuleInputType.Form)
                    {
                        if(!string.IsNullOrWhiteSpace(input.FormInputName) && rawData.ContainsKey(input.FormInputName))
                        {
                            pair = new DataPair { Name = input.IName, OutputValue = rawData[input.FormInputName] };
                        }
                    }
                    else if (input.InputType == FormCustomRuleInputType.PrimaryButton)
                    {
                        if (rawData.ContainsKey("___postbackButtons"))
                        {
                            // A value under the buttons key that is not a string array is treated
                            // as no buttons.
                            string[] postedButtons = rawData["___postbackButtons"] as string[] ?? new string[0];
                            // Takes the last posted button, e.g. ["Save","Submit"] gives "Submit";
                            // an empty list gives an empty string.
                            pair = new DataPair { Name = input.IName, OutputValue = postedButtons.Length == 0 ? string.Empty : postedButtons[postedButtons.Length - 1] };
                        }
                    }
                    else if (input.InputType == FormCustomRuleInputType.Buttons)
                    {
                        if (rawData.ContainsKey("___postbackButtons"))
                        {
                            string[] postedButtons = rawData["___postbackButtons"] as string[] ?? new string[0];
                            // Buttons inputs receive the whole posted array rather than a single
                            // name.
                            pair = new DataPair { Name = input.IName, OutputValue = postedButtons ?? new string[0] };
                        }
                    }

                    if (pair == null) pair = new DataPair { Name = input.IName }; // if we don't get any data out, we'll still list the variable at run-start, and run the rule, but it will always have a null value

                    result.Add(pair);
                }
            }

            return result.ToArray();
        } 
    }
}
