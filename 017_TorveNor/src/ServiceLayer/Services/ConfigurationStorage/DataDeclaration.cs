/*
 * Describes one named data item for the ORM and for export: its data type name, whether it is a
 * list, whether it is required, its sort position and an optional PropertyEditorAttribute. The
 * editor attribute has no column of its own. BeforeSave flattens it into a class name and, when
 * its type is writable, serialized bytes, and AfterRead rebuilds the object from those two fields.
 * Read and Save do the same job for the writable stream, under the editor_attribute_type and
 * editor_attribute keys. Equality ignores the id, the index and the editor attribute.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Log = TorveNor.Log;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [ORMEntity]
    [DataContract]
    [Writable]
    [Exportable]
    public class DataDeclaration : BaseORMEntity, ICloneableData, IWritable
    {
        internal const string DATA_DECLARATION_ID_FIELD = "data_declaration_id";
        internal const string NAME_FIELD = "name";
        internal const string DATA_TYPE_FIELD = "data_type";
        internal const string IS_LIST_FIELD = "is_list";
        internal const string IS_REQUIRED_FIELD = "is_required";
        internal const string INDEX_FIELD = "sort_index";

        [ORMPrimaryKeyField(DATA_DECLARATION_ID_FIELD)]
        [WritableValue]
        string dataDeclarationId;

        [ORMField(NAME_FIELD)]
        [WritableValue]
        string name;

        [ORMField(DATA_TYPE_FIELD)]
        [WritableValue]
        string dataType;

        /// <summary>
        /// Has no ORMField of its own; it reaches the database only through editorAttributeData and
        /// editorAttributeClassName.
        /// </summary>
        PropertyEditorAttribute editorAttribute;

        [ORMField(IS_LIST_FIELD)]
        [WritableValue]
        bool isList;

        [ORMField(IS_REQUIRED_FIELD)]
        [WritableValue]
        bool isRequired;

        /// <summary>
        /// Serialized editor attribute set in BeforeSave; null when there is no attribute or when
        /// its type is not writable.
        /// </summary>
        [ORMField]
        byte[] editorAttributeData;
        /// <summary>
        /// Full type name of the editor attribute. AfterRead uses it to build a default instance
        /// when no serialized bytes were stored.
        /// </summary>
        [ORMField]
        string editorAttributeClassName;

        [ORMField(INDEX_FIELD)]
        [WritableValue]
        int index;

        [DataMember]
        public string DataDeclarationId
        {
            get
            {
                return this.dataDeclarationId;
            }
            set
            {
                this.dataDeclarationId = value;
            }
        }

        [DataMember]
        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        [DataMember]
        public string DataType
        {
            get
            {
                return this.dataType;
            }
            set
            {
                this.dataType = value;
            }
        }

        [DataMember]
        public bool IsList
        {
            get
            {
                return this.isList;
            }
            set
            {
                this.isList = value;
            }
        }

        [DataMember]
        public bool IsRequired
        {
            get
            {
                return this.isRequired;
            }
            set
            {
                this.isRequired = value;
            }
        }

        [DataMember]
        public int Index
        {
            get
            {
                return this.index;
            }
            set
            {
                this.index = value;
            }
        }

        public PropertyEditorAttribute EditorAttribute
        {
            get
            {
                return this.editorAttribute;
            }
            set
            {
                this.editorAttribute = value;
            }
        }

        #region ICloneableData Members

        /// <summary>
        /// The copy gets the name, type and flags, and refers to the same editorAttribute object.
        /// The id and index are not copied, so the clone starts with a null id and an index of 0.
        /// </summary>
        public object CloneData()
        {
            return new DataDeclaration()
            {
                dataType = this.dataType,
                isList = this.isList,
                isRequired = this.isRequired,
                name = this.name,
                editorAttribute = this.editorAttribute
            };
        }

        #endregion

        #region IWritable Members

        public void Read(ReadStream stream)
        {
            
            #region Editor Attribute
            // When the key is absent, or holds a blank value, the current editorAttribute is left
            // unchanged.
            if (stream.ContainsValue("editor_attribute_type"))
            {
                String editorAttributeType = stream.GetValue<String>("editor_attribute_type");
                if (!String.IsNullOrWhiteSpace(editorAttributeType))
                {
                    Type t = TypeUtilities.FindTypeByFullName(editorAttributeType, true);
                    // An unknown type name only logs a warning and leaves editorAttribute
                    // unchanged, so reading continues.
                    if (t != null)
                    {
                        if (stream.ContainsValue("editor_attribute"))
                        {
                            // A stored value is read as the resolved type. Without one,
                            // Activator.CreateInstance builds a default instance, which needs a
                            // public parameterless constructor.
                            this.editorAttribute = (PropertyEditorAttribute) stream.GetValue("editor_attribute", t);
                        }
                        else
                        {
                            this.editorAttribute = (PropertyEditorAttribute) Activator.CreateInstance(t);
                        }
                    }
                    else
                    {
                        new Log("Designers").Warn(string.Format("editor attribute type '{0}' does not exist", editorAttributeType));
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Mirrors Read: the type name is always written for a present attribute, but the value
        /// only when its type is writable, so Read falls back to a default instance.
        /// </summary>
        public void Save(WriteStream stream)
        {
            #region Editor Attribute
            if (this.editorAttribute != null)
            {
                Type t = this.editorAttribute.GetType();
                stream.Add("editor_attribute_type", t.FullName);
                if (WritableHelper.IsWritable(t))
                {
                    stream.Add("editor_attribute", this.editorAttribute);
                }
            }
            #endregion
        }

        #endregion

        #region IBeforeAfterORM Members

        public override void BeforeSave()
        {
            // The base step runs first, then the editor attribute is flattened into its two ORM
            // fields.
            base.BeforeSave();

            #region Editor Attribute
            if (this.editorAttribute != null)
            {
                Type t = this.editorAttribute.GetType();
                // The class name is kept even when the type is not writable, so AfterRead can
                // still recreate a default instance.
                this.editorAttributeClassName = this.editorAttribute.GetType().FullName;

                if (WritableHelper.IsWritable(t))
                {
                    this.editorAttributeData = ObjectGraphSerializer.Serialize(this.editorAttribute);
                }
                else
                {
                    this.editorAttributeData = null;
                }
            }
            else
            {
                // Clearing both fields keeps a removed attribute from surviving in the stored row.
                this.editorAttributeData = null;
                this.editorAttributeClassName = null;
            }
            #endregion
        }

           

        /// <summary>
        /// Rebuilds the attribute only when a class name was stored. Serialized bytes take
        /// priority; without them a default instance of the named type is created. base.AfterRead
        /// runs last, after the attribute is in place.
        /// </summary>
        public override void AfterRead()
        {
            #region Editor Attribute
            if (this.editorAttributeClassName != null)
            {
                if (this.editorAttributeData != null)
                {
                    this.editorAttribute = (PropertyEditorAttribute)ObjectGraphSerializer.Deserialize(this.editorAttributeData, DataGraph.ReferenceUpdatePolicy.Inherit);
                }
                else
                {
                    Type t = TypeUtilities.FindTypeByFullName(this.editorAttributeClassName, true);
                    if (t != null)
                    {
                        this.editorAttribute = (PropertyEditorAttribute) Activator.CreateInstance(t);
                    }
                    else
                    {
                        new Log("Designers").Warn(string.Format("editor attribute type '{0}' does not exist", this.editorAttributeClassName));
                    }
                }
            }
            #endregion

            base.AfterRead();
        }

        #endregion

        #region IEquatable Methods
        #region Overridden Object Methods
        public override bool Equals(object obj)
        {
            // Any object that is not a DataDeclaration becomes null here and so compares unequal.
            return this.Equals(obj as DataDeclaration);
        }
        #endregion
        public bool Equals(DataDeclaration other)
        {
            if (other == null)
            {
                return false;
            }

            // Only DataType, Name, IsList and IsRequired are compared. For example, two
            // declarations named "Amount" with the same type and flags are equal even when their
            // ids and Index differ.
            return object.Equals(this.DataType, other.DataType)
                && string.Equals(this.Name, other.Name)
                && object.Equals(this.IsList, other.IsList)
                && object.Equals(this.IsRequired, other.IsRequired);
        }
        #endregion
    }
}
