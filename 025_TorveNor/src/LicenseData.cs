/*
 * Carries the fields of a license as a data contract: allowed processor cores, optional issue and
 * expiration dates, a machine key, feature flags, per-module licenses, a product family and a
 * license key. Namespace="" places the contract in the empty XML namespace. The only logic is in
 * ProductFamily, which normalizes legacy values when read.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Management;
using System.ServiceModel;

namespace TorveNor
{
    [Serializable,DataContract(Namespace="")]
    internal class LicenseData
    {
        [DataMember]
        public int AllowedProcessorCores
        {
            get;set;
        }

        /// <summary>
        /// Nullable, so the serialized value can be absent rather than a default date.
        /// </summary>
        [DataMember]
        public DateTime? ExpirationDate
        {
            get;set;
        }

        [DataMember]
        public string MachineKey
        {
            get;set;
        }

        [DataMember]
        public DateTime? IssuedOnDate
        {
            get;set;
        }
        [DataMember]
        public bool DevelopmentServer
        {
            get;set;
        }
        [DataMember]
        public bool AllowModulesInstallation
        {
            get;set;
        }
        [DataMember]
        public bool AllowADLDAPSupport
        {
            get;set;
        }
        [DataMember]
        public bool AllowAdvancedAdminTools
        {
            get;set;
        }
        [DataMember]
        public bool AllowMobile
        {
            get;set;
        }
        [DataMember]
        public bool AllowTablet
        {
            get;set;
        }
        [DataMember]
        public bool AllowAgent
        {
            get;set;
        }
        /// <summary>
        /// Per-module details, held as an array that may be null after deserialization.
        /// </summary>
        [DataMember]
        public ModuleLicenseDetail[] ModuleLicenses
        {
            get;set;
        }

        /// <summary>
        /// Backing field for ProductFamily. Serialization goes through the property, because
        /// DataMember is on the property.
        /// </summary>
        private ProductFamily _productFamily;
        [DataMember]
        public ProductFamily ProductFamily
        {
            // The getter maps three legacy values, two to StandardProduction and
            // UnlimitedDevelopmentServer to UnlimitedDevelopment. It writes the result back into
            // the field, so later reads and any re-serialization see the mapped value rather than
            // the stored one.
            get 
            {
                // For legacy license files which were generated with these values.
                if (_productFamily == ProductFamily.Decisions)
                    _productFamily = ProductFamily.StandardProduction;
                if ( _productFamily == ProductFamily.HL7Flow)
                    _productFamily = ProductFamily.StandardProduction;
                if (_productFamily == ProductFamily.UnlimitedDevelopmentServer)
                    _productFamily = ProductFamily.UnlimitedDevelopment;
                return _productFamily;
            }
            set
            {
                _productFamily = value;
            }
        }

        [DataMember]
        public bool ExecutionOnly
        {
            get;set;
        }

        [DataMember]
        public bool MultiTenantAllowed
        {
            get;set;
        }
        [DataMember]
        public string UniqueLicenseKey
        {
            get;set;
        }


    }
}
