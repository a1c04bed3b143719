/*
 * Base class for entities managed by the platform. It holds the shared audit fields (name,
 * description, state, created, modified, archived, tags), which are persisted through ORM field
 * attributes. It builds an HTML description of itself by reflecting over its public properties. It
 * also hooks into the ORM save, delete and undelete lifecycle. BeforeSave stamps the audit fields
 * from the acting user context, adjusts them during instance startup or after an import, refreshes
 * the tag text and runs registered listeners. Read and Save carry tags and extension data through
 * streams, and AfterSave applies tags that Read left pending. The lazily loaded extension data
 * relationship is shared by the dirty check, the action lookup, save, delete and undelete.
 */
using System;
using TorveNor.Data.ORMapper;
using System.Reflection;
using System.Net;
using System.Text;
using System.Runtime.Serialization;
using TorveNor.Design.Report.Tiles;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.DataStructure;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Services.Tagging;
using System.Linq;
using System.Collections.Concurrent;
using TorveNor.ServiceLayer.Services.Session;
using RenroNix;
using TorveNor.ServiceLayer.Services.EntityDetails;
using TorveNor.Design.EntityActions;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.Design.Report;

namespace TorveNor.ServiceLayer
{
	/// <summary>
	/// Base class for any class wishing to be managed within the platform.
	/// </summary>
	[ORMEntity()]
	[DataContract()]
    [ORMEntityTrigger()]
    [CategoryClassification(-10, "Data")]
    public abstract partial class AbstractEntity : BaseORMEntityWithLogicalDelete, IPlatformEntity, IIdentifiedEntity,
        IWritable, IObjectDumpDescribeMe, IArchivedEntity, ILogicalDeleteEntity, IORMEntity, IExportAssembly, IORMEntityWithChangeDates
    {
        /// <summary>
        /// Backing field for EntityName. Its setter converts custom HTML to ASCII before the value
        /// lands here.
        /// </summary>
        [WritableValue()]
	    [ORMField()]
	    private String entityName = null;
        /// <summary>
        /// Stored through TextFieldConverter and may hold rich HTML. The EntityDescription getter
        /// can overwrite it with generated text.
        /// </summary>
        [WritableValue()]
        [ORMField(typeof(TextFieldConverter))]
        private String entityDescription = null;
        /// <summary>
        /// Starts at tick zero in UTC. BeforeSave fills it on the first normal save, when createdBy
        /// is still empty. During startup with created-by hiding, it is reset to now if it lies
        /// more than 20000 days in the past.
        /// </summary>
        [WritableValue()]
        [ORMField()]
        private System.DateTime createdOnDate = new DateTime(0, DateTimeKind.Utc);
        [WritableValue()]
        [ORMField()]
		private String createdBy = null;
        /// <summary>
        /// Overwritten with the current time on every path through BeforeSave.
        /// </summary>
        [WritableValue()]
        [ORMField()]
        private System.DateTime modifiedDate = new DateTime(0, DateTimeKind.Utc);
        /// <summary>
        /// BeforeSave sets this to the acting user's string, or to a dashed marker during startup
        /// or import. A value of "-Import-" sends BeforeSave into its import path.
        /// </summary>
        [WritableValue()]
        [ORMField()]
        private String modifiedBy = null;
        /// <summary>
        /// Changed through the State property, whose setter runs the StateChanging and
        /// StateChangeCompleted hooks around the assignment.
        /// </summary>
        [WritableValue()]
        [ORMField()]
        [ValueTile()]
        private String state = null;
        [WritableValue()]
        [ORMField()]
        private Boolean archived = false;
        [WritableValue()]
        [ORMField()]
        private String archivedBy = null;
        [WritableValue()]
        [ORMField()]
        private System.DateTime archivedDate = new DateTime(0, DateTimeKind.Utc);
        /// <summary>
        /// Tags joined with ", ". BeforeSave refreshes it only when the instance status is Started
        /// and the entity already has a key.
        /// </summary>
        [WritableValue()]
        [ORMField("all_tags_data")]
        private String allTagsData = null;

        /// <summary>
        /// Lazy relationship keyed by extension_id. FetchDeleted lets a soft-deleted extension row
        /// still load, which AfterUndelete needs. MyType and MyPk can be read without loading
        /// Value, and WasFetched tells whether Value has been loaded.
        /// </summary>
        internal ORMRelationship<AbstractEntityExtensionData> extensionData = new ORMRelationship<AbstractEntityExtensionData>("extension_id", ORMRelationshipType.KeyContained, true) { Lazy = true, FetchDeleted = true };

        /// <summary>
        /// GetEntityActions calls this first and then lets the extension data adjust the returned
        /// array.
        /// </summary>
        public abstract BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types);

        /// <summary>
        /// Shared logger for all entities. AfterDelete creates its own logger with the same name.
        /// </summary>
        private static Log log = new Log("Entities");

        /// <summary>
        /// Splits the camel-case runtime type name into a readable name. ToString uses it, and
        /// AfterSave passes it as the display name when adding tags.
        /// </summary>
        public virtual string GetEntityShortName()
        {
            return StringUtils.SplitCamelCaseString(this.GetType().Name, false);
        }

        /// <summary>
        /// How prominent the entity is in text search; entities that matter more override this.
        /// </summary>
        public virtual TextSearchLevel GetTextSearchLevel()
        {
            return TextSearchLevel.Secondary;
        }

