/*
 * Describes one named, typed query input parameter whose default value is held as a string, and
 * checks that this string converts to the named type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    [Writable]
    [ValidationRules]
    public class InputQueryParameter : IValidationSource
    {
        [WritableValue] private string typeName;
        [WritableValue] private string name;
        [WritableValue] private string defaultValue;

        public string GetName()
        {
            return name;
        }

        public InputQueryParameter()
        {
        }

        /// <summary>
        /// defaultValue is stored through ToString, so it must not be null; for example 5 is kept
        /// as "5".
        /// </summary>
        public InputQueryParameter(string name, String typeName, Object defaultValue)
        {
            this.name = name;
            this.typeName = typeName;
            this.defaultValue = defaultValue.ToString();
        }

        /// <summary>
        /// Exposes the stored default string as the parameter's value, so setting it replaces the
        /// default.
        /// </summary>
        [DataMember]
        public string Value
        {
            get => defaultValue;
            set => defaultValue = value;
        }

        public override string ToString()
        {
            return this.name;
        }

        /// <summary>
        /// A null or empty Value yields no issues; otherwise any exception from resolving typeName
        /// or converting, such as "abc" against System.Int32, becomes one fatal issue tied to the
        /// Value property.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issueList = new List<ValidationIssue>();
            if (!string.IsNullOrEmpty(Value))
            {
                try
                {
                    Type type = TypeUtilities.FindTypeByFullName(typeName);
                    Convert.ChangeType(Value, type);
                }
                catch (Exception)
                {
                    issueList.Add(new ValidationIssue(this,
                        string.Format("Can't convert Value = {0} to Type {1}", Value, typeName), null, BreakLevel.Fatal,
                        "Value"));
                }
            }

            return issueList.ToArray();
        }
    }
}
