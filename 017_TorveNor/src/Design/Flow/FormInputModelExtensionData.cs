/*
 * Holds two settings per element registration as extension data: the id of a linked form and
 * whether to listen to a date range. Each is both an ORM field and a writable value, and the form
 * tile flow behaviors read them through the flow's Source.ExtensionData.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow
{
    [ExtensionForType(typeof(ElementRegistration))]
    [Writable]
    public class FormInputModelExtensionData : AbstractEntityExtensionData
    {
        [ORMField]
        private string formid;
        [WritableValue]
        public string FormId
        {
            get => this.formid;
            set => this.formid = value;
        }

        [ORMField]
        private bool listenDateRange;
        [WritableValue]
        public bool ListenDateRange
        {
            get => this.listenDateRange;
            set => this.listenDateRange = value;
        }

        public override bool IsUserSettable => false;
    }
}
