/*
 * Designer behavior for a text merge: whether inputs are shown, a hook that takes the merge on
 * create, and extra actions for an element registration and merge.
 */
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Text
{
    public interface ITextMergeBehavior : IDesignerBehavior
    {
        bool ShowInputs();

        void OnCreate(AbstractTextMerge merge);

        BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, AbstractTextMerge textMerge);
    }
}
