using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Data;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    /// <summary>
    /// Filters Element Registrations by a property on the ElementRegistration object.
    /// For example, to filter by the property "FolderID", set FieldName to "FolderID" and FieldValue to the ID of the folder.
    /// </summary>
    public class ByPropertyFilter : BaseIterationFilter
    {
        #region Public Properties

        private string fieldName;
        /// <summary>
        /// The name of the field, using the same name as the ElementRegistration property.
        /// Make sure it matches exactly, including case.
        /// </summary>
        public string FieldName
        {
            get { return fieldName; }
            set { fieldName = value; }
        }

        private object fieldValue;
        /// <summary>
        /// The value that must match for a config to be filtered in
        /// </summary>
        public object FieldValue
        {
            get { return fieldValue; }
            set { fieldValue = value; }
        }
        #endregion 

        #region Constructors

        /// <summary>
        /// The default constructor - set the properties FieldName and FieldValue
        /// </summary>
        public ByPropertyFilter()
        {
        }

        /// <summary>
        /// A shortcut constructor - in one line, set a filter up
        /// </summary>
        /// <param name="fieldName">The name of the property to look at, using the same name as the ElementRegistration property.</param>
        /// <param name="fieldValue">The value of that property that the filter must match.</param>
        public ByPropertyFilter(string fieldName, object fieldValue)
        {
            this.FieldName = fieldName;
            this.FieldValue = fieldValue;
        }

        #endregion 

        #region Protected Methods

        /// <exclude/>
        protected override bool Check(ElementRegistration element)
        {
            // Check runs per element in memory, while GetConditions builds the equivalent SQL;
            // both resolve FieldName the same way, so a name that fails here also fails there.
            if(element == null)
                throw new ArgumentNullException("element");

            // Use reflection to get the member
            DataMemberAccessor dataField = DataUtilities.GetDataMemberAccessor(typeof(ElementRegistration), this.FieldName);
            // The lookup is by exact property name, so a name differing only in case is reported
            // as missing rather than matched.
            if(dataField == null)
                throw new LoggedException("ElementRegistration does not have a property called " + FieldName);

            object val = dataField.GetValue(element);
            // A null property matches only a null FieldValue, mirroring the IsNull condition used
            // in the query.
            if(val == null && FieldValue == null)
                return true;
            // object.Equals compares boxed values by type too, so an int FieldValue never equals a
            // long property holding the same number.
            return object.Equals(val, FieldValue);
        }
        #endregion


        #region Public Methods
        /// <exclude/>
        /// <summary>
        /// Gets the conditions.
        /// </summary>
        /// <param name="statement">The statement.</param>
        public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
        {
            // Use reflection to get the member
            DataMemberAccessor dataField = DataUtilities.GetDataMemberAccessor(typeof(ElementRegistration), this.FieldName);
            if (dataField == null)
                throw new LoggedException("ElementRegistration does not have a property called " + FieldName);

            // The column name comes from the ORM attribute, which can differ from the property
            // name used in FieldName.
            string fieldName = ORMFieldAttribute.Of(dataField).GetFieldName(dataField);
            if(fieldName == null)
                throw new LoggedException("ElementRegistration Field " + FieldName + " is not an ORM Field");

            // SQL equality never matches NULL, so a null FieldValue must become an IsNull
            // condition rather than Equals with null.
            if (FieldValue == null)
            {
                return new WhereCondition[] { new FieldWhereCondition(fieldName, QueryMatchType.IsNull, null) };
            }

            return new WhereCondition[] { new FieldWhereCondition(fieldName, QueryMatchType.Equals, this.FieldValue) };
        }
        #endregion
    }
}
