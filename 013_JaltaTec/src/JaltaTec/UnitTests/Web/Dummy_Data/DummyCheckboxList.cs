/*
 * Declares a folder entity that holds a string-array selection drawn from a fixed three-item
 * source list, and a service registered for it that offers one create action. That action builds
 * each new entity with a parameterless factory lambda and passes an empty delegate as its final
 * callback.
 */
using System.Collections.Generic;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace JaltaTec.UnitTests.Web.Dummy_Data
{
    public class DummyCheckboxList : AbstractFolderEntity
    {
        /// <summary>
        /// Primary key mapped to the id column and hidden from the property grid.
        /// </summary>
        [ORMPrimaryKeyField("id")]
        [PropertyHidden]
        public string Id { get; set; }

        /// <summary>
        /// Source of choices for CheckboxLists. CheckboxListEditor names it by string, so renaming
        /// either one means updating the other. Each read builds a new array.
        /// </summary>
        [PropertyHidden]
        public string[] AllListItems
        {
            get
            {
                return new[]
                {
                    "Decisions","Dalrovel", "India"
                };
            }
        }
        [CheckboxListEditor("AllListItems")]
        [PropertyClassification("Checkbox Entities", 2)]
        public string[] CheckboxLists
        {
            get
            {
                return checkboxListItems;
            }
            set
            {
                checkboxListItems = value;
            }
        }
        /// <summary>
        /// Backing array for the chosen items; it is null until something sets it.
        /// </summary>
        private string[] checkboxListItems;
        
        
    }

    [AutoRegisterService("DummyCheckboxListEntitiesService")]
    public class DummyCheckboxListEntitiesService : BaseEntityService<DummyCheckboxList>
    {
        #region IEntityTypeManeager Members

        public override BaseActionType[] GetCreateMethods(Folder folder, AbstractUserContext userContext)
        {
            return new BaseActionType[]
            {
                new EditObjectAction(typeof(DummyCheckboxList), "Dummy Checkbox Lists", "Checkbox List Items For Testing", "Manage", "Dummy Checkbox List Items", () => new DummyCheckboxList(), delegate(AbstractUserContext context, object o) { })
            };
        }

        #endregion
    }
}