        /// <summary>
        /// Chooses between the live and the deleted layout by the Deleted flag, and wraps the
        /// result in html and body tags. Subclasses customise the Fill methods; DescribeObject
        /// converts this HTML to plain text.
        /// </summary>
        public virtual string GetEntityDescription()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("<html><body>");
            if (!this.Deleted)
            {
                this.FillDescription(builder);
            } else
            {
                this.FillDescriptionOfDeletedEntity(builder);
            }
            builder.Append("</body></html>");
            return builder.ToString();
        }


        /// <summary>
        /// Shows only the name, a fixed Deleted state and, when DeletedBy is set, who deleted the
        /// entity and when. Text is HTML encoded and the date is converted to user time.
        /// </summary>
        protected virtual void FillDescriptionOfDeletedEntity(StringBuilder sb)
        {
            sb.Append("<p><span style=\"font-weight:bold\">Name: </span>");
            if (this.EntityName != null)
            {
                sb.AppendFormat("<span>{0}</span>", WebUtility.HtmlEncode(this.EntityName));
            }
            sb.Append("</p>");
            sb.Append("<p><span style=\"font-weight:bold\">State: </span>");
            sb.Append("<span>Deleted</span>");
            sb.Append("</p>");
            if (!String.IsNullOrEmpty(DeletedBy))
            {
                sb.AppendFormat("<p><span style=\"font-weight:bold\">Deleted by: </span>");
                sb.AppendFormat("<span>{0}</span>", WebUtility.HtmlEncode(DeletedBy));
                sb.Append("</p>");
                sb.AppendFormat("<p><span style=\"font-weight:bold\"> on: </span>");
                sb.AppendFormat("<span>{0}</span>", DeletedOn.ToUserTime().ToString());
                sb.Append("</p>");
            }

        }

        /// <summary>
        /// Writes the name, state, description and audit lines first, then a Properties section.
        /// That section lists the remaining public properties through GetPropertyDescription,
        /// ordered by GetPropertyOrder.
        /// </summary>
        protected virtual void FillDescription(StringBuilder sb)
        {            
            sb.Append("<p><span>Name: </span>");
            if (this.EntityName != null)
            {
                sb.AppendFormat("<span style=\"font-weight:bold\">{0}</span>", WebUtility.HtmlEncode(this.EntityName));
            }
            sb.Append("</p>");
            if (!String.IsNullOrEmpty(State))
            {
                sb.AppendFormat("<p><span>State: </span>");
                sb.AppendFormat("<span style=\"font-weight:bold\">{0}</span>", WebUtility.HtmlEncode(State));
                sb.Append("</p>");
            }
            if (!String.IsNullOrEmpty(EntityDescription))
            {
                sb.Append("<p><span>Description: </span>");
                // When the description is a full HTML document, only its body's inner HTML is
                // inserted. Otherwise the raw field is written in bold; reading the field rather
                // than the property avoids running description generation a second time.
                var body = StringUtils.GetBodyInnerHtml(EntityDescription);
                if(!String.IsNullOrEmpty(body))
                {
                    sb.Append(body);
                }
                else
                {
                    sb.AppendFormat("<span style=\"font-weight:bold\">{0}</span>", entityDescription);
                }
                sb.Append("</p>");
            }
            // Compares creation and modification at the resolution of the culture's short date and
            // short time formats. For example, with a minute-level short time, a creation at
            // 10:15:03 and a modification at 10:15:40 match, so the "Last modified" block is left
            // out.
            bool modifiedOnCreation = CreatedOnDate.ToShortDateString() == ModifiedDate.ToShortDateString()
                && CreatedOnDate.ToShortTimeString() == ModifiedDate.ToShortTimeString();

            sb.Append("<p><span>Created by: </span>");
            if (!String.IsNullOrEmpty(CreatedBy))
            {
                sb.AppendFormat("<span style=\"font-weight:bold\">{0}</span>", WebUtility.HtmlEncode(CreatedBy));
            }
            sb.Append("</p>");
            sb.AppendFormat("<p><span> on: </span>");
            sb.AppendFormat("<span style=\"font-weight:bold\">{0}</span>", CreatedOnDate.ToUserTime().ToString());
            sb.Append("</p>");

            if (!modifiedOnCreation)
            {
                sb.Append("<p><span>Last modified by: </span>");
                if (!String.IsNullOrEmpty(ModifiedBy))
                {
                    sb.AppendFormat("<span style=\"font-weight:bold\">{0}</span>", WebUtility.HtmlEncode(ModifiedBy));
                }
                sb.Append("</p>");
                sb.AppendFormat("<p><span> on: </span>");
                sb.AppendFormat("<span style=\"font-weight:bold\">{0}</span>", ModifiedDate.ToUserTime().ToString());
                sb.Append("</p>");
            }
            // The archived block appears only when the flag is set. The name is encoded, and the
            // date is converted to user time.
            if (Archived)
            {
                sb.Append("<p><span>Archived by: </span>");
                if (!String.IsNullOrEmpty(ArchivedBy))
                {
                    sb.AppendFormat("<span style=\"font-weight:bold\">{0}</span>", WebUtility.HtmlEncode(ArchivedBy));
                }
                sb.AppendFormat("<span> on: </span>");
                sb.AppendFormat("<span style=\"font-weight:bold\">{0}</span>", ArchivedDate.ToUserTime().ToString());
                sb.Append("</p>");
            }
            sb.Append("<p></p>");
            sb.Append("<p><span style=\"font-weight:bold\">Properties</span></p>");
            sb.Append("<p></p>");            

            // Keeps public instance properties that have no ExcludeInDescription declared directly
            // on them and no PropertyHiddenAttribute of any kind. Only the attribute's presence is
            // checked, so a PropertyHidden(false) property is excluded too. The base audit
            // properties carry ExcludeInDescription because they are already printed above.
            var properties = GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty).Where(p => p.GetCustomAttributes(typeof(ExcludeInDescription), false).Length == 0 && (p.GetCustomAttributes<PropertyHiddenAttribute>().Count()) == 0).ToArray();
            // Properties without OrderInDescription get int.MaxValue and therefore sort after
            // every ordered property.
            Array.Sort(properties, (a,b) => GetPropertyOrder(a).CompareTo(GetPropertyOrder(b)));
                        
            foreach (PropertyInfo prop in properties)
            {
                String propValue = this.GetPropertyDescription(prop);
                if (propValue != null)
                {
                    sb.AppendFormat("<p>{0}</p>", propValue);
                }
            }
        }

        /// <summary>
        /// Returns the first OrderInDescription.Order, or int.MaxValue when there is none. For
        /// example, orders 5, none and 1 sort as 1, 5, then the unordered one.
        /// </summary>
        private int GetPropertyOrder(PropertyInfo prop)
        {
            OrderInDescription[] orders = (OrderInDescription[])prop.GetCustomAttributes(typeof(OrderInDescription), false);
            if (orders.Length == 0) return int.MaxValue;
            return orders[0].Order;
        }

        /// <summary>
        /// Extracts the Property's Display Name and Value for use in the description.
        /// </summary>
        /// <param name="prop">Property to extract Display Name for</param>
        /// <returns>String representation of Property and Value</returns>
        private String GetPropertyDescription(PropertyInfo prop)
        {
            // A null value produces no line (null return). A getter that throws is logged at Info
            // level and rendered as "Name: (Exception)", so one failing property does not stop the
            // whole description.
            Object idVal = null;

            try
            {
                idVal = prop.GetValue(this, null);
                if (idVal == null)
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                log.Info(e, "Error fetching property value for description");
                return String.Format("<span>{0}: (Exception)</span>", prop.Name);
            }

            String displayName = null;
            // The label comes from a DescriptionAttribute when present, otherwise from the
            // property name. Either way it is later split by camel case.
            Object[] attribs = prop.GetCustomAttributes(typeof(System.ComponentModel.DescriptionAttribute), false);
            if (!ArrayUtilities.IsEmpty(attribs))
            {
                displayName = ((System.ComponentModel.DescriptionAttribute)attribs[0]).Description;
            }

            if (displayName == null) displayName = prop.Name;

            // An empty array is omitted. Items are rendered in bold and comma-separated, with no
            // comma after the last one, so two items "a" and "b" give "a, " then "b". The label
            // here comes from prop.Name, not from the DescriptionAttribute.
            if (idVal != null && prop.PropertyType.IsArray)
            {
                Array arr = (Array)idVal;
                int numItems = arr.GetLength(0);
                if (numItems == 0) return null;

                StringBuilder ret = new StringBuilder();
                ret.AppendFormat("<span>{0}: </span>", StringUtils.SplitCamelCaseString(prop.Name, false));
                for (int i = 0; i < numItems; i++)
                {
                    if (i == numItems - 1)
                    {
                        ret.AppendFormat("<span style=\"font-weight:bold\">{0}</span>", GetObjectDescription(arr.GetValue(i)));
                    }
                    else
                    {
                        ret.AppendFormat("<span style=\"font-weight:bold\">{0}, </span>", GetObjectDescription(arr.GetValue(i)));
                    }
                }
                ret.Append("<p></p>");
                return ret.ToString();
            }
            else
            {
                if (idVal != null){
                    // Date values are converted to user time unless the property, or one it
                    // inherits from, carries DateEditorAttribute. In that case the value is shown
                    // exactly as stored.
                    if (prop.PropertyType.Equals(typeof(DateTime)) || 
                        prop.PropertyType.Equals(typeof(DateTime?)))
                    {
                        object[] editorAttribs = prop.GetCustomAttributes(typeof(DateEditorAttribute), true);
                        bool isInUserTime = editorAttribs == null || editorAttribs.Length == 0;
                        return String.Format("<span>{0}: </span><span style=\"font-weight:bold\">{1}</span>", StringUtils.SplitCamelCaseString(displayName, false), GetDateTimeObjectDescription(idVal, isInUserTime));
                    }
                }
                // An empty rendering makes the whole line disappear, because the caller skips null
                // results.
                String objDesc = GetObjectDescription(idVal);
                if (String.IsNullOrEmpty(objDesc)) return null;
                return String.Format("<span>{0}: </span><span style=\"font-weight:bold\">{1}</span>", StringUtils.SplitCamelCaseString(displayName, false), objDesc);   
            }
        }

        /// <summary>
        /// Null becomes an empty string, which makes GetPropertyDescription drop the line. Dates go
        /// through user-time conversion, and everything else is shown as its ToString result, HTML
        /// encoded.
        /// </summary>
        private string GetObjectDescription(object o)
        {
            if (o == null) return String.Empty;
            if (o.GetType().Equals(typeof(AbstractEntity)))
            {
                return (o as AbstractEntity).GetEntityDescription();
            }
            else if(o is DateTime || o is DateTime?)
            {
                return GetDateTimeObjectDescription(o, true);
            }
            return WebUtility.HtmlEncode(o.ToString());
        }

        /// <summary>
        /// With isTranslated set, a DateTime is converted to user time before formatting. Otherwise
        /// the stored value is formatted as is; null gives an empty string.
        /// </summary>
        private String GetDateTimeObjectDescription(object o, bool isTranslated)
        {
            if (o == null) return String.Empty;
            if (isTranslated)
            {
                if (o is DateTime)
                {
                    o = ((DateTime)o).ToUserTime();
                }
                else if(o is DateTime?)
                {
                    if ((o as DateTime?).HasValue)
                        o = ((DateTime?)o).Value.ToUserTime();
                }
            }
            return o.ToString();
        }



        #region IWritable members

        /// <summary>
        /// Serialized for clients and filled by BeforeSave from the tagging service. No setter
        /// logic runs, so the value is stored exactly as given.
        /// </summary>
        [DataMember()]
        [PropertyHidden(false)]
        public String AllTagsData
        {
            get
            {
                return allTagsData;
            }
            set
            {
                allTagsData = value;
            }
        }

	    /// <summary>
	    /// Required by EmptyStringRule and placed first in the Data classification (-100). It is
	    /// excluded from the reflected Properties section because FillDescription prints it at the
	    /// top.
	    /// </summary>
	    [DataMember]
        [PropertyClassification(new[] { "Data" }, "Name", -100)]
        [ExcludeInDescription()]
        [EmptyStringRule("Name is Required")]
        public virtual String EntityName 

        {
            get { return entityName; }
            // Null is stored as null. Any other value is passed through ConvertCustomHtmlToAscii,
            // so reading the property back may not return the exact string that was assigned.
            set
            {
                entityName = value;
                if (entityName != null)
                {
                    entityName = StringUtils.ConvertCustomHtmlToAscii(entityName);
                }
            }
        }

        /// <summary>
        /// Looks up the data structure by full type name on every read. The result is true unless
        /// that structure is an EntityDataStructure with ShowDescriptionOnAdd off.
        /// BooleanPropertyHidden on EntityDescription uses this value to hide the field.
        /// </summary>
        [ExcludeInDescription()]
        [PropertyHidden]
        public virtual bool ShowDescription
        {
            get
            {
                AbstractDataType dataStructure = DataStructureService.GetDataStructureByName(this.GetType().FullName);
                return dataStructure == null || (!(dataStructure is EntityDataStructure) ||
                    (dataStructure as EntityDataStructure).ShowDescriptionOnAdd);
            }
        }

        [DataMember()]
        [BooleanPropertyHidden(nameof(ShowDescription), false)]
        [PropertyClassification(new[] { "Data" }, "Description", -99)]
        [ExcludeInDescription()]
        [RichTextInputEditor()]
        public virtual String EntityDescription
        {
            // While a generation is running, the stored value is returned directly. This stops a
            // generator that reads EntityDescription from re-entering generation.
            get {
                if (entityDescriptionIsGeneratedNow)
                {
                    return entityDescription;
                }
                // Without an element registration for EntityDescription, the stored text is
                // returned unchanged.
                ElementRegistration entityDescriptionRegistration = DescriptionGenerationHelper.GetFirstElementRegistrationForField(this, GenerateDescriptionField.EntityDescription);
                if (entityDescriptionRegistration != null)
                {
                    // Regeneration happens when the stored text is empty, when the registration
                    // asks for it every time, or when the entity is dirty and the registration
                    // asks for it on dirty. For example, with text present, EveryTime off and
                    // OnDirty on, only a dirty entity regenerates.
                    bool regenerateDescription = string.IsNullOrEmpty(entityDescription);
                    if (!regenerateDescription)
                    {
                        if (entityDescriptionRegistration.GetExtensionData<DescriptionGeneratorExtensionData>().EveryTime)
                        {
                            regenerateDescription = true;
                        }
                    }
                    if (!regenerateDescription)
                    {
                        // IsDirty also counts a loaded extension data object that is dirty.
                        if (IsDirty())
                        {
                            if (entityDescriptionRegistration.GetExtensionData<DescriptionGeneratorExtensionData>().OnDirty)
                            {
                                regenerateDescription = true;
                            }
                        }
                    }
                    if (regenerateDescription)
                    {
                        // A failing generator clears the text and logs the registration name and
                        // id. The finally block resets the guard, so later reads can try again.
                        try
                        {
                            entityDescriptionIsGeneratedNow = true;
                            entityDescription = DescriptionGenerationHelper.GenerateDescription(this, entityDescriptionRegistration);
                        }
                        catch (Exception ex)
                        {
                            entityDescription = null;
                            log.Warn(ex, $"Error running ElementRegistration {entityDescriptionRegistration.Name} [id: {entityDescriptionRegistration.ComponentRegistrationId}] to generate EntityDescription");
                        }
                        finally
                        {
                            entityDescriptionIsGeneratedNow = false;
                        }
                    }
                }
                return entityDescription;
            }
            set
            {
                // Stored as given, but a later get may replace it when the regeneration conditions
                // hold.
                entityDescription = value;
            }
        }

        [DataMember()]
        [PropertyHidden(false)]
        [ExcludeInDescription()]
        public virtual String State
        {
            get
            {
                return state;
            }
            set
            {
                // StateChanging runs only when the value actually changes to a non-null state, and
                // it runs while the field still holds the old state. StateChangeCompleted runs
                // after every assignment. For example, assigning "Open" when the state is already
                // "Open", or assigning null, triggers only StateChangeCompleted.
                if (state != value)
                {
                    if (value != null)
                        StateChanging(state, value);
                }

                state = value;

                StateChangeCompleted(state);
            }
        }

        /// <summary>
        /// Called before the field is updated, so an override reading State still sees oldState.
        /// </summary>
        protected virtual void StateChanging(string oldState, string newState){}

        /// <summary>
        /// Called after every assignment to State, including repeats of the same value and null.
        /// </summary>
        protected virtual void StateChangeCompleted(string newState) { }

        /// <summary>
        /// Set by BeforeSave and shown in entity details. It is excluded from the reflected section
        /// because FillDescription prints it, converted to user time.
        /// </summary>
        [DataMember()]
        [PropertyHidden()]
        [ExcludeInDescription()]
        [IncludePropertyInEntityDetails]
        public System.DateTime CreatedOnDate
        {
            get
            {
                return createdOnDate;
            }
            set
            {
                createdOnDate = value;              
            }
        }

        /// <summary>
        /// Set to the current time by every BeforeSave, so after a save it always reflects that
        /// save.
        /// </summary>
        [DataMember()]
        [PropertyHidden()]
        [ExcludeInDescription()]
        [IncludePropertyInEntityDetails]
        public System.DateTime ModifiedDate
        {
            get
            {
                return modifiedDate;
            }
            set
            {
                modifiedDate = value;               
            }
        }

        /// <summary>
        /// Filled once on the first normal save, or forced to "SYSTEM" when created-by hiding
        /// applies.
        /// </summary>
        [DataMember()]
        [PropertyHidden()]
        [ExcludeInDescription()]
        [IncludePropertyInEntityDetails]
        public String CreatedBy
        {
            get
            {
                return createdBy;
            }
            set
            {
                createdBy =  value;
            }
        }

        /// <summary>
        /// Holds either the acting user's string or the dashed marker set during startup and
        /// imports. The value "-Import-" is read by BeforeSave as an import request.
        /// </summary>
        [DataMember()]
        [PropertyHidden()]
        [ExcludeInDescription()]
        [IncludePropertyInEntityDetails]
        public String ModifiedBy
        {
            get
            {
                return modifiedBy;
            }
            set
            {
                modifiedBy = value;                
            }
        }

        /// <summary>
        /// When true, FillDescription adds an archived-by block.
        /// </summary>
        [DataMember()]
        [PropertyHidden()]
        [ExcludeInDescription()]
        public Boolean Archived
        {
            get
            {
                return archived;
            }
            set
            {
                archived = value;                
            }
        }

        /// <summary>
        /// Shown in the archived block only when it is not empty.
        /// </summary>
        [DataMember()]
        [PropertyHidden()]
        [ExcludeInDescription()]
        public String ArchivedBy
        {
            get
            {
                return archivedBy;
            }
            set
            {
                archivedBy =  value;                
            }
        }

        /// <summary>
        /// Converted to user time when shown in the archived block.
        /// </summary>
        [DataMember()]
        [PropertyHidden()]
        [ExcludeInDescription()]
        public System.DateTime ArchivedDate
        {
            get
            {
                return archivedDate;
            }
            set
            {
                archivedDate =  value;                
            }
        }

        /// <summary>
        /// The types argument is replaced by the types derived from the user context's display
        /// type. The extension data's own GetEntityActions is called only when its type declares
        /// one of its own. The result is never null.
        /// </summary>
        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            types = DisplayTypeHelper.ConvertDisplayTypeToEntityActionType(userContext.DisplayType);
            var data = this.GetActions(userContext, types);
            if (extensionData.MyType != null)
            {
                bool hasExtActions = false;
                // The extension type is resolved from the name stored on the relationship. Because
                // of the && order, ExtensionData, and any lazy load it causes, is touched only
                // when that type adds actions.
                Type extDataType = TypeUtilities.FindTypeByFullName(extensionData.MyType, true);
                if(extDataType != null)
                {
                    if(!hasActions.TryGetValue(extDataType, out hasExtActions))
                    {                        
                        // Computed once per extension type and cached in hasActions, so the
                        // reflection runs only on the first call.
                        hasExtActions = extDataType.GetMethod(nameof(GetEntityActions)).DeclaringType != typeof(AbstractEntityExtensionData);
                        hasActions[extDataType] = hasExtActions;
                    }
                    if(hasExtActions && this.ExtensionData != null)
                    {
                        data = this.ExtensionData.GetEntityActions(data, types);
                    }
                }
            }
            return data ?? new BaseActionType[0];
        }

        /// <summary>
        /// Process-wide cache shared across threads. Concurrent first calls may both compute a
        /// value, but they store the same result.
        /// </summary>
        private static ConcurrentDictionary<Type, bool> hasActions = new ConcurrentDictionary<Type, bool>();

        /// <summary>
        /// Returns the primary key as text, passing false to GetPrimaryKeyValue.
        /// </summary>
        public string GetEntityId()
        {
            return GetPrimaryKeyValue(false);
        }

        /// <summary>fixes createdOn and createdBy before save</summary>
        public override void BeforeSave()
        {
            // The extension is told first, so any changes it makes are in place before the audit
            // fields are stamped.
            if (this.ExtensionData != null)
            {
                this.ExtensionData.OwningEntitySaving(this);
            }

            // Picks the acting context. It uses the root context, or the system context when there
            // is no root. When the root is a system context but the current context is a real
            // user's, the current one is used so that the audit fields name that user.
            AbstractUserContext rootUserContext = UserContextHolder.GetRootUserContext();
            if (rootUserContext == null)
            {
                rootUserContext = SessionService.GetInstance().GetSystemUserContext();
            }
            else
            {
                AbstractUserContext currentUserContext = UserContextHolder.GetCurrent();
                if (currentUserContext != rootUserContext && rootUserContext is SystemUserContext)
                {
                    if (currentUserContext != null && !(currentUserContext is SystemUserContext))
                    {
                        rootUserContext = currentUserContext;
                    }
                }

            }
            // Every path below needs an account, so a context without one aborts the save with a
            // LoggedException.
            if (rootUserContext.GetAccount() == null)
            {
                throw new LoggedException("null account gotten from current UserContext");
            }

            // During startup with created-by hiding on, the creator becomes "SYSTEM" and the
            // modifier becomes a dashed marker. The creation date is reset only when it is more
            // than 20000 days before now.
            if (Settings.InstanceSettings != null && Settings.InstanceSettings.Status == InstanceStatus.Starting &&  Settings.GetSettings().HideCreatedByOnImport)
            {
                if (this.createdOnDate < DateUtilities.Now().Subtract(TimeSpan.FromDays(20000)))
                {
                    this.createdOnDate = DateUtilities.Now();
                }

                this.createdBy = "SYSTEM";
                this.modifiedBy = "-----------";
                this.modifiedDate = DateUtilities.Now();
            }
            else if (Settings.InstanceSettings != null && Settings.InstanceSettings.Status == InstanceStatus.Starting)
            {
                // keep the createdBy
                this.modifiedBy = "-----------";
                this.modifiedDate = DateUtilities.Now();
            }
            else if (this.modifiedBy == "-Import-")
            {
                if (Settings.GetSettings().HideCreatedByOnImport)
                {
                    this.createdBy = "SYSTEM";
                }
                this.modifiedBy = "-----------";
                this.modifiedDate = DateUtilities.Now();
            }
            else
            {
                // The creator and creation date are set only once, while createdBy is empty. Every
                // normal save updates the modifier and the modified date.
                if(String.IsNullOrEmpty(this.createdBy))
                {
                    this.createdBy = rootUserContext.GetCurrentUserString();
                    this.createdOnDate = DateUtilities.Now();
                }
                this.modifiedBy = rootUserContext.GetCurrentUserString();
                this.modifiedDate = DateUtilities.Now();
            }

            // The extension is touched only if it was already loaded, so saving never triggers a
            // lazy load. It takes this entity's key, and its declared target type must match this
            // exact type or the save throws.
            if (this.extensionData.WasFetched() && this.extensionData.Value != null)
            {
                this.extensionData.Value.EntityId = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(this, true);
                if(this.extensionData.Value.ExtensionForType.FullName != this.GetType().FullName)
                {
                    throw new LoggedException($"Extension Data Type {this.GetType().FullName} is wrong");
                }
                this.extensionData.Value.EntityTypeName = this.GetType().FullName;
            }
            // Tags are read with a new SystemUserContext, and only for entities that already have
            // a key. A null result leaves allTagsData unchanged, while an empty array yields an
            // empty string.
            if (Settings.InstanceSettings != null && Settings.InstanceSettings.Status == InstanceStatus.Started)
            {
                String id = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(this, false);
                if (id != null)
                {
                    String[] tags = TaggingService.Instance.GetTags(new SystemUserContext(), id, this.GetType().FullName);
                    if (tags != null)
                    {
                        allTagsData = String.Join(", ", tags);
                    }
                }
            }

            // Before-save listeners run after the audit fields are stamped and before the base
            // save logic.
            var listeners = EntitySaveRegistration.GetListenersForType(this.GetType(), EntitySaveType.BeforeSave);
            if (listeners != null)
            {
                Array.ForEach(listeners, l => l.Process(this));
            }


            base.BeforeSave();
        }

        /// <summary>
        /// Gives "[short name] name" when a name is set, otherwise the base string. For example, a
        /// named entity "Pump" prints as its short type name in brackets followed by "Pump".
        /// </summary>
        public override string ToString()
        {
            if (!String.IsNullOrEmpty(EntityName))
            {
                return String.Format("[{0}] {1}", GetEntityShortName(), this.EntityName);
            }
            return base.ToString();
        }

        #endregion

        #region IExportAssembly Members

        /// <summary>
        /// Always includes this type's assembly. It adds the extension's assembly only when that
        /// assembly is different, and drops any assembly for which CreateFromAssembly returns null.
        /// </summary>
        public virtual ExportAssemblyDependency[] GetAssemblyDependencies()
        {
            var assemblies = new List<Assembly>();
            assemblies.Add(GetType().Assembly);
            if (ExtensionData != null && !assemblies.Contains(ExtensionData.GetType().Assembly))
            {
                assemblies.Add(ExtensionData.GetType().Assembly);
            }
            return assemblies.Select(ass => ExportAssemblyDependency.CreateFromAssembly(ass)).Where(aa => aa != null).ToArray();
        }

        #endregion

        #region Extension Data ORM

        /// <summary>
        /// Reading this loads the lazy relationship through Value.
        /// </summary>
        [PropertyHidden]
        [WritableValue()]
        public AbstractEntityExtensionData ExtensionData
        {
            get { return extensionData.Value; }
            set
            {
                // Dirty and fetched state are captured before the assignment. The checksum is
                // updated only if the relationship was not yet loaded and the entity was not
                // already dirty.
                var isAlreadyDirty = IsDirty();
                var alreadyFetched = extensionData.WasFetched();
                var prevExtensionData = extensionData.Value != null;
                extensionData.Value = value;
                if(prevExtensionData && value == null)
                {
                    // Clearing an extension that existed is logged together with the current stack
                    // trace.
                    log.Warn("Extension object on {0} is being unset {1}", this, Environment.StackTrace);
                }
                if(!alreadyFetched && !isAlreadyDirty)
                {
                    this.UpdateCheckSum();
                }
            }
        }

        /// <summary>
        /// Returns null when no extension type name is recorded on the relationship or that name
        /// cannot be resolved. Only the stored name is read, so Value is not loaded.
        /// </summary>
        public Type GetExtensionType()
        {
            Type ret = null;
            if (extensionData.MyType != null)
            {
                ret = TypeUtilities.FindTypeByFullName(extensionData.MyType, true);
            }
            return ret;
        }


       /// <summary>
       /// Returns the extension's key held on the relationship, without loading the extension
       /// object.
       /// </summary>
       public String GetExtensionId()
        {
            return extensionData.MyPk;
        }
        /// <summary>
        /// Returns true if the entity itself is dirty. Otherwise it checks the extension only when
        /// it is already loaded, so a dirty check never forces a lazy load.
        /// </summary>
        public override bool IsDirty()
        {
          var isMasterDirty=  base.IsDirty();
            if (isMasterDirty)
                return true;

            if(extensionData.WasFetched() && this.extensionData.Value != null)
                return this.extensionData.Value.IsDirty();

            return isMasterDirty;
        }

        /// <summary>
        /// Returns null when there is no extension. It throws LoggedException when the extension is
        /// not a T, rather than returning null.
        /// </summary>
        public T GetExtensionData<T>() where T : AbstractEntityExtensionData
        {
            var data = ExtensionData;
            if (data != null)
            {
                if(!(data is T))
                {
                    throw new LoggedException("ExtensionData is of type " + data.GetType().FullName + " while API was asking for " + typeof(T).FullName);
                }
                return (T)data;
            }
            return default(T);
        }
        #endregion

        #region ORM

        /// <summary>
        /// The base delete logic runs first, then the before-delete listeners registered for this
        /// type.
        /// </summary>
        public override void BeforeDelete()
        {
            base.BeforeDelete();

            var listeners = EntitySaveRegistration.GetListenersForType(this.GetType(), EntitySaveType.BeforeDelete);
            if (listeners != null)
            {
                Array.ForEach(listeners, l => l.Process(this));
            }
        }

        /// <summary>
        /// The extension row is deleted by its runtime type and id. A failure is rethrown as
        /// LoggedException, so the base after-delete logic and the listeners do not run.
        /// </summary>
        public override void AfterDelete()
        {
            if (this.ExtensionData != null && !String.IsNullOrEmpty(this.ExtensionData.ExtensionId))
            {
                new Log("Entities").Debug("deleting entity extension data. Type:'{0}', ID:'{1}'", ExtensionData.GetType(), ExtensionData.ExtensionId);
                DynamicORM orm = new DynamicORM();
                try
                {
                    orm.Delete(ExtensionData.GetType(), ExtensionData.ExtensionId);
                }
                catch (Exception e)
                {
                    throw new LoggedException(String.Format("error deleting entity extension data Type:'{0}', ID:'{1}'", ExtensionData.GetType(), ExtensionData.ExtensionId), e);
                }
            }
            base.AfterDelete();

            var listeners = EntitySaveRegistration.GetListenersForType(this.GetType(), EntitySaveType.AfterDelete);
            if (listeners != null)
            {
                Array.ForEach(listeners, l => l.Process(this));
            }

            // When the root context has a client event session and other objects depend on this
            // one, the root account gets a popup. It states how many dependents there are and
            // carries an action that opens this entity for undelete.
            if (UserContextHolder.GetRootUserContext()?.ClientEventSessionId != null && ArrayUtilities.IsNotEmpty(ModuleResourceDependency.GetDependenciesToObject(this.GetType().FullName, this.GetPrimaryKeyValue(false))))
            {
                NotificationService.Instance.SendPopupNotificationToAccount(
                    UserContextHolder.GetRootUserContext(),
                    UserContextHolder.GetRootUserContext().GetAccount().AccountID,
                    UserIdentifierType.AccountID,

                    new NotificationMessage("Delete Warning",
                        $"{GetType().Name}:{GetPrimaryKeyValue(false)} is used by {ModuleResourceDependency.GetDependenciesToObject(GetType().FullName, GetPrimaryKeyValue(false)).Length} entities.  Click to undelete.")
                        { ActionEntities = new[] { new EntityReportAction(GetType(), GetPrimaryKeyValue(false)) } }
                );
            }
        }

        /// <summary>
        /// Clears the extension's deleted flag, user and date. Only those three columns are stored,
        /// then the extension's own AfterUndelete runs.
        /// </summary>
        public override void AfterUndelete()
        {
            base.AfterUndelete();
            if(this.ExtensionData != null)
            {
                this.ExtensionData.Deleted = false;
                this.ExtensionData.DeletedBy = null;
                this.ExtensionData.DeletedOn = DateTime.MinValue;

                DynamicORM orm = new DynamicORM();
                orm.Store(this.ExtensionData, false, false, "deleted", "deleted_by", "deleted_on");
                this.ExtensionData.AfterUndelete();
            }
        }

        /// <summary>
        /// Tags left pending by Read are added only if they are not already on the entity. The
        /// pending list is then cleared so a later save does not add them again.
        /// </summary>
        public override void AfterSave()
        {
            if (tempTagValues != null)
            {
                var existingTags = TaggingService.Instance.GetTags(UserContextHolder.GetCurrent(), ORMPrimaryKeyFieldAttribute.GetKeyOnObject(this, true), this.GetType().FullName);
                
                foreach (var tagToAdd in tempTagValues)
                {
                    if (existingTags == null || !existingTags.Contains(tagToAdd))
                    {
                        TaggingService.Instance.AddTag(UserContextHolder.GetCurrent(), ORMPrimaryKeyFieldAttribute.GetKeyOnObject(this, true), this.GetType().FullName,
                            this.GetEntityShortName(), tagToAdd);
                    }
                }
                tempTagValues = null;
            }

            // After-save listeners run before the base after-save logic.
            var listeners = EntitySaveRegistration.GetListenersForType(this.GetType(), EntitySaveType.AfterSave);
            if (listeners != null)
            {
                Array.ForEach(listeners, l => l.Process(this));
            }

            base.AfterSave();
        }

        #endregion

        #region Save and Read

        /// <summary>
        /// Tags are kept pending until AfterSave, when the entity has a key. Extension bytes are
        /// deserialized and assigned through the ExtensionData setter only when the result is an
        /// AbstractEntityExtensionData, so a missing or unreadable value leaves the current
        /// extension in place.
        /// </summary>
        public virtual void Read(ReadStream stream)
        {
            if (stream.ContainsValue("TagValues"))
            {
                tempTagValues = stream.GetValue<String[]>("TagValues");
            }
            if (stream.ContainsValue("extension_data_value"))
            {
                var allBytes = stream.GetValue("extension_data_value", typeof(byte[])) as byte[];
                var data = WritableHelper.Read(allBytes, ReferenceUpdatePolicy.Inherit) as AbstractEntityExtensionData;
                if (data != null)
                {
                    this.ExtensionData = data;
                }
            }
        }
        /// <summary>
        /// Writes the same keys that Read consumes. "TagValues" is written only when the entity has
        /// a key and at least one tag, and "extension_data_value" holds the extension serialized to
        /// bytes.
        /// </summary>
        public virtual void Save(WriteStream stream)
        {
            var thisType = GetType();
            var entityId = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(this, false);

            if (entityId != null)
            {
                var exTags = TaggingService.GetTagsForEntity(entityId, thisType.FullName);
                if (exTags != null && exTags.Length > 0)
                {
                    stream.Add("TagValues", exTags);
                }
            }

            if (this.ExtensionData != null)
            {
                stream.Add("extension_data_value", WritableHelper.Write(this.ExtensionData));
            }

        }
        

        #endregion

        /// <summary>
        /// Tags read by Read and waiting for AfterSave; null means nothing is pending.
        /// </summary>
        private String[] tempTagValues;
        /// <summary>
        /// Re-entrancy guard for description generation in the EntityDescription getter.
        /// </summary>
        private bool entityDescriptionIsGeneratedNow;

        /// <summary>
        /// Makes two fetches. The header row supplies the type name, and the full entity is then
        /// fetched as that type. Returns null when the id is unknown or the type cannot be
        /// resolved.
        /// </summary>
        public static AbstractEntity GetEntityById(String id)
        {
            EntityHeaderData data = orm.Fetch(id, false, false);
            if (data == null) return null;

            Type type = TypeUtilities.FindTypeByFullName(data.TypeName, true);
            if (type == null) return null;

            return orm.Fetch(type, id, false, false) as AbstractEntity;
        }

        /// <summary>
        /// Shared ORM over EntityHeaderData, used only for the type lookup in GetEntityById.
        /// </summary>
        private static ORM<EntityHeaderData> orm = new ORM<EntityHeaderData>();

        /// <summary>
        /// Gives a Plain Text description of this entity
        /// </summary>
        /// <returns>Plain Text description of this entity</returns>
        public String DescribeObject()
        {
            // The base GetEntityDescription always returns HTML. The null check covers overrides,
            // which fall back to ToString.
            String entityDescription = GetEntityDescription();
            if (entityDescription != null) {
                return StringUtils.HtmlToAscii(entityDescription);
            }
            return ToString();
        }

    }
}
