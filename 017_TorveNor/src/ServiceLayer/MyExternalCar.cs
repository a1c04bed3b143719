/*
 * Defines a car entity kept outside the platform's own storage, with an id and a name that are
 * both marked writable. The name is also checked by an empty-string rule. The entity offers two
 * folder actions. Its validation, save, delete and naming members call only the base class, so
 * they behave exactly as the base does.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Messaging;
using TorveNor.ServiceLayer.Services.Email;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.ServiceLayer
{
    [ValidationRules]
    [Writable]
    public class MyExternalCar : BaseExternalPlatformEntity
    {
        /// <summary>
        /// Both backing fields are marked WritableValue, and the properties below just read and
        /// assign them with no checks.
        /// </summary>
        [WritableValue]
        private string carId;
        [WritableValue]
        private string carName;

        #region BaseExternalPlatformEntity Members

        public string CarId
        {
            get { return this.carId; }
            set { this.carId = value; }
        }

        /// <summary>
        /// Validated to be not empty.
        /// </summary>
        [EmptyStringRule]
        public string CarName
        {
            get { return this.carName; }
            set { this.carName = value; }
        }

        /// <summary>
        /// The actions for the entity in the folder.
        /// </summary>
        public override BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // Returns the same two actions whatever types are asked for. One is a plain action
            // named test with no delegate. The other is an edit action bound to this instance,
            // whose delegate is empty.
            return new BaseActionType[]{
                    new SimpleAction("test", null, (SimpleDelegate)null),
                    new EditObjectAction(typeof(MyExternalCar),"edit me","","edit car",this,delegate() { })
					
			};
        }

        /// <summary>
        /// Each override from here down calls only its base member, so behavior is unchanged from
        /// the base class. Logic added to any of them should keep that base call.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            return base.GetValidationIssues();
        }

        /// <summary>
        /// before saving the editor
        /// </summary>
        public override void BeforeSave()
        {
            base.BeforeSave();
        }

        /// <summary>
        /// called after save in the editor
        /// </summary>
        public override void AfterSave()
        {
            base.AfterSave();
        }

        /// <summary>
        /// before deletion
        /// </summary>
        public override void BeforeDelete()
        {
            base.BeforeDelete();
        }

        /// <summary>
        /// after deletion
        /// </summary>
        public override void AfterDelete()
        {
            base.AfterDelete();
        }

        public override string GetEntityShortName()
        {
            return base.GetEntityShortName();
        }

        public override string GetEntityDescription()
        {
            return base.GetEntityDescription();
        }
        #endregion
    }
}
