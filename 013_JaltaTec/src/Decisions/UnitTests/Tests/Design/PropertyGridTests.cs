/*
 * Smoke test that tries to construct every runtime-selectable property editor type and fails with
 * one message listing every type whose construction threw.
 */
namespace Decisions.UnitTests.Tests.Design
{
    using System;
    using System.Collections.Generic;
    using TorveNor.Design.Properties;
    using TorveNor.Utilities.FrameworkUnitTests;

    public class PropertyGridTests : IUnitTest
    {
        #region Methods

        public void CreateAllRuntimeSelectableEditors()
        {
            List<string> failedEditors = new List<string>();
            // Must run before the loop, which reads the editors collection that this initialises.
            RuntimeSelectablePropertyEditorHelper.InitValues();
            // Each entry deconstructs into a pair; only the editor type is used.
            foreach (var (_, editorType) in RuntimeSelectablePropertyEditorHelper.editors)
            {
                try
                {
                    // Needs a public parameterless constructor. A missing constructor or a
                    // throwing one both land in the catch.
                    Activator.CreateInstance(editorType);
                }
                catch (Exception)
                {
                    failedEditors.Add(editorType.ToString());
                }
            }

            // Failed type names are joined with a comma and a line break. For two failures, the
            // message lists A and B on separate lines.
            FrameworkUnitTestAssertion.AssertIsEmpty(failedEditors.ToArray(), $"Cannot create following editors: {string.Join("," + Environment.NewLine, failedEditors)}");
        }

        #endregion
    }
}
