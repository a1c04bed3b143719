/*
 * Supplies designer defaults for text merge behaviors. The base type is named "Text Merge" and
 * sorts first, and it shows inputs, is user-settable and adds no actions. Subclasses are named
 * from their type name and sort at 50. The fixed-input variant hides inputs and is not
 * user-settable.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;

namespace TorveNor.Design.Text
{
    public class DefaultTextMergeBehavior : ITextMergeBehavior, Flow.IDesignerBehavior
    {
        public virtual string Name
        {
            get
            {
                // A subclass's display name comes from its own type name, split by
                // StringUtils.SplitCamelCaseString.
                return GetType() == typeof(DefaultTextMergeBehavior) ? "Text Merge" : StringUtils.SplitCamelCaseString(GetType().Name, false);
            }
        }

        public virtual string BaseEntityName
        {
            get
            {
                return Name;
            }
        }

        public virtual bool IsUserSettable
        {
            get
            {
                return true;
            }
        }

        public virtual bool ShowInputs()
        {
            return true;
        }

        public string CreateGalleryImage
        {
            get { return "behavior icons|textmerge.svg"; }
        }

        public string Category
        {
            get { return "Default"; }
        }

        public virtual int DisplayOrder
        {
            get
            {
                // The base type sorts at 0. Any subclass that does not override this sorts at 50.
                return GetType() == typeof(DefaultTextMergeBehavior) ? 0 : 50;
            }
        }

        public virtual void OnCreate(AbstractTextMerge merge)
        {
        }

        public virtual BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, AbstractTextMerge textMerge)
        {
            return new BaseActionType[] { };
        }

        public string GetDescription()
        {
            return "";
        }
    }

    /// <summary>
    /// Both overrides turn off what the base turns on: inputs are hidden and the merge is not
    /// user-settable.
    /// </summary>
    public class DefaultTextMergeWithFixedInputDataBehavior : DefaultTextMergeBehavior
    {
        public override bool ShowInputs()
        {
            return false;
        }

        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }
    }

}
