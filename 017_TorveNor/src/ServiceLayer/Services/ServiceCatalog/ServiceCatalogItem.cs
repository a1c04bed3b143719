/*
 * Stores one catalog entry as a database row, a writable object and a data contract at once: each
 * private field carries the ORM and Writable attributes and its property carries DataMember. The
 * handler field is saved through ORMWritableFieldConverter, so the handler object is kept with the
 * item, and GetActions asks it for the entry's actions. Color and image are stored as XML, the
 * form host through the enum converter and the report folder id through the key converter.
 */
using NorbeTix.UI.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form.FormHost;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Services.ServiceCatalog.ServiceCatalogItemHandlers;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ServiceCatalog
{
	/// <summary>
	/// One workflow catalog entry. What it opens (flow, URL, report, page) is decided by its handler,
	/// which also supplies the entry's actions.
	/// </summary>
	[DataContract]
	[ORMEntity("service_catalog_item")]
	[Writable]
	[Exportable]
	public class ServiceCatalogItem : AbstractServiceCatalogItem
	{
        /// <summary>
        /// Null when no handler is set; GetActions then returns an empty array.
        /// </summary>
        [ORMField(typeof(ORMWritableFieldConverter))]
        [WritableValue()]
        IServiceCatalogItemHandler handler;
        [DataMember]
        public IServiceCatalogItemHandler Handler
        {
            get { return handler; }
            set { handler = value; }
        }
        [ORMField()]
        [WritableValue()]
        int catalogItemOrder;
        [DataMember]
        public int CatalogItemOrder
        {
            get { return catalogItemOrder; }
            set { catalogItemOrder = value; }
        }
        [ORMField()]
        [WritableValue()]
        bool canSuggestToUser;
        [DataMember]
        public bool CanSuggestToUser
        {
            get { return canSuggestToUser; }
            set { canSuggestToUser = value; }
        }
        /// <summary>
        /// Kept through ORMXmlSerializedFieldConverter, so the whole DesignerColor value goes into
        /// one field.
        /// </summary>
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        [WritableValue()]
        DesignerColor color;
        [DataMember]
        public DesignerColor Color
        {
            get { return color; }
            set { color = value; }
        }
        [ORMField()]
        [WritableValue()]
        bool showOnMobile;
        [DataMember]
        public bool ShowOnMobile
        {
            get { return showOnMobile; }
            set { showOnMobile = value; }
        }
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        [WritableValue()]
        ImageInfo imageInfo;
        [DataMember]
        public ImageInfo ImageInfo
        {
            get { return imageInfo; }
            set { imageInfo = value; }
        }
        /// <summary>
        /// Stored through EnumFieldConverter.
        /// </summary>
        [ORMField(typeof(EnumFieldConverter))]
        [WritableValue()]
        PublishFormHostEnum publishFormHost;
        [DataMember]
        public PublishFormHostEnum PublishFormHost
        {
            get { return publishFormHost; }
            set { publishFormHost = value; }
        }
        [ORMField()]
        [WritableValue()]
        bool canRunOffline;
        [DataMember]
        public bool CanRunOffline
        {
            get { return canRunOffline; }
            set { canRunOffline = value; }
        }
        /// <summary>
        /// Set for items that list the reports of a folder.
        /// </summary>
        [ORMField(typeof(KeyFieldConverter))]
        [WritableValue()]
        string reportFolderId;
        /// <summary>
        /// Saved through KeyFieldConverter.
        /// </summary>
        [DataMember]
        public string ReportFolderId
        {
            get { return reportFolderId; }
            set { reportFolderId = value; }
        }

        /// <summary>
        /// The handler's service actions followed by its edit actions; none without a handler.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // Service actions come first, then edit actions, so callers see them in that order.
            List<BaseActionType> actions = new List<BaseActionType>();
            if (handler != null)
            {
                // A null array from the handler counts as empty, so AddRange never receives null.
                // The types argument does not narrow the list.
                actions.AddRange(handler.GetServiceActions(userContext, this) ?? new BaseActionType[0]);
                actions.AddRange(handler.GetEditActions(userContext, this) ?? new BaseActionType[0]);
            }
            return actions.ToArray();
        }
    }
}
