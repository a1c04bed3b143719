/*
 * Carries one filter's state in report output: its name, whether it is a runtime filter, whether
 * it shares its value, and its values as a DynamicDataRow. The fields are marked [WritableValue]
 * for configuration storage, and the properties carry [DataMember] for data-contract
 * serialization. The accessors only pass values through.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Runtime.Serialization;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;

namespace TorveNor.Design.Report
{
    [DataContract]
    [Writable]
    public class FilterData
    {
        [WritableValue]
        private String name;
        [WritableValue]
        private bool isRuntimeFilter;
        [WritableValue]
        private bool isSharingValue;
        /// <summary>
        /// A single row holds the filter's values, and it is returned by reference, so changes made
        /// through Values reach this object.
        /// </summary>
        [WritableValue]
        private DynamicDataRow values;

        [DataMember]
        public String Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        [DataMember]
        public bool IsRuntimeFilter
        {
            get { return this.isRuntimeFilter; }
            set { this.isRuntimeFilter = value; }
        }

        [DataMember]
        public bool IsSharingValue
        {
            get { return this.isSharingValue; }
            set { this.isSharingValue = value; }
        }

        [DataMember]
        public DynamicDataRow Values
        {
            get { return this.values; }
            set { this.values = value; }
        }
      
    }
}
