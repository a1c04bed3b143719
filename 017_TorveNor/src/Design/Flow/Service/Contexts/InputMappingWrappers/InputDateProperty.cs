/*
 * Supplies a constant Date or Date-and-Time value for an input whose data resolves to the DateTime
 * native type. The constructor rejects any other data type and picks a date or datetime editor
 * from the includeTime flag. That flag also decides whether Value reads and writes the parent's
 * DateValue or its DateTimeValue. The generator opens no sub-context, so both context hooks throw.
 * Two static factories add the date-only and the date-time variants to a parent category.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties.Internal;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Service.Contexts.InputMappingWrappers
{
    internal sealed class InputDateProperty : MappingPropertyGeneratorWithContextGenerator<InputMappingCategory, IInputMapping>
    {
        private PropertyEditorAttribute attribute;
        private bool includeTime = false;

        internal InputDateProperty(InputMappingCategory parent, bool includeTime) : base(parent, 200, includeTime ? "_datetime" : "_date", "Value", includeTime ? "Constant Date and Time" : "Constant Date")
        {
            Type nativeType = DataUtilities.GetNativeType(this.parent.Data);
            // The check runs before includeTime is stored, so a non-DateTime input fails here and
            // no generator exists to be added.
            if (nativeType == null || nativeType != typeof(DateTime))
            {
                throw new InvalidOperationException("Could not get native type from data definition or native type is not DateTime.");
            }
            this.includeTime = includeTime;

            if (this.includeTime)
            {
                attribute = new PropertyEditorAttribute("default:datetime", DateTimeEditorAttribute.EDITOR_NAME);
            }
            else
            {
                attribute = new PropertyEditorAttribute("default:date", DateEditorAttribute.EDITOR_NAME);
            }
        }

        public override string EditorClassName
        {
            // The constructor sets attribute on both branches, so the empty-string fallback only
            // covers a null attribute.
            get { return this.attribute != null ? attribute.ClassName : string.Empty; }
        }

        public override string MvcViewName
        {
            get { return this.attribute != null ? attribute.MvcViewName : string.Empty; }
        }

        public override IDictionary<string, object> EditorData
        {
            get { return null; }
        }

        public override object Value
        {
            get
            {
                // The date-only and date-time variants read different parent properties, so each
                // keeps its own stored constant.
                return includeTime ? parent.DateTimeValue : parent.DateValue;
            }
            set
            {
                // A null value is stored as DateTime.MinValue, and any non-null value that is not
                // a boxed DateTime makes the unboxing cast throw InvalidCastException before the
                // parent is changed.
                DateTime date = DateTime.MinValue;
                if (value != null)
                {
                    date = (DateTime)value;
                }
                if (includeTime)
                {
                    parent.DateTimeValue = date;
                }
                else
                {
                    parent.DateValue = date;
                }
                this.OnValueChanged();
            }
        }

        protected override IContextProvider CreateContextInternal(IContextProvider parent)
        {
           // This constant value has no nested context, so any attempt to open one fails with
           // NotSupportedException.
           throw new NotSupportedException();
        }

        protected override void SubContextEditCompleted(IInputMapping[] mappings)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Adds the date-only variant, which is edited with the date editor and stored in
        /// DateValue.
        /// </summary>
        internal static void CreateDateGenerator(InputMappingCategory parent)
        {
           parent.AddGenerator(new InputDateProperty(parent, false));
        }
        /// <summary>
        /// Adds the date-and-time variant, which is edited with the datetime editor and stored in
        /// DateTimeValue.
        /// </summary>
        internal static void CreateDateTimeGenerator(InputMappingCategory parent)
        {
            parent.AddGenerator(new InputDateProperty(parent, true));
        }
    }
}
