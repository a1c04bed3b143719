/*
 * Models the "Pick or Define" dialog as two parts over the same dialog body. Pick finds values by
 * exact text in a picker container and offers a search box and tree view there. Define wraps an
 * editor container in a property grid and offers clear and define buttons.
 */
using JaltaTec.UnitTests.Web.Extenders;
using JaltaTec.UnitTests.Web.PageModels.Common;
using JaltaTec.UnitTests.Web.PageModels.Controls;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.UI;
using System;
using System.Linq;

namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public class PickOrDefineDialog : Dialog
    {
        public Pick Pick = null;
        public Define Define = null;
        public PickOrDefineDialog(BasePage page) : base (page, "Pick or Define", ".ui-dialog-content", true, true)
        {
            // Both parts receive the same body element; each then finds its own container inside
            // it.
            this.Pick = new Pick(page, DialogBodyElement);
            this.Define = new Define(page, DialogBodyElement);
        }
    }

    public class Pick : BaseSubPage
    {
        IWebElement container;
        IWebElement pickButton;
        SearchBox searchBox = null;
        TreeView treeView = null;

        public Pick(BasePage page, IWebElement parentElement):base(page)
        {
            container = FindElementByCss(parentElement, "#entitybuilder_pickercontainer");
            // The pick button is looked up in the parent, not inside the picker container.
            pickButton = parentElement.FindElementSafe(By.Id("entitybuilder_pick"));
        }

        public SearchBox Search
        {
            get
            {
                // The search box and tree view are created on first use and reused afterwards.
                if(searchBox==null) searchBox = new SearchBox(_driver, container);
                return searchBox;
            }
        }

        public TreeView TreeView
        {
            get
            {
                if(treeView == null) treeView = new TreeView(_driver, container, false, false);
                return treeView;
            }
        }

        /// <summary>
        /// Values are re-queried on each access; GetValue returns the first whose text equals the
        /// value exactly, or null.
        /// </summary>
        private IWebElement[] AllValues => container.FindElementsSafe(By.ClassName("picker-value")).ToArray();
        private IWebElement GetValue(string value) => AllValues.FirstOrDefault(i => i.Text == value);
        public bool HasValue(string value, int timeout = 5)
        {
            bool result = false;
            // The null check comes first, so a missing value yields false rather than reading
            // Displayed.
            WaitUntil(() => result = GetValue(value)!=null && GetValue(value).Displayed, TimeSpan.FromSeconds(timeout));
            return result;
        }
        public void SelectValue(string value) => GetValue(value).Click();
        
        public bool IsValueSelected(string value, int timeout = 5)
        {
            bool result = false;
            // A value counts as selected when its element carries the "selected" class.
            WaitUntil(() => result = GetValue(value).HasClass("selected"), TimeSpan.FromSeconds(timeout));
            return result;
        }

        public void ClickOnPickButton() => pickButton.Click();

    }

    public class Define : BaseSubPage
    {
        IWebElement container;
        IWebElement clearButton;
        IWebElement defineButton;

        public BasePropertyGrid PropertyGrid = null;

        public Define(BasePage page, IWebElement parentElement) : base(page)
        {
            // The editor container comes from the body, while the clear and define buttons are
            // looked up in the parent itself.
            container = FindElementByCss(parentElement, "#entitybuilder_editorcontainer");
            clearButton = parentElement.FindElementSafe(By.Id("entitybuilder_clear"));
            defineButton = parentElement.FindElementSafe(By.Id("entitybuilder_define"));
            // Built at construction over the editor container.
            PropertyGrid = new BasePropertyGrid(page, container);
        }

        public void Clear() => clearButton.Click();

        public void ClickOnDefineButton() => defineButton.Click();


    }
}
