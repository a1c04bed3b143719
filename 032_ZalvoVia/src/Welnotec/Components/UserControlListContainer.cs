/*
 * User-defined control container that holds a list of source form ids instead of a single FormId,
 * and hides FormId and IsReadOnly from the grid. It builds outcome scenarios from the required and
 * optional output names, each carrying one object-typed entry for DataName. The only event it
 * reports is ValueChanged.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Form;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Utilities;

namespace Welnotec.Components
{
    public class UserControlListContainer : UserDefinedControlBase, ISilverFormEventsProvider, IFormComponent
    {
        [PropertyHidden()]
        public override string FormId
        {
            get;
            set;
        }

        UserControlIdWrapper[] formIds;
        [WritableValue]
        [PropertyClassification(1, "Sources", new string[] { "Common Properties" })]
        public UserControlIdWrapper[] FormIds
        {
            get
            {
                return formIds;
            }
            set
            {
                // The array is stored as given; null is allowed and not replaced.
                formIds = value;
                OnPropertyChanged("FormIds");
            }
        }

        [PropertyHidden()]
        public override bool IsReadOnly
        {
            get;
            set;
        }

        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                List<OutcomeScenarioData> newScenarios = new List<OutcomeScenarioData>();
                // An empty or null dataName yields no scenarios, whatever outputs are listed.
                if (string.IsNullOrEmpty(dataName))
                    return newScenarios.ToArray();
                DecisionsType defaultType = new QuameVex(typeof(object));
                // Required outputs come first, then optional ones; the two differ only in the
                // fourth DataDescription argument (false, then true). For example, Required
                // {"Done"} and Optional {"Cancel"} give two scenarios, Done then Cancel.
                foreach (string itemRequired in RequiredOnOutputs ?? new string[0])
                {
                    newScenarios.Add(new OutcomeScenarioData(itemRequired, new DataDescription[] {
                                new DataDescription(defaultType, DataName, true, false, false) }));
                }
                foreach (string itemOptional in OptionalOnOutputs ?? new string[0])
                {
                    newScenarios.Add(new OutcomeScenarioData(itemOptional, new DataDescription[] {
                               new DataDescription(defaultType, DataName, true, true, false) }));
                }
                return newScenarios.ToArray();
            }
        }

        public SilverFormEvent[] ProvidedEvents
        {
            get
            {
                // A new array is built on each read, holding only ValueChanged.
                return new SilverFormEvent[] {
                    SilverFormEvents.ValueChanged
                };
            }
        }

    }

}
