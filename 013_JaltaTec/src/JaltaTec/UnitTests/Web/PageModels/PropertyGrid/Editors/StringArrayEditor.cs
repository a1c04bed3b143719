/*
 * Drives a textarea editor that holds one string per line. Initialize finds the textarea once.
 * Reading splits the trimmed value on Environment.NewLine, and writing types each item with Enter
 * pressed between items.
 */
using System;
using System.Linq;
using System.Threading;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public class StringArrayEditor : BaseEditor
    {
        private IWebElement stringArrayEditor;

        public StringArrayEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

        protected override void Initialize()
        {
            stringArrayEditor= FieldContainer.FindElement(By.TagName("textarea"));
        }

        public string[] Text
        {
            get
            {
                // An empty or whitespace-only value gives an empty array rather than an array
                // holding one empty string.
                var result = new string[] { };
                var valueString = stringArrayEditor.GetAttribute("value").Trim();
                if (!string.IsNullOrEmpty(valueString))
                    result = valueString.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
                return result;
            }
            set
            {
                // Typing appends to the existing text, so call Clear first to replace the whole
                // list.
                SetValue(value);
            }
        }

        public void Clear()
        {
            stringArrayEditor.Click();
            stringArrayEditor.ClearValue();
        }

        protected void SetValue(string[] values)
        {
            for (int index = 0; index < values.Length; index++)
            {
                string value = values[index];
                stringArrayEditor.SendKeys(value);
                // Waits up to two seconds for the typed item to appear in the element text before
                // moving on to the next item.
                WaitUntil(() => stringArrayEditor.Text.Contains(value), TimeSpan.FromSeconds(2));
                if (index < values.Length - 1) //No need to hit enter, after last value.
                    stringArrayEditor.SendKeys(Keys.Enter);
                Thread.Sleep(TimeSpan.FromSeconds(1)); // wait until all are set
            }
        }

        public bool IsActiveWithWait(int timeout = 5) => IsElementActiveWithWait(stringArrayEditor, TimeSpan.FromSeconds(timeout));
    }
}
