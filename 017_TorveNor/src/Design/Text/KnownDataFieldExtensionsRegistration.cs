/*
 * Singleton registry that maps data types to prototype merge field extensions and creates a fresh
 * input field for a data path. Strings map to text fields, byte arrays and FileData map to image
 * fields, and the built-in integral and real numeric types map to number fields.
 * CreateMergeInputField creates a new object of the prototype's type instead of handing out the
 * registered prototype.
 */
using System;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data.DataTypes;

namespace TorveNor.Design.Text
{
    public class KnownDataFieldExtensionsRegistration : RegistrationBase<AbstractMergeFieldExtension>
    {
        private static KnownDataFieldExtensionsRegistration instance = new KnownDataFieldExtensionsRegistration();
        public static KnownDataFieldExtensionsRegistration Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so these arrays are already filled
        /// when the loops below read them.
        /// </summary>
        readonly Type[] integralNumericTypes = new Type[] { typeof(byte), typeof(sbyte), typeof(short), typeof(int), typeof(long), typeof(ushort), typeof(uint), typeof(ulong) };
        readonly Type[] realNumericTypes = new Type[] { typeof(float), typeof(decimal), typeof(double) };

        private KnownDataFieldExtensionsRegistration()
        {
            RegisterObjectForType(typeof(string), new TextMergeInputDataFieldExtension());
            RegisterObjectForType(typeof(byte[]), new ImageMergeInputDataFieldExtension());
            RegisterObjectForType(typeof(FileData), new ImageMergeInputDataFieldExtension());

            foreach (var itemType in realNumericTypes)
            {
                RegisterObjectForType(itemType, new RealNumberInputDataFieldExtension());
            }

            foreach (var itemType in integralNumericTypes)
            {
                RegisterObjectForType(itemType, new IntegralNumberInputDataFieldExtension());
            }
        }

        internal AbstractMergeFieldExtension CreateMergeInputField(string path, Type type)
        {
            // When GetObject finds no registration for the type, a text field is used.
            AbstractMergeFieldExtension origField = GetObject(type) ?? new TextMergeInputDataFieldExtension();

            var inputField = Activator.CreateInstance(origField.GetType()) as AbstractMergeFieldExtension;
            if (inputField == null)
            {
                throw new LoggedException(string.Format("The new merge input field of type '{0}' can not be created", origField.GetType().FullName));
            }

            inputField.Id = Guid.NewGuid().ToString();

            // Only the text and image kinds receive the path here. Numeric extensions are returned
            // with only a new Id set.
            if (inputField is TextMergeInputDataFieldExtension)
            {
                ((TextMergeInputDataFieldExtension)inputField).DataPath = path;
            }
            else if (inputField is ImageMergeInputDataFieldExtension)
            {
                ((ImageMergeInputDataFieldExtension)inputField).DataPath = path;
            }
            return inputField;
        }
    }
}
