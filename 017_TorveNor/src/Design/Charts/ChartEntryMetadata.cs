/*
 * Keeps per-key display settings for chart series or labels and merges them with freshly derived
 * entries. ChartEntryMetadata holds one entry and compares equal to another only by Key.
 * ChartEntryMetadataSet keeps the editable list in Data and the latest derived list in Raw. Merge,
 * ShouldShow and MoveItemToGroup all look keys up in the root list and one level into each entry's
 * Grouped array. A key moved into a group leaves the root list and is then hidden.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page.Personalization;
using System.Linq;
using TorveNor.Utilities;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Charts {
    [Writable]    
	[DataContract]
	public class ChartEntryMetadata: IEquatable<ChartEntryMetadata> {
        [DataMember]
		public string Key {
			get => key;
			set => key = value;
		}
		[WritableValue]
		string key;


		[WritableValue]
		string backingDataTypeName;
        [DataMember]
		public string BackingDataTypeName
		{
			get => backingDataTypeName;
			set => backingDataTypeName = value;
		}

		[WritableValue]
		string labelText;
        [DataMember]
		public string LabelText {
			get => labelText;
			set => labelText = value;
		}

		[WritableValue]
		string color;
        [DataMember]
		public string Color {
			get => color;
			set => color = value;
		}

		[WritableValue]
		bool visible;
        [DataMember]
		public bool Visible {
			get => visible;
			set => visible = value;
		}

		[WritableValue]
		int sortIndex;
        [DataMember]
		public int SortIndex {
			get => sortIndex;
			set => sortIndex = value;
		}

		[WritableValue]
		ChartMetadataType type;
        [DataMember]
		public ChartMetadataType Type {
			get => type;
			set => type = value;
		}

		[WritableValue]
		ChartMetadataBehavior behavior;
        [DataMember]
		public ChartMetadataBehavior Behavior {
			get => behavior;
			set => behavior = value;
		}

		[WritableValue]
		ChartEntryMetadata[] grouped;
        [DataMember]
		public ChartEntryMetadata[] Grouped {
			get => grouped;
			set => grouped = value;
		}
		public bool HasGrouped {
			get {
				return Grouped != null && Grouped.Length > 0;
			}
		}
		/// <summary>
		/// Identity rests on key alone, so two entries with different colors or visibility but the
		/// same key are equal.
		/// </summary>
		public bool Equals(ChartEntryMetadata other) {
			if (other == null) {	
				return false;
			} else if (ReferenceEquals(this, other)) return true;
			return this.key == other.key;
		}
		public override bool Equals(object obj) {
			if(obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != GetType()) return false;
			return Equals((ChartEntryMetadata)obj);
		}
		public override int GetHashCode() {
			// A null key hashes to 0, which keeps this consistent with Equals treating two null
			// keys as equal.
			return key != null ? key.GetHashCode() : 0;
		}

	}



    [DataContract]
    [Writable]
    public class ChartEntryMetadataSet: IPersonalizationValue {

        [DataMember]
        [WritableValue]
        public ChartEntryMetadata[] Data { get; set; } = new ChartEntryMetadata[0];
        [DataMember]
        public ChartEntryMetadata[] Raw { get; set; } = new ChartEntryMetadata[0];

        [DataMember]
        [WritableValue]
        public PersonalizationScopeDef PersonalizationScope { get; set; } = new PersonalizationScopeDef();
        [WritableValue]
        [DataMember]
        public bool CanConfigureColors { get; set; } = true;

        public ChartEntryMetadataSet() { }
        public ChartEntryMetadataSet(ChartMetadataBehavior metadataBehavior) { this.MetadataBehavior = metadataBehavior; }
        /// <summary>
        /// Data and Raw are given the same array reference here, and Merge later replaces Raw.
        /// </summary>
        public ChartEntryMetadataSet(ChartMetadataBehavior metadataBehavior, ChartEntryMetadata[] data): this(metadataBehavior) {
            this.Data = data;
            Raw = data;
        }
        [WritableValue]
        [DataMember]
        public ChartMetadataBehavior MetadataBehavior { get; set; }
        public const string SERIES = "Chart Series Metadata";
        public const string LABELS = "Chart Label Metadata";

        [DataMember]
        [WritableValue]
        public PersonalizationArea Area { get => PersonalizationArea.DataFilters; set => _ = value; }

        [DataMember]
        [WritableValue]
        public bool Stored { get; set; }
        [DataMember]
        public bool HasEdits { get ; set ; }

        /// <summary>
        /// A key absent from Data shows by default, and a key inside any group is hidden. Otherwise
        /// the first root entry with that key decides through its Visible flag. Despite its name,
        /// the local is true when the key is not in the root list.
        /// </summary>
        public bool ShouldShow(string key) {
            bool keyIsInRootList = !KeyInRootList(key);
            if (KeyIsGrouped(key)) return false;
            return keyIsInRootList || Data.First(datum => datum.Key == key).Visible;
        }
        bool KeyInRootList(string key) {
            return Data.Select(datum => datum.Key).ToList().Contains(key);
        }
        bool KeyIsGrouped(string key) {
            // Only one level of grouping is searched, and entries whose Grouped is null are
            // skipped.
            return Data.Select(datum => datum.Grouped).SkipNulls().SelectMany(datum => datum).Select(d => d.Key).ToList().Contains(key);
        }
        /// <summary>
        /// Raw always takes the derived data. CanConfigureColors keeps its own value only once the
        /// set is Stored. Derived entries are appended only when their key is neither a root key
        /// nor grouped. With Data keys {A, B(grouped C)} and derived keys {A, C, D}, only D is
        /// appended.
        /// </summary>
        public void Merge(ChartEntryMetadataSet derived) {
            ChartEntryMetadata[] derivedData = derived.Data;
            this.CanConfigureColors = Stored ? CanConfigureColors : derived.CanConfigureColors;
            this.Raw = derivedData;
            foreach(ChartEntryMetadata entry in derivedData) {
                if (!KeyInRootList(entry.Key) && !KeyIsGrouped(entry.Key)) {
                    Data = Data.Add(entry);
                }
            }
        }
        public void MoveItemToGroup(string groupName, string key) {
            if(Data.Length < 1) {
                LogConstants.SERVICE_LAYER.Warn("No data to group!");
                return;
            }
            if (KeyIsGrouped(key)) {
                LogConstants.SERVICE_LAYER.Info("Key is already labeled.");
                return;
            }
            // The index is taken before any group entry is appended. Appending adds to the end, so
            // the index still points at the same item when it is read later.
            var keyIndex = Data.Select(datum => datum.Key).ToList().IndexOf(key);
            if (keyIndex < 0) {
                LogConstants.SERVICE_LAYER.Warn("Key was not found.");
                return;
            }
            // A new group copies behavior, color, type and backing type from the first root entry.
            ChartEntryMetadata template = this.Data[0];
            ChartEntryMetadata groupEntry = this.Data.FirstOrDefault(datum => datum.Key == groupName);
            if(groupEntry == null) {
                groupEntry = new ChartEntryMetadata();
                groupEntry.Behavior = template.Behavior;
                groupEntry.Color = template.Color;
                groupEntry.Grouped = null;
                groupEntry.Key = groupName;
                groupEntry.LabelText = groupName;
                groupEntry.Type = template.Type;
                groupEntry.Visible = true;
                // The group's SortIndex is the count before it is added: with three root entries
                // it gets 3, placing it after them.
                groupEntry.SortIndex = this.Data.Length;
                groupEntry.BackingDataTypeName = template.BackingDataTypeName;
                Data = Data.Add(groupEntry);
            }
            var movedItem = Data[keyIndex];
            Data = Data.Remove(movedItem);
            // The moved item leaves the root list and is appended to the group's Grouped array, or
            // starts a one-item array.
            groupEntry.Grouped = groupEntry.Grouped != null ? groupEntry.Grouped.Add(movedItem) : new ChartEntryMetadata[] { movedItem };
        }
    }

}
