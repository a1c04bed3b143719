/*
 * Marks a unit test class, with Order defaulting to 0 and ConfigurableInUI defaulting to false.
 */
using System;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    public class UnitTestClassAttribute : Attribute
    {
        private int order = 0;
        private bool configurableInUI = false;

        public int Order { get => order; set => order = value; }
        public bool ConfigurableInUI { get => configurableInUI; set => configurableInUI = value; }

    }
}
