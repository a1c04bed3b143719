/*
 * Persisted settings attached to an ElementRegistration, saying which description field its flow
 * or text merge generates and when. They are stored in their own ORM table and cannot be set by
 * users as an extension type. DescriptionGenerationHelper reads ForField to choose a registration.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.EntityActions
{
    [Writable()]
    [ORMEntity("entity_description_gen")]
    [ExtensionForType(typeof(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementRegistration))]
    public class DescriptionGeneratorExtensionData : AbstractEntityExtensionData
    {
        public override bool IsUserSettable => false;

        [WritableValue]
        [ORMField]
        bool onSave = false;

        [WritableValue]
        [ORMField]
        bool everyTime = false;

        [TorveNor.Design.Properties.PropertyClassification("Configuration")]
        public GenerateDescriptionField ForField
        {
            get { return forField; }
            set { forField = value; }
        }

        [TorveNor.Design.Properties.PropertyClassification("Configuration")]
        public bool OnDirty
        {
            get { return onDirty; }
            set { onDirty = value; }
        }

        [TorveNor.Design.Properties.PropertyClassification("Configuration")]
        public bool EveryTime
        {
            get { return everyTime; }
            set { everyTime = value; }
        }


        [WritableValue]
        [ORMField]
        private GenerateDescriptionField forField;

        [WritableValue]
        [ORMField]
        bool onDirty = true;
    }
}
