/*
 * Tests the theme editor helpers for the studio, user portal and mobile themes. Every test first
 * generates the theme's less file with CreateLessFile and only then loads or parses that theme.
 * The category tests walk the category tree recursively, asking GetTreeCategory for each
 * dash-joined path on a fresh clone of the variable list and checking each node and its variables.
 * The type tests check each loaded variable's value against its declared type. Failures go through
 * FrameworkUnitTestAssertion, and the try/catch blocks turn a thrown exception into a failed
 * assertion.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor.ServiceLayer.Services.Theme;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer.Services.Theme.ThemeEdit;

namespace JaltaTec.UnitTests.Tests.Design
{
    public class ThemeEditorTests : IUnitTest
    {
        public void CustomLessFileGeneration()
        {
            // Passes as long as none of the three calls throws; any exception becomes a failed
            // assertion with a fixed message and without the exception's own text.
            try
            {
                ThemeEditHelper.CreateLessFile(ThemeEditHelper.STUDIO_THEME_NAME);
                ThemeEditHelper.CreateLessFile(ThemeEditHelper.USER_PORTAL_THEME_NAME);
                ThemeEditHelper.CreateLessFile(ThemeEditHelper.MOBILE_THEME_NAME);
            }
            catch
            {
                FrameworkUnitTestAssertion.Assert(false, "Custom less files generation failed");
            }
        }

        public void ParserExecution()
        {
            try
            {
                ThemeEditHelper.CreateLessFile(ThemeEditHelper.STUDIO_THEME_NAME);
                ThemeEditHelper.CreateLessFile(ThemeEditHelper.USER_PORTAL_THEME_NAME);
                ThemeEditHelper.CreateLessFile(ThemeEditHelper.MOBILE_THEME_NAME);

                // Empty strings ask for the root of each theme tree; a root counts as parsed when
                // it is non-null and holds at least one category or variable.
                ThemeTreeCategory studioTree = ThemeEditHelper.GetStudioThemeTreeCategory("", "");
                ThemeTreeCategory userPortalTree = ThemeEditHelper.GetUserPortalThemeTreeCategory("", "");
                ThemeTreeCategory mobileTree = ThemeEditHelper.GetMobileThemeTreeCategory("", "");

                FrameworkUnitTestAssertion.Assert((studioTree != null) && ((studioTree.Categories.Length > 0) || (studioTree.ThemeVariables.Length > 0)), "Studio Theme failed to parse");
                FrameworkUnitTestAssertion.Assert((userPortalTree != null) && ((userPortalTree.Categories.Length > 0) || (userPortalTree.ThemeVariables.Length > 0)), "Portal Theme failed to parse");
                FrameworkUnitTestAssertion.Assert((mobileTree != null) && ((mobileTree.Categories.Length > 0) || (mobileTree.ThemeVariables.Length > 0)), "Mobile Theme failed to parse");
            }
            catch(Exception e)
            {
                // Reports the exception's message, unlike the bare catch in
                // CustomLessFileGeneration.
                FrameworkUnitTestAssertion.Assert(false, e.Message);
            }
        }

        public void StudioThemeCategories()
        {
            ThemeEditHelper.CreateLessFile(ThemeEditHelper.STUDIO_THEME_NAME);

            List<ThemeVariableNode> themeVariableList = ThemeEditHelper.LoadStudioThemeVariableList("");
            // GetTreeCategory is given cloned nodes, so themeVariableList itself is never the list
            // passed to it and can be handed on to the recursive checks.
            List<ThemeVariableNode> localThemeVariableList = themeVariableList.Select(x => (ThemeVariableNode)x.Clone()).ToList();

            List<string> categories = ThemeEditHelper.GetTreeCategory(localThemeVariableList, "", "").Categories.ToList();
            // Each top-level category name also serves as its starting path; TestCategory extends
            // that path for deeper levels.
            categories.ForEach(variable => TestCategory(variable, variable, themeVariableList));
        }

        public void UserPortalThemeCategories()
        {
            ThemeEditHelper.CreateLessFile(ThemeEditHelper.USER_PORTAL_THEME_NAME);

            List<ThemeVariableNode> themeVariableList = ThemeEditHelper.LoadUserPortalThemeVariableList("");
            List<ThemeVariableNode> localThemeVariableList = themeVariableList.Select(x => (ThemeVariableNode)x.Clone()).ToList();

            List<string> categories = ThemeEditHelper.GetTreeCategory(localThemeVariableList, "", "").Categories.ToList();
            categories.ForEach(variable => TestCategory(variable, variable, themeVariableList));
        }

        public void MobileThemeCategories()
        {
            ThemeEditHelper.CreateLessFile(ThemeEditHelper.MOBILE_THEME_NAME);

            List<ThemeVariableNode> themeVariableList = ThemeEditHelper.LoadMobileThemeVariableList("");
            List<ThemeVariableNode> localThemeVariableList = themeVariableList.Select(x => (ThemeVariableNode)x.Clone()).ToList();

            List<string> categories = ThemeEditHelper.GetTreeCategory(localThemeVariableList, "", "").Categories.ToList();
            categories.ForEach(variable => TestCategory(variable, variable, themeVariableList));
        }

        /// <summary>
        /// Checks one category node, then its variables, then recurses into each subcategory. Paths
        /// join category names with '-', e.g. category "button" under "general" is checked at path
        /// "general-button", and the recursion stops at a node with no subcategories. Each level
        /// clones themeVariableList again, so every GetTreeCategory call starts from the same
        /// loaded data.
        /// </summary>
        private void TestCategory(string categoryVariable, string path, List<ThemeVariableNode> themeVariableList)
        {
            List<ThemeVariableNode> localThemeVariableList = themeVariableList.Select(x => (ThemeVariableNode)x.Clone()).ToList();
            ThemeTreeCategory categoryTreeCategory = ThemeEditHelper.GetTreeCategory(localThemeVariableList, path, "");
            // A node at any depth must be non-null and hold at least one subcategory or variable.
            FrameworkUnitTestAssertion.Assert((categoryTreeCategory != null) && ((categoryTreeCategory.Categories.Length > 0) || (categoryTreeCategory.ThemeVariables.Length > 0)), "Theme failed to parse category " + categoryVariable + " at path: " + path);

            categoryTreeCategory.ThemeVariables.ToList().ForEach(variable => TestThemeVariable(variable, categoryVariable, path, themeVariableList));
            categoryTreeCategory.Categories.ToList().ForEach(category => {
                string newPath = path + "-" + category;
                TestCategory(category, newPath, themeVariableList);
            });
        }

        private void TestThemeVariable(ThemeVariableNode variable, string category, string path, List<ThemeVariableNode> themeVariableList)
        {
            // Fails only when a variable has the same name as its category and its FullName lacks
            // "category-name"; e.g. in category "link", a variable named "link" needs "link-link"
            // in its FullName, while a variable with any other name always passes.
            FrameworkUnitTestAssertion.Assert(!(variable.Name == category && variable.FullName.IndexOf(category + "-" + variable.Name) == -1), "Wrong category: " + variable.Name + " at path: " + path + ", variable name: " + variable.FullName);
        }

        public void TestStudioVariableType()
        {
            ThemeEditHelper.CreateLessFile(ThemeEditHelper.STUDIO_THEME_NAME);

            // Unlike the category tests, this list is used without cloning, since these checks
            // only read each variable.
            var variables = ThemeEditHelper.LoadStudioThemeVariableList("").ToList();
            variables.ForEach((variable) =>
            {
                TestVariableType(variable, "Studio");
            });
        }

        public void TestUserPortalVariableType()
        {
            ThemeEditHelper.CreateLessFile(ThemeEditHelper.USER_PORTAL_THEME_NAME);

            var variables = ThemeEditHelper.LoadUserPortalThemeVariableList("").ToList();
            variables.ForEach((variable) =>
            {
                TestVariableType(variable, "User Portal");
            });
        }

        public void TestMobileVariableType()
        {
            ThemeEditHelper.CreateLessFile(ThemeEditHelper.MOBILE_THEME_NAME);

            var variables = ThemeEditHelper.LoadMobileThemeVariableList("").ToList();
            variables.ForEach((variable) =>
            {
                TestVariableType(variable, "Mobile");
            });
        }

        /// <summary>
        /// Runs up to three checks per variable: an unpicked variable's Value must begin with '@',
        /// and Color or Icon variables must have a DefinedValue that IsColor or IsImage accepts.
        /// </summary>
        private void TestVariableType(ThemeVariableNode variable, string themeType)
        {
            if (!variable.IsPicked)
            {
                FrameworkUnitTestAssertion.Assert(variable.Value[0] == '@', "Wrong " + themeType + " picked variable: " + variable.FullName + ", value: " + variable.Value);
            }
            if (variable.Type == ThemeVariableType.Color)
            {
                // IsColor is given DefinedValue rather than Value, wrapped in a new ThemeVariable
                // with the same FullName; the IsImage check below is built the same way.
                FrameworkUnitTestAssertion.Assert(ThemeEditHelper.IsColor(new ThemeVariable() { Value = variable.DefinedValue, FullName = variable.FullName }), "Wrong " + themeType + " variable type: " + variable.FullName + ", value: " + variable.Value + ", defined value: " + variable.DefinedValue);
            }
            if (variable.Type == ThemeVariableType.Icon)
            {
                // Only the icon message passes its values through CleanIconString.
                FrameworkUnitTestAssertion.Assert(ThemeEditHelper.IsImage(new ThemeVariable() { Value = variable.DefinedValue, FullName = variable.FullName }), "Wrong " + themeType + " variable type: " + variable.FullName + ", value: " + CleanIconString(variable.Value) + ", defined value: " + CleanIconString(variable.DefinedValue));
            }
        }

        /// <summary>
        /// removes char { and } if present
        /// (performed because FrameworkUnitTestAssertion has error if string contains '{' or '}')
        /// </summary>
        private string CleanIconString(string str)
        {
            // Each brace is doubled, so "{a}" becomes "{{a}}", the escape that composite format
            // strings use for a literal brace.
            return str.Replace("{", "{{").Replace("}", "}}");
        }
    }
}
