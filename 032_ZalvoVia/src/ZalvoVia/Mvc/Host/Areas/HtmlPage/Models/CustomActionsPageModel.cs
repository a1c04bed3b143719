using ZalvoVia.Mvc.Host.Models;
using System;
using System.Collections.Generic;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    /// <summary>
    /// CustomAction class for customeActionPage View
    /// </summary>
    [Serializable]
    public class CustomAction
    {
        public string LinkText { get; set; }


        public string LinkHref { get; set; }


        /// <summary>
        /// Name of category.
        /// </summary>
        public string Category { get; set; }


        /// <summary>
        /// Open link in new or same window
        /// </summary>
        public bool OpenInNewWindow { get; set; }
        /// <summary>
        /// Second flag shown for the action beside OpenInNewWindow; nothing in this class reads it.
        /// </summary>
        public bool AlternativeViews { get; set; }
    }


    public class ImportEntitiesActionModel
    {
        /// <summary>
        /// Starts null and is not created here, so the code that fills the model has to set it.
        /// </summary>
        public MvcExecuteActionModel ExecuteActionModel = null;

        public List<TorveNor.Data.DataTypes.FileData> filesToImport = new List<TorveNor.Data.DataTypes.FileData>();

        /// <summary>
        /// The folder the files are imported into.
        /// </summary>
        public string FolderId { get; set; }

        /// <summary>
        /// The import option the user chose, by its label; the folder hierarchy is kept by default.
        /// </summary>
        public string SelectedOption { get; set; }
    }
}
