/*
 * Keeps the stored description of one generated method, persisted through the ORM and Writable
 * attributes, and turns it into C# source fragments and type descriptions for its step inputs and
 * result. Every generated type name goes through FixNamespace, which rewrites OriginalNamespace to
 * NewNamespace, so both namespace properties should be set before any text is produced. The Inputs
 * array is kept only as bytes in serializedInputs, which InputHolder wraps and WritableHelper
 * reads and writes. The return-type helpers apply the dictionary, array and nullable flags in a
 * fixed order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using System.Resources;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.OpenAPI
{
    [DataContract]
    [Writable]
    [ORMEntity]
    [Utilities.Exportable]
    public class OpenAPIMethodInfo : AbstractFolderEntity
    {
        /// <summary>
        /// The ORM stores the inputs only through this byte array, since Inputs has no ORMField;
        /// Inputs reads and writes it.
        /// </summary>
        [WritableValue]
        [ORMField]
        private byte[] serializedInputs;

        [WritableValue]
        [DataMember]
        [ORMPrimaryKeyField]
        public string OpenAPIMethodId { get; set; }

        [WritableValue]
        [DataMember]
        [ORMField("api_integration_id")]
        public string OpenAPIIntegrationId { get; set; }

        [WritableValue]
        [DataMember]
        [ORMField]
        public string StepName { get; set; }

        [WritableValue]
        [DataMember]
        [ORMField]
        public string OriginalMethod { get; set; }

        [WritableValue]
        [DataMember]
        [ORMField]
        public string Category { get; set; }

        [WritableValue]
        [DataMember]
        [ORMField]
        public string ReturnType { get; set; }

        [WritableValue]
        [DataMember]
        public string NewReturnType
        {
            // Worked out from ReturnType on each read. The setter drops its value, so a serializer
            // can write this member without changing anything.
            get
            {
                return FixNamespace(this.ReturnType);
            }
            internal set { }
        }

        [DataMember]
        public DataDeclaration[] Inputs
        {
            get
            {
                // Each read deserializes the stored bytes again, so the loops below that index
                // Inputs many times redo this work each time.
                return ((InputHolder)WritableHelper.Read(this.serializedInputs)).Inputs;
            }
            set
            {
                // The array is wrapped in an InputHolder so that the getter can cast the result of
                // WritableHelper.Read back to that type.
                var serObj = WritableHelper.Write(new InputHolder
                {
                    Inputs = value
                });
                this.serializedInputs = serObj;
            }
        }

        [WritableValue]
        [ORMField]
        [DataMember]
        public bool ReturnIsArray { get; set; }

        [WritableValue]
        [ORMField]
        [DataMember]
        public bool ReturnIsNullable { get; set; }

        [WritableValue]
        [ORMField]
        [DataMember]
        public string OriginalReturnType { get; set; }

        [WritableValue]
        [ORMField]
        [DataMember]
        public string OriginalNamespace { get; set; }

        [WritableValue]
        [ORMField]
        [DataMember]
        public string NewNamespace { get; set; }

        [WritableValue]
        [ORMField]
        [DataMember]
        public string GetNameFromFactoryMethodName { get; set; }

        [WritableValue]
        [ORMField]
        [DataMember]
        public bool HasUserId { get; set; }


        [WritableValue]
        [ORMField]
        [DataMember]
        public string OverrideUrlPropertyName { get; set; }


        public OpenAPIMethodInfo(string stepName, string originalMethod, string category,
            string returnType, string originalReturnType, string getNameFromFactoryMethodName)
        {
            this.StepName = stepName;
            this.Category = category;
            this.ReturnType = returnType;
            this.OriginalReturnType = originalReturnType;
            this.OriginalMethod = originalMethod;
            this.GetNameFromFactoryMethodName = getNameFromFactoryMethodName;
        }

        public OpenAPIMethodInfo()
        {

        }

        public string GetOriginalReturnTypeWithArrayNullDecorations()
        {
            // ReturnType keeps its original namespace, and a dictionary return becomes "object".
            return this.GetReturnTypeCorrectedForMethodBodyInSteps(false, false);
        }

        public string GetReturnTypeWithArrayNullDecorations()
        {
            // Uses the new namespace, and a dictionary return becomes "string".
            return this.GetReturnTypeCorrectedForMethodBodyInSteps(true, true);
        }

        public bool ReturnTypeIsDictionary()
        {
            return this.ReturnType != null && this.ReturnType.Contains("Generic.Dictionary");
        }

        public string GetReturnTypeCorrectedForMethodBodyInSteps(bool useNewNamespace, bool convDictToString)
        {
            // The dictionary test comes first, so it wins over the array and nullable flags.
            if (this.ReturnType != null && this.ReturnType.Contains("Generic.Dictionary"))
                return convDictToString ? "string" : "object";

            var prefix = this.ReturnType;
            if (useNewNamespace)
                prefix = this.FixNamespace(this.ReturnType);

            // Array wins over nullable, so with both flags set the result is "T[]", not "T?[]".
            // Example: ReturnType "A.B.Pet", OriginalNamespace "A.B", NewNamespace "X.Y", nullable
            // only, new namespace gives "X.Y.Pet?".
            if (!this.ReturnIsArray)
                return this.ReturnIsNullable ? prefix + "?" : prefix;
            else
                return prefix + "[]";

        }



        public bool ReturnTypeNeedsConversion()
        {
            var type = TorveNor.Utilities.TypeUtilities.FindTypeByFullName(this.ReturnType, true);
            // Conversion is needed when the name can't be resolved to a type, or the type is not
            // simple, or it is an enum.
            return type == null || !type.IsSimpleType() || type.IsEnum;
        }

        public string GetInputsAsParamsForMethod()
        {
            return this.GetInputsAsParameterString(forMEthodSignature: true);
        }

        public string GetInputsAsParamsForCallingMethod()
        {
            return this.GetInputsAsParameterString(forMEthodSignature: false);
        }

        /// <summary>
        /// Example with OriginalNamespace "A.B", NewNamespace "X.Y" and inputs id (System.Int32)
        /// and pet (A.B.Pet, list): signature mode gives ", System.Int32 id, X.Y.Pet[] pet"; call
        /// mode gives "id, pet.Select(y =&gt; y.GetOriginalObject()).ToArray()".
        /// </summary>
        public string GetInputsAsParameterString(bool forMEthodSignature)
        {
            if (this.Inputs.Length == 0)
                return string.Empty;

            var builder = new StringBuilder();
            // The leading comma lets the text follow a parameter that already stands in the
            // signature; call mode has no leading comma.
            if (forMEthodSignature)
                builder.Append(", ");
            for (int i = 0; i < this.Inputs.Length; i++)
            {
                if (forMEthodSignature)
                {
                    builder.Append(FixNamespace(this.Inputs[i].DataType));
                    if (this.Inputs[i].IsList)
                        builder.Append("[]");
                    builder.Append(" ");
                }

                builder.Append(this.Inputs[i].Name);
                // Arguments whose declared type lies in the original namespace are unwrapped with
                // GetOriginalObject before they are passed on.
                if (!forMEthodSignature && this.Inputs[i].DataType.StartsWith(this.OriginalNamespace))
                {
                    if (this.Inputs[i].IsList)
                        builder.Append(".Select(y => y.GetOriginalObject()).ToArray()");
                    else
                        builder.Append(".GetOriginalObject()");
                }
                if (i + 1 < this.Inputs.Length)
                    builder.Append(", ");
            }
            return builder.ToString();
        }

        private string FixNamespace(string dataType)
        {
            // Replace rewrites every occurrence, including generic type arguments inside the name;
            // null or empty names are returned unchanged.
            if (!string.IsNullOrEmpty(dataType))
                return dataType.Replace(this.OriginalNamespace, this.NewNamespace);
            return dataType;
        }

        [DataMember]
        public DataDescription[] InputDataForMethod
        {
            get
            {
                // Named InputData for other methods
                List<DataDescription> inputData = new List<DataDescription>();
                foreach (var input in this.Inputs)
                {
                    inputData.Add(
                        new DataDescription(TypeUtilities.FindTypeByFullName(this.FixNamespace(input.DataType), true), input.Name, input.IsList));
                }

                return inputData.ToArray();
            }
        }

        [DataMember]
        public DataDescription[] OutputDataForMethod
        {
            get
            {
                // Always one output, named "Result"; only the array flag is passed, not
                // ReturnIsNullable.
                return new List<DataDescription>()
                {
                    new DataDescription(TypeUtilities.FindTypeByFullName(this.FixNamespace(this.ReturnType), true), "Result", this.ReturnIsArray)
                }.ToArray();
            }
        }

        public override string ToString()
        {
            return this.StepName + " Method (Open API Method)";
        }

    }
    /// <summary>
    /// Holds the inputs array so that it can be written to and read from bytes as one Writable
    /// object.
    /// </summary>
    [Writable]
    public class InputHolder
    {
        [WritableValue]
        public DataDeclaration[] Inputs { get; set; }

        public InputHolder()
        {

        }
    }
}
