/*
 * Base for property grid editors: it finds the editor's container element through the property
 * grid, either by data path or by data label, and then calls the Initialize hook so subclasses can
 * find their inner elements. Subclasses work inside FieldContainer, so one of the InitializeBy
 * methods has to run before anything else. Validation is built lazily from a delegate that returns
 * the container.
 */
using System;
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Validation;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public abstract class BaseEditor : BaseSubPage
    {
        /// <summary>
        /// Set by the InitializeBy methods; null until one of them runs.
        /// </summary>
        protected IWebElement FieldContainer;
        BasePropertyGrid propertyGrid;
        PropertyGridValidationHolder validation;
        public BaseEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) {
            this.propertyGrid = propertyGrid;
        }
        protected virtual void Initialize() { }

        public void InitializeByDataPath(string dataPath)
        {
            // Re-queries the grid on every poll for up to 10 seconds, so a container that was
            // re-rendered and went stale is replaced by a fresh one.
            WaitUntil(() =>
            {
                FieldContainer = propertyGrid.GetEditorElementByPath(dataPath);
                return FieldContainer != null && !FieldContainer.IsStale();
            }, TimeSpan.FromSeconds(10));
            // Runs after the wait so that subclass lookups start from the container just resolved.
            Initialize();
        }

        public void InitializeByDataLabel(string dataLabel)
        {
            WaitUntil(() =>
            {
                FieldContainer = propertyGrid.GetEditorElementByDataLabel(dataLabel);
                return FieldContainer != null && !FieldContainer.IsStale();
            }, TimeSpan.FromSeconds(10));
            Initialize();
        }

        public virtual void HoverOnEditor()
        {
            FieldContainer.Hover();
        }

        public PropertyGridValidationHolder Validation { 
            get {
                // Built on first access and then reused for later calls.
                if (validation == null) validation = new PropertyGridValidationHolder(InitializeValidationParam());
                return validation;
            } 
        }

        public ValidationParameters InitializeValidationParam()
        {
            // GetValidationContainer is a delegate, so it reads FieldContainer at call time and
            // sees any later re-initialization.
            return new ValidationParameters()
            {
                GetValidationContainer = () => FieldContainer,
                Driver = _driver,
                Page = this
            };
        }

        public bool IsLoaded()
        {
            return FieldContainer != null && FieldContainer.Displayed;
        }
    }
}
