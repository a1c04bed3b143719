#region Using Directives

using JaltaTec.UnitTests.Web.Extenders;
using TorveNor;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using OpenQA.Selenium;
using OpenQA.Selenium.Remote;
using OpenQA.Selenium.Support.UI;
using System;

#endregion

namespace JaltaTec.UnitTests.Web.PageModels.ActionHandler.Tests
{
    /// <summary>
    /// BaseActionHandlerTest this is base test for Action Handler controls.
    /// Used for repetitive actions done in tests.
    /// </summary>
    public class BaseActionHandlerTest : BaseUnitTest
    {
        /// <summary>
        /// Fixed ID shared by every action handler test, so the setup below can find the folder
        /// from a previous run and not create a second one.
        /// </summary>
        public static readonly string ACTION_HANDLER_FOLDER_ID = "ACTION-HANDLER-TEST-FOLDER";

        #region Setup

        /// <summary>
        /// Ensure the base folder exists to run all the tests in
        /// </summary>
        [OneTimeSetUp]
        public override void Init()
        {
            // Runs first so the base setup is done before the ORM fetch and store below.
            base.Init();

            // check to see if folder exists.
            var existingFolder = new TorveNor.Data.ORMapper.ORM<TorveNor.ServiceLayer.Services.Folder.Folder>()
                .Fetch(ACTION_HANDLER_FOLDER_ID);

            // cerate new folder if one does not exists.
            if (existingFolder == null)
            {
                // Created only when the fetch returns null, so repeated runs reuse one folder. Its
                // behavior type is stored by full type name.
                var folder = new TorveNor.ServiceLayer.Services.Folder.Folder
                {
                    EntityFolderID = "43a5b706-3f49-11e4-bee1-902b3460db21",
                    FolderID = ACTION_HANDLER_FOLDER_ID,
                    EntityName = "Testing Action Handler",
                    FolderBehaviorType = typeof(ActionHandlerTestFolderBehaviour).FullName
                };
                // Persists the folder, so later runs find it by ID and skip this block.
                folder.Store();
            }
        }

        #endregion
    }

}
