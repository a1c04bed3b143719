/*
 * Element picker that lets properties of the reference types listed in GetForTypes, such as
 * FlowReference or FormReference, be edited as plain strings. TypeOverride reports string and
 * UseOverridenType is true. The element type passed in goes to the base picker and is also kept in
 * a field.
 */
using System;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using System.Windows.Controls;
using System.Windows;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Windows.Browser;
using TorveNor.Data.DataTypes;
using Utilities.Json;


namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor()]
    public class ElementRegistrationPickerEditorWithReference : ElementRegistrationPickerEditor, IRuntimeSelectablePropertyEditor, Internal.IUseOverridenType
    {
        private TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType StringElementType;
        private Log log = new Log(typeof(ElementRegistrationPickerEditorWithReference));

        public ElementRegistrationPickerEditorWithReference(ElementType elementType)
            : base(elementType)
        {
            this.StringElementType = elementType;
        }

        public override Type TypeOverride
        {
            get { return typeof(string); }
        }

        public bool UseOverridenType
        {
            get { return true; }
        }

        /// <summary>
        /// Runtime selection offers this editor for these five reference types.
        /// </summary>
        public Type[] GetForTypes()
        {
            return new Type[] { typeof(FlowReference), typeof(ReportReference), typeof(RuleReference), typeof(TruthTableReference), typeof(FormReference) };
        }
    }
}
