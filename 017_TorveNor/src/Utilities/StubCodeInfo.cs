/*
 * Carries the data structure being generated, together with the action-variant flags and class
 * names, into a template, which reads them through the public properties. StubCodeGenerator fills
 * one instance per generation and puts it in the context under "data".
 */
using System;
using TorveNor.Design.DataStructure;

namespace TorveNor.Utilities
{
    internal class StubCodeInfo
    {
        private DefinedDataStructure datatype;
        private bool includeWindowsAction;
        private bool includeSilverLightAction;
        private bool includeWin32Action;
        /// <summary>
        /// These are full class names, such as the data type's namespace plus ".WindowsAction", as
        /// StubSolutionGenerator supplies them. They stay null when the parameterless generator
        /// constructor is used.
        /// </summary>
        private String windowsActionClassName;
        private String silverLightActionClassName;
        private String win32ActionClassName;

        public DefinedDataStructure DataType
        {
            get { return datatype; }
            set { datatype = value; }
        }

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

        public String WindowsActionClassName
        {
            get { return windowsActionClassName; }
            set { windowsActionClassName = value; }
        }

        public String SilverLightActionClassName
        {
            get { return silverLightActionClassName; }
            set { silverLightActionClassName = value; }
        }

        public String Win32ActionClassName
        {
            get { return win32ActionClassName; }
            set { win32ActionClassName = value; }
        }
    }
}
