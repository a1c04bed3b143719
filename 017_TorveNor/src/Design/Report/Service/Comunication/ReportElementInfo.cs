/*
 * Describes a report element, either a data source or a report filter, for the designer. Each
 * constructor except the parameterless one ends in SetFilterType, which classifies the element.
 * Instance lazily yields the filter object, loaded from configuration stored under
 * ElementRegistrationID for the current user context or created from the type, and caches it once
 * found. GetElementInfos turns registrations into a name-sorted sequence, skipping unusable
 * classes.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Web;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.ConfigurationStorage.Attributes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Utilities;
using System.Reflection;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class ReportElementInfo
    {
        public ReportElementInfo()
        {
        }
        
        /// <summary>
        /// Name is the short type name, e.g. My.Filters.DateFilter gives "DateFilter"; with no
        /// registration id yet, SetFilterType classifies by the type alone.
        /// </summary>
        public ReportElementInfo(Type elementType)
        {
            this.elType = elementType;
            Name = elType.Name;
            this.SetFilterType();
        }

        /// <summary>
        /// The chained Type constructor has already set ElementType from the runtime type; a null
        /// filter.Name falls back to ToString(), and the given filter becomes the cached Instance,
        /// so no configuration is loaded for it.
        /// </summary>
        public ReportElementInfo(IReportFilter filter)
            : this(filter.GetType())
        {
            Name = filter.Name ?? filter.ToString();
            ElementRegistrationID = filter.ID;
            instance = filter;
        }

        /// <summary>
        /// The id is set before SetFilterType, so classification reads Instance and may load stored
        /// configuration or create the filter during construction. If a non-empty ClassName
        /// resolves to no type, construction throws ArgumentNullException naming the class; an
        /// empty ClassName leaves the type null.
        /// </summary>
        public ReportElementInfo(ElementRegistration elementType)
            : this()
        {
            ElementRegistrationID = elementType.ComponentRegistrationId;
            this.Name = elementType.Name;
            this.Description = elementType.EntityDescription;
            if (!string.IsNullOrEmpty(elementType.ClassName))
            {
                string className = elementType.ClassName;

                this.elType = TypeUtilities.FindTypeByFullName(className, true);
                

                if (this.elType == null)
                {
                    throw new ArgumentNullException($"Can't find '{className}' type.");
                }
            }

            this.SetFilterType();

            this.EntityFolderId = elementType.EntityFolderID;
        }

        /// <summary>
        /// A loaded instance decides first and the type second, both by the same test:
        /// IReportDataSource means DataSource, anything else ReportFilter. With neither, e.g. a
        /// registration without class name or stored configuration, the element is a DataSource.
        /// </summary>
        private void SetFilterType()
        {
            if (!string.IsNullOrEmpty(ElementRegistrationID) && Instance != null)
            {
                this.ElementType = Instance is IReportDataSource ? ReportElementType.DataSource : ReportElementType.ReportFilter;
                return;
            }

            if (elType == null)
            {
                this.ElementType = ReportElementType.DataSource;
                return;
            }
            this.ElementType = typeof(IReportDataSource).IsAssignableFrom(elType) ? ReportElementType.DataSource: ReportElementType.ReportFilter;
        }

        [DataMember]
        public string EntityFolderId { get; set; }

        /// <summary>
        /// Shared by all instances; the Folder getter fetches through it on every access and does
        /// not cache the result.
        /// </summary>
        private static ORM<Folder> form = new ORM<Folder>();
        public Folder Folder
        {
            get
            {
                if (string.IsNullOrEmpty(this.EntityFolderId))
                {
                    return null;
                }

                return form.Fetch(this.EntityFolderId, false, false);
            }
        }

        [DataMember]
        public string ElementRegistrationID { get; set; }

        [DataMember]
        public string Name { get; set; }
        
        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool IsUsed { get; set; }

        private ReportElementType elementType = ReportElementType.ReportFilter;
        [DataMember]
        public ReportElementType ElementType
        {
            get { return this.elementType; }
            set { this.elementType = value; }
        }

        [DataMember]
        public string FilterContextID { get; set; }

        [DataMember]
        public string FieldName { get; set; }

        [DataMember]
        public string TableName { get; set; }

        private Type elType;
        
        internal Type DataType
        {
            get { return this.elType; }
        }

        private IReportFilter instance;

        internal IReportFilter Instance
        {
            get
            {
                // A found instance is returned from the field; a null result is never stored, so
                // each later read repeats the storage lookup.
                if (this.instance != null)
                {
                    return this.instance;
                }

                if (string.IsNullOrEmpty(this.ElementRegistrationID))
                {
                    return null;
                }

                // The configuration data is read first and is used whenever it exists.
                byte[] configurationData = ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), this.ElementRegistrationID);

                // Without stored configuration, a concrete filter type is created with its
                // parameterless constructor; otherwise the stored configuration is read.
                if (configurationData == null && this.DataType != null && typeof(IReportFilter).IsAssignableFrom(this.DataType) && !this.DataType.IsAbstract)
                {
                    // Activator needs a public parameterless constructor on the type; without one
                    // this call throws.
                    this.instance = Activator.CreateInstance(this.DataType) as IReportFilter;
                }
                else if (configurationData != null)
                {
                    this.instance = WritableHelper.Read<IReportFilter>(configurationData, ReferenceUpdatePolicy.ForceUpdate);
                }

                // Whichever way it was obtained, the instance gets this element's registration id
                // and name, overriding stored values.
                if (this.instance != null)
                {
                    this.instance.ID = this.ElementRegistrationID;
                    this.instance.Name = this.Name;
                }

                return this.instance;
            }
        }

        /// <summary>
        /// Lazy: elements, and any configuration loading they trigger, are built while enumerating
        /// and built again on each re-enumeration. Registrations with a class name are kept only if
        /// it resolves and passes IsValid; those without one are always kept.
        /// </summary>
        internal static IEnumerable<ReportElementInfo> GetElementInfos(ElementRegistration[] elements)
        {
            foreach (var element in elements.OrderBy(element => element.Name))
            {
                if (!string.IsNullOrEmpty(element.ClassName))
                {
                    if(IsValid(TypeUtilities.FindTypeByFullName(element.ClassName, true)))
                        yield return new ReportElementInfo(element);
                }
                else
                {
                    yield return new ReportElementInfo(element);
                }
            }
        }

        /// <summary>
        /// Drops only unresolved types and non-public filters that are not data sources: an
        /// internal IReportFilter class is dropped, while an internal IReportDataSource class is
        /// kept.
        /// </summary>
        private static bool IsValid(Type type)
        {
            return type != null && (type.IsPublic
                || !typeof(IReportFilter).IsAssignableFrom(type)  
                || typeof(IReportDataSource).IsAssignableFrom(type));
        }

    }
}
