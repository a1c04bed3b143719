/*
 * Trims a data producer's RequiredOnOutputs and OptionalOnOutputs to the outbound scenario names
 * of the form it sits on, so outputs the form no longer has are dropped.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor;
using TorveNor.ComponentData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Components
{
    public static class FormDataProducerHelpers
    {
        public static void RefreshOutcomePath(ISilverFormDataProducer silverFormDataProducer)
        {
            var form = (silverFormDataProducer as IFormComponent)?.Surface as FormSurface;
            var outboundScenarios = (form)?.OutboundScenarioNames;

            // With no form surface or no outbound scenarios, both lists are left as they are
            // rather than emptied.
            if(outboundScenarios == null ||
                outboundScenarios.Length == 0)
            {
                return;
            }

            var required = silverFormDataProducer.RequiredOnOutputs;
            var optional = silverFormDataProducer.OptionalOnOutputs;

            if (required != null)
            {
                // Removal happens on a copy while the original array is enumerated, so the
                // collection being iterated never changes. Example: required {A, X, X} with
                // scenarios {A, B} becomes {A}, since each visit to X removes one copy.
                var requiredList = new List<string>(required);
                foreach (var item in required)
                {
                    if (!outboundScenarios.Contains(item))
                    {
                        requiredList.Remove(item);
                    }
                }

                // Assigned even when nothing was removed, so the property receives a new array
                // whenever the list was non-null.
                silverFormDataProducer.RequiredOnOutputs = requiredList.ToArray();
            }

            // The same pruning is applied to optional outputs; a null list stays null.
            if (optional != null)
            {
                var optionalList = new List<string>(optional);
                foreach (var item in optional)
                {
                    if (!outboundScenarios.Contains(item))
                    {
                        optionalList.Remove(item);
                    }
                }

                silverFormDataProducer.OptionalOnOutputs = optionalList.ToArray();
            }
        }
    }
}
