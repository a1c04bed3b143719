/*
 * Holds a text template together with a set of merge field extensions keyed by their Id, and
 * produces merged HTML from them. Extensions added here get this object as their TextMerge, and
 * their property changes are re-raised as one 'FieldExtensions' change. Persistence writes each
 * extension as a serialized byte array under an indexed key, along with a count. Read rebuilds the
 * set through AddFieldExtension, and ReadComplete then attaches the change handler to each loaded
 * extension.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Text
{
    public class TextMerge : AbstractTextMerge, IWritable
    {
        private Log log = new Log("TextMerge");

        [WritableValue]
        private string text;

        [WritableValue]
        private TextMergePreviewOptions textMergeAs;

        /// <summary>
        /// Keyed by extension Id, so at most one extension per Id is held.
        /// </summary>
        private Dictionary<string, AbstractMergeFieldExtension> fieldExtensions =
            new Dictionary<string, AbstractMergeFieldExtension>();


        [PropertyHidden]
        public string Text
        {
            get { return this.text; }
            set
            {
                this.text = value;
                OnPropertyChanged(nameof(Text));
            }
        }   

        [PropertyClassification(new string[] { "Text Merge" }, "Preview As", 1)]
        public TextMergePreviewOptions TextMergePreviewAs
        {
            get { return this.textMergeAs; }
            set
            {
                this.textMergeAs = value;
                OnPropertyChanged(nameof(TextMergePreviewAs));
            }
        }


        public TextMerge() : base()
        {

        }

        public TextMerge(Type behaviorType) : base(behaviorType)
        {

        }

        /// <summary>
        /// The owner and change handler are set before the duplicate check, so an extension whose
        /// Id is already present is still attached to this merge but is not stored; the stored one
        /// stays.
        /// </summary>
        public void AddFieldExtension(AbstractMergeFieldExtension fieldExtension)
        {
            if (fieldExtension == null)
                throw new ArgumentNullException(nameof(fieldExtension));

            fieldExtension.TextMerge = this;
            fieldExtension.PropertyChanged += OnFieldExtensionPropertyChanged;       

            if (this.fieldExtensions.ContainsKey(fieldExtension.Id))
            {
                log.Debug($"The field extension '{fieldExtension}' exists already in collection");
                return;
            }

            this.fieldExtensions.Add(fieldExtension.Id,  fieldExtension);        
        }

        public virtual void RemoveFieldExtension(AbstractMergeFieldExtension fieldExtension)
        {
            if (fieldExtension == null)
                throw new ArgumentNullException(nameof(fieldExtension));
            
            fieldExtension.PropertyChanged -= OnFieldExtensionPropertyChanged;

            this.fieldExtensions.Remove(fieldExtension.Id);
        }

        /// <summary>
        /// Returns null for an unknown Id; a null Id is passed to Dictionary.ContainsKey, which
        /// throws.
        /// </summary>
        internal AbstractMergeFieldExtension GetFieldExtensionById(string fieldExtensionId)
        {
            if (!this.fieldExtensions.ContainsKey(fieldExtensionId))
                return null;

            return this.fieldExtensions[fieldExtensionId];
        }

        /// <summary>
        /// Changes from extensions not in the collection are ignored, and any change on a stored
        /// one is reported as the single property name 'FieldExtensions'.
        /// </summary>
        private void OnFieldExtensionPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (!(sender is AbstractMergeFieldExtension))
                return;

            if (!this.fieldExtensions.ContainsKey(((AbstractMergeFieldExtension)sender).Id))
                return;

            this.InvokePropertyChanged(this,new PropertyChangedEventArgs("FieldExtensions"));
        }

        #region IWritable implementation

        public virtual void Read(ReadStream stream)
        {
            // Clearing first means a stream without the count key leaves the merge with no
            // extensions.
            this.fieldExtensions.Clear();

            if (!stream.ContainsValue("fieldExtensions_count")) return;

            int fieldExtensionsCount = stream.GetValue<int>("fieldExtensions_count");

            for (int i = 0; i < fieldExtensionsCount; i++)
            {
                // Indexes whose key is missing or whose data is null are skipped, so fewer than
                // the stored count may be loaded.
                if (stream.ContainsValue($"fieldExtensions_{i}"))
                {
                    byte[] tempData = stream.GetValue<byte[]>($"fieldExtensions_{i}");

                    if (tempData == null)
                        continue;

                    AbstractMergeFieldExtension resultantObject =
                        ObjectGraphSerializer.Deserialize<AbstractMergeFieldExtension>(
                            tempData, ReferenceUpdatePolicy.ForceUpdate);
                        
                    AddFieldExtension(resultantObject);
                }
            }
        }

        public virtual void ReadComplete()
        {        
            foreach (var item in this.fieldExtensions.Values)
                item.PropertyChanged += OnFieldExtensionPropertyChanged;        
        }

        public virtual void Save(WriteStream stream)
        {
            // Keys run from fieldExtensions_0 to fieldExtensions_{count-1} in dictionary
            // enumeration order. With three extensions the count is 3 and the keys end at
            // fieldExtensions_2, matching the loop in Read.
            stream.Add("fieldExtensions_count",this.fieldExtensions.Count);

            int fieldCount=0;
            foreach (AbstractMergeFieldExtension fieldExtension in this.fieldExtensions.Values)
            {           
                stream.Add($"fieldExtensions_{fieldCount}", ObjectGraphSerializer.Serialize(fieldExtension));

                fieldCount++;
            }
        }

        #endregion

        public override string DoHTMLMerge(ServiceLayer.Services.ContextData.DataPair[] data)
        {
            // Field extensions are merged into the template first, then the result is merged again
            // with the data as a dictionary, or with null when data is null.
            return MergeDataUtility.GetRawMergedString(MergeDataUtility.MergeFieldExtensions(this,this.text, data), data != null ? data.ToDictionary() : null, true);
        }
    }
}
