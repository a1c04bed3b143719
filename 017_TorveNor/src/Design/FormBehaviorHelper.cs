/*
 * Builds the behaviour choices for form-related element kinds. Each is one BehaviorHelper call on
 * a base type, with exclusions that keep specialised form behaviours out of the broader lists.
 */
using TorveNor.ComponentData;
using TorveNor.Design.Flow;
using TorveNor.Design.Form.ComponentData.Composite.Behaviour;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design
{
    static class FormBehaviorHelper
    {
        internal static TypeDisplayItem[] MakeUserSettableFormBehaviorsList()
        {
            // The general form list drops end-form, background, user-defined and data-repeater
            // behaviours and their subclasses, which are offered under their own element types.
            return BehaviorHelper.MakeUserSettableBehaviorsList<IFormBehavior>(new System.Type[] 
            { 
                typeof(EndFormBehavior), 
                typeof(FormBackgroundBehavior), 
                typeof(UserDefinedFormBehavior), 
                typeof(DataRepeaterFormBehavior), 
            });
        }
        internal static TypeDisplayItem[] MakeUserSettableEndFormBehaviorsList()
        {
            return BehaviorHelper.MakeUserSettableBehaviorsList<EndFormBehavior>();
        }

        internal static TypeDisplayItem[] MakeUserSettableFormBackgroundBehaviorList()
        {
            return BehaviorHelper.MakeUserSettableBehaviorsList<FormBackgroundBehavior>();
        }
        internal static TypeDisplayItem[] MakeUserSettableUserControlBehaviorList()
        {
            // User controls exclude the data-repeater and composite-repeater types and their
            // subclasses.
            return BehaviorHelper.MakeUserSettableBehaviorsList<UserDefinedFormBehavior>(new System.Type[]
            {
                typeof(DataRepeaterFormBehavior),
                typeof(CompositeFormRepeaterFormBehaviour)
            });
        }

        internal static TypeDisplayItem[] MakeUserSettableDataRepeaterBehaviorList()
        {
            // The composite repeater type, and anything derived from it, is left out of the
            // data-repeater list and offered for SimpleFormRepeater instead.
            return BehaviorHelper.MakeUserSettableBehaviorsList<DataRepeaterFormBehavior>(new[]
            {
                typeof(CompositeFormRepeaterFormBehaviour)
            });
        }
        
        internal static TypeDisplayItem[] MakeUserSettableCompositeControlBehaviorList()
        {
            return BehaviorHelper.MakeUserSettableBehaviorsList<CompositeControlsFormBehavior>();
        }

        internal static TypeDisplayItem[] MakeUserSettableSimpleFormRepeaterFormBehaviourList()
        {
            return BehaviorHelper.MakeUserSettableBehaviorsList<CompositeFormRepeaterFormBehaviour>();
        }
    }
}
