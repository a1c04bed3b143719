/*
 * Extends the data-structure code generator so its templates also see which action variants to
 * include and their class names. GetContext takes the context from the base generator and adds a
 * StubCodeInfo under "data". That object is filled from this instance's flags and names at the
 * moment of generation.
 */
using System;
using TorveNor.Design.DataStructure;
using NVelocity;

namespace TorveNor.Utilities
{
    internal class StubCodeGenerator : DataStructureCodeGenerator
    {
        private bool includeWindowsAction;
        private bool includeSilverLightAction;
        private bool includeWin32Action;
        private String windowsActionClassName;
        private String silverLightActionClassName;
        private String win32ActionClassName;
  
        public bool IncludeWindowsAction
        {
            get { return includeWindowsAction; }
            set { includeWindowsAction = value; }
        }

        public bool IncludeSilverLightAction
        {
            get { return includeSilverLightAction; }
            set { includeSilverLightAction = value; }
        }

        public bool IncludeWin32Action
        {
            get { return includeWin32Action; }
            set { includeWin32Action = value; }
        }

        /// <summary>
        /// Leaves every flag false and every class name null. Afterwards only the flags can be set,
        /// through the properties.
        /// </summary>
        public StubCodeGenerator()
        {
        }

        public StubCodeGenerator(bool includeWindowsAction, bool includeSilverLightAction, bool includeWin32Action, string windowsActionClassName, string silverLightActionClassName, string win32ActionClassName)
        {
            this.includeWindowsAction = includeWindowsAction;
            this.includeSilverLightAction = includeSilverLightAction;
            this.includeWin32Action = includeWin32Action;
            this.windowsActionClassName = windowsActionClassName;
            this.silverLightActionClassName = silverLightActionClassName;
            this.win32ActionClassName = win32ActionClassName;
        }

        /// <summary>
        /// Values are copied at each call, so flags changed through the properties after
        /// construction apply to later generations.
        /// </summary>
        protected override VelocityContext GetContext(DefinedDataStructure datatype)
        {
            StubCodeInfo stubinfo = new StubCodeInfo();
            stubinfo.DataType = datatype;
            stubinfo.IncludeSilverLightAction = this.IncludeSilverLightAction;
            stubinfo.IncludeWin32Action = this.IncludeWin32Action;
            stubinfo.IncludeWindowsAction = this.IncludeWindowsAction;
            stubinfo.WindowsActionClassName = windowsActionClassName;
            stubinfo.SilverLightActionClassName = silverLightActionClassName;
            stubinfo.Win32ActionClassName = win32ActionClassName;

            // The base context is built first and "data" is added to it, so the template receives
            // both the base values and the stub information.
            VelocityContext context = base.GetContext(datatype);
            context.Put("data", stubinfo);
            return context;
        }
        
    }
}
