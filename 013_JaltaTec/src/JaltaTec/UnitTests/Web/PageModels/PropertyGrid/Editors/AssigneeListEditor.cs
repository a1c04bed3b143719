/*
 * Gives access to the assignee list inside a property grid field, building the list model over the
 * field's container on first use.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class AssigneeListEditor : BaseEditor
    {
        public AssigneeListEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {
            basePropertyGrid = propertyGrid;
        }

        CommonAssigneeList commonAssigneeList;
        private readonly BasePropertyGrid basePropertyGrid;

        public CommonAssigneeList AssigneeList
        {
            get
            {
                // Created lazily so FieldContainer is read at first access, after an InitializeBy
                // method has set it, rather than in the constructor when it is still null.
                if (commonAssigneeList == null) commonAssigneeList = new CommonAssigneeList(basePropertyGrid, FieldContainer);
                return commonAssigneeList;
            }
        }
    }
}
