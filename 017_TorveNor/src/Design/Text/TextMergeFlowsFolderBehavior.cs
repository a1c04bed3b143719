/*
 * Folder behavior for the text merge flows project folder. It takes everything from
 * DesignerProjectFolder except CanBeSetByUser, which it overrides.
 */
using TorveNor.Design.ConfigurationStorage;

namespace TorveNor.Design.Text
{
    public class TextMergeFlowsFolderBehavior : DesignerProjectFolder
    {
        //--------------------------------------------------------------------------------------------------------------
        //-------------------------------Constructors-------------------------------------------------------------------
        public TextMergeFlowsFolderBehavior()
        {
        }

        //--------------------------------------------------------------------------------------------------------------
        //-------------------------------Methodes-----------------------------------------------------------------------
        public override bool CanBeSetByUser()
        {
            // Always false for this type, whatever the base class returns; subclasses can override
            // it again.
            return false;
        }

        //--------------------------------------------------------------------------------------------------------------
    }
}
