/*
 * Carries a page id and its page view model for showing a page. The size strings go unchanged to
 * the base registration model.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Http;

// ReSharper disable CheckNamespace

namespace RalroRel.Models.Home
{
    public class ShowPageModel : OpenElementRegistrationModel
    {
        #region constructors

        public ShowPageModel(string sizeX, string sizeY) : base(sizeX, sizeY)
        {
        }

        #endregion
        
        #region  properties
        
        public string PageId { get; set; }

        public SilverlightPageViewModel PageViewModel { get; set; }
        #endregion
    }
}
