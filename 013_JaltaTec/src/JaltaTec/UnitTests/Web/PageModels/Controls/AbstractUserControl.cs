/*
 * Models a page control whose repeated items are elements with one CSS class, which each subclass
 * names. Rows are found by that class, and a component inside a row is located by its
 * originalcomponentid attribute. Its real id is then passed to the base lookup. It also counts
 * rows, with or without waiting for an expected count.
 */
using System;
using System.Linq;

using OpenQA.Selenium;


namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
	public abstract class AbstractUserControl : BaseDataControl
	{
        public abstract string ItemHolderClass { get; }

		public AbstractUserControl(BasePage page) : base(page)
		{
		}

		public AbstractUserControl(BasePage page, string componentId) : base(page, componentId)
		{			
		}

        public IWebElement[] GetAllItems()
        {
            // Rows come back in the order FindElements returns them, and rowIndex in
            // GetComponentByID counts into this array.
            return ControlLayoutElement.FindElements(By.ClassName(ItemHolderClass)).ToArray();
        }


		public T GetComponentByID<T>(string originalComponentId, int rowIndex) where T : BaseControl
		{
			string actComponentId = null;
			DoSafeFromStaling(() => {

				var holders = GetAllItems();
                // With 3 holders, rowIndex 3 or more throws, so the indexing below stays in range.
                if (rowIndex >= holders.Count())
                    throw new Exception(string.Format("No Item present at index {0}", rowIndex));


				var element = holders[rowIndex].FindElement(By.CssSelector("[originalcomponentid='"+originalComponentId+"']"));
				// Only the id is kept, so the base lookup finds the element again by id.
				actComponentId = element.GetAttribute("id");
			});

			return base.GetComponentByID<T>(actComponentId);
			
		}
        /// <summary>
        /// Match the count of items on user control with expected row count with wait.
        /// </summary>
        /// <param name="expecetdRowCount">Expected row count</param>
        /// <returns>Is row count matched</returns>
        public bool MatchRowCountWithWait(int expecetdRowCount, TimeSpan? timeOut = null) 
        {
            bool result = false;
            // The predicate assigns result on each poll, so the return value is the last
            // comparison seen; the timeout defaults to 5 seconds.
            WaitUntil(() => result = (GetAllItems().Count() == expecetdRowCount), timeOut == null ? TimeSpan.FromSeconds(5) : timeOut);
            return result;
        }
        public int GetUserControlItemsCount() 
        {
            return GetAllItems().Count();
        }
	}
}
