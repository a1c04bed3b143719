/*
 * Limits the action layer to one component. The root is the reportActions element inside the
 * element whose data-component-id equals the id given to the constructor, so previews that share a
 * page are kept apart.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using System;

namespace JaltaTec.UnitTests.Web.PageModels.Action
{
    public class EntityPreviewAction : BaseActionLayer
    {

        #region Properties and Variables

        private string componentId;

        protected override string Selectors { get { return $"[data-component-id =\'{this.componentId}\'] .reportActions"; } }

        #endregion

        #region Constructor

        public EntityPreviewAction(RemoteWebDriver driver, string componentId) : base(driver)
        {
            this.componentId = componentId;
        }

        #endregion
    }
}
