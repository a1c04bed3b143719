/*
 * Wraps the folders bar component for Selenium tests, rooting it at the ".foldersBar" container.
 * It treats the part as disabled while its layout element has the overlay class, and exposes the
 * action strip.
 */
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium;
using System;


namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Action
{
    public class FoldersBarPart : BaseSilverPart
    {
        protected override string MainContainerSelector => ".foldersBar";

        public override bool IsEnable => !SilverPartLayoutElement.HasClass("disabled-overlay");

        public FoldersBarPart(BasePage basePage, string componentId) : base(basePage, componentId)
        {

        }
        public FoldersBar ActionBar
        {
            // A new FoldersBar is built on each read, so it always works on the container as it is
            // found at that moment.
            get => new FoldersBar(this, MainContainer);
        }
    }
}
