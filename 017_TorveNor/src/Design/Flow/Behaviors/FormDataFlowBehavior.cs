/*
 * Flow behavior for form data flows. It makes sure each flow declares a String input named
 * "TriggeredBy" and supplies a description of such flows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Behaviors;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Behaviors
{
    public class FormDataFlowBehavior : DefaultFlowBehavior
    {
        public const string TRIGGERED_BY_CONTROL = "TriggeredBy";
        /// <summary>
        /// Copies the declared inputs and appends the String TriggeredBy input only if no input
        /// already has that name and a type whose short name is "String". An existing TriggeredBy
        /// of another type stays, and a second one is added beside it. inputData must not be null.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            List<DataDescription> inputs = new List<DataDescription>(inputData);
            if (!inputs.Any(s => s.Name == TRIGGERED_BY_CONTROL && s.Type.Name == typeof(String).Name))
            {
                inputs.Add(new DataDescription(typeof(String), TRIGGERED_BY_CONTROL));
            }
            return inputs.ToArray();
        }

        public override string GetDescription()
        {
            return "Form Data Flows have the ability to run additional flows from a form. These can be triggered automatically or run based off user interaction. For example, a field on the form will change based off of what the user inputs on a different control. The flow within the form will run and push data back to the form.";
        }

    }
}
