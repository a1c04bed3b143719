/*
 * Exposes an approval-levels field in a property grid by handing its located container to an
 * approval-levels element and forwarding level lookup, adding and counting to it.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class ApprovalLevelsEditor: BaseEditor
    {
        private ApprovalLevelsPageElement levels;
        private BasePropertyGrid propertyGrid;

        public ApprovalLevelsEditor(BasePropertyGrid propertyGrid) : base(propertyGrid)
        {
            this.propertyGrid = propertyGrid;
        }
        /// <summary>
        /// Runs only after BaseEditor has located FieldContainer, so the levels element is built on
        /// the resolved container; calls made before initialization find levels null.
        /// </summary>
        protected override void Initialize()
        {
            levels = new ApprovalLevelsPageElement(propertyGrid, FieldContainer);
        }

        public ApprovalChainLevelElement GetLevel(int levelNumber)
        {
            return levels.GetLevel(levelNumber);
        }

        public void AddLevel()
        {
            levels.AddLevel();
        }

        public int CountLevels()
        {
            return levels.CountLevels();
        }
    }
}
