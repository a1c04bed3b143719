/*
 * One entry of a matrix axis: a named node holding the data rows it covers, a calculator, a type,
 * a cell format and child entries, linked to its parent. The constructor builds the subtree at
 * once by asking the source dimension's Child to process this entry's rows, so a whole axis
 * hierarchy grows from each top entry downwards. Equality uses the full path (the parent chain of
 * names joined by backslashes) plus the dimension type. The full path and the level are cached and
 * cleared down the subtree when Name or Parent changes. Serialization keeps object references, so
 * the parent and child links of one tree can be written without duplicating entries.
 */
using NorbeTix.UI.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Report.Matrix
{
	[DataContract(IsReference = true)]
	public class DataDimension : INotifyPropertyChanged
	{
		private string name = null;
		private DataDimension dataParent = null;
        /// <summary>
        /// fullPath and level are cached on first use and are reset when Name or Parent changes.
        /// Changing Name or Parent afterwards also changes Equals and hashing.
        /// </summary>
        private string fullPath = null;
        /// <summary>
        /// Stays null when there is no source dimension or no next level; GetFinalDescendants
        /// treats null and empty alike.
        /// </summary>
        private List<DataDimension> children = null;
		private ICalculator calculator;
		private DataDimensionType typeOfDimension;
        private string cellValueFormat;
        private string dimensionId;
        /// <summary>
        /// Cached depth in the tree, where null means it has not been computed yet.
        /// </summary>
        private int? level;

        public DataDimension()
        {
        }

        /// <summary>
        /// A selection made by a matrix dimension (sourceDimension) is split again by the next
        /// level of its axis, so the children of an entry are built with it. Summary entries pass
        /// no source dimension and get no children.
        /// </summary>
        public DataDimension(string dimensionId, string name, DataRow[] rows, DataDimension parent, AbstractDimension sourceDimension,
            ICalculator calculator, DataDimensionType dimensionType, string cellValueFormat, bool isHidden = false)
        {
            // Each entry gets a fresh GUID, unlike DimensionId, which is passed in; Id takes no
            // part in Equals.
            this.Id = Guid.NewGuid().ToString();
            this.dimensionId = dimensionId;
            this.name = name;
            // Null rows become an empty array, so child processing and callers can always
            // enumerate Rows.
            this.Rows = rows ?? new DataRow[0];
            this.dataParent = parent;
            this.calculator = calculator;
            this.typeOfDimension = dimensionType;
            this.cellValueFormat = cellValueFormat;
            this.IsHidden = isHidden;

            // Children are built last, after Rows and the other fields are set, because
            // ProcessDimension receives this entry and its rows.
            if (sourceDimension != null && sourceDimension.Child != null)
            {
                this.children = sourceDimension.Child.ProcessDimension(this, this.Rows);
            }
        }

        /// <summary>
        /// The data rows of the entry; not serialized, the client gets the computed values.
        /// </summary>
        public DataRow[] Rows { get; set; }

        [DataMember]
        public bool IsHidden { get; set; }

	    [DataMember]
	    [PropertyHidden]
	    public string Id { get; set; }

		[DataMember]
	    public string CellValueFormat
        {
            get { return cellValueFormat; }
            set
            {
                if (cellValueFormat != value)
                {
                    cellValueFormat = value;
                    OnPropertyChanged("CellValueFormat");
                }
            }
        }

		[DataMember]
		public string Name
		{
			get { return name; }
			set
			{
			    if (name != value)
			    {
			        name = value;
			        // The cache is cleared before notifying, so handlers already see the new path.
			        ResetCachedPath();
			        OnPropertyChanged("Name");
			    }
			}
		}

		[DataMember]
		public DataDimension Parent
		{
			get { return dataParent; }
			set
			{
			    // The == operator compares references here, since the class defines no operator,
			    // so an equal but distinct parent still replaces the old one.
			    if (dataParent == value) return;

			    dataParent = value;
			    ResetCachedPath();
			    OnPropertyChanged("Parent");
			}
		}

		[DataMember]
        public List<DataDimension> Children
		{
			get { return children; }
			set
			{
				// Assigning Children neither sets each child's Parent nor clears cached paths, so
				// callers keep those links consistent themselves.
				children = value;
				OnPropertyChanged("Children");
			}
		}

        public ICalculator Calculator
        {
            get { return calculator; }
            set
            {
                calculator = value;
            }
        }

	    public bool IsDataSelectionDimension { get { return typeOfDimension == DataDimensionType.DataSelection; } }

		[DataMember]
		public DataDimensionType DimensionType
		{
			get { return typeOfDimension; }
			set
			{
				if (typeOfDimension == value) return;

				typeOfDimension = value;
				OnPropertyChanged("DimensionType");
			}
		}

        [DataMember]
        public string DimensionId
        {
            get { return dimensionId; }
            set
            {
                if (dimensionId != value)
                {
                    dimensionId = value;
                    OnPropertyChanged("DimensionId");
                }
            }
        }

	    public override bool Equals(object obj)
		{
			// Entries match when their full paths and types match. Two entries with the same names
			// along the chain compare equal even when they are different objects holding different
			// rows.
			if (!(obj is DataDimension)) return false;

			var c = (DataDimension)obj;
		    return GetFullPath() == c.GetFullPath() && DimensionType == c.DimensionType;
		}

		public override int GetHashCode()
		{
		    // An entry whose path is empty falls back to the object's default hash.
		    if (string.IsNullOrEmpty(GetFullPath()))
			{
				return base.GetHashCode();
			}

		    return GetFullPath().GetHashCode() ^ DimensionType.GetHashCode();
		}

        public string GetFullPath()
        {
            if (fullPath != null)
                return fullPath;

            if (dataParent != null)
            {
                // For example, East under Sales gives Sales\East, and a null Name under a parent
                // appears as an empty segment.
                fullPath = dataParent.GetFullPath() + "\\" + Name;
            }
            else
            {
                // A root with no name caches an empty string rather than null, so the path is not
                // rebuilt on the next call.
                fullPath = Name ?? string.Empty;
            }
            return fullPath;
        }

	    public int GetLevel()
	    {
	        if (level.HasValue)
	            return level.GetValueOrDefault();
	        
            if (dataParent != null)
	        {
	            // Level counts the parents above an entry: a root is 0, its child 1 and a
	            // grandchild 2.
	            level = dataParent.GetLevel() + 1;
	        }
	        else
	        {
	            level = 0;
	        }
	        return level.GetValueOrDefault();
	    }

		/// <summary>
		/// A leaf returns a list holding only itself. Otherwise leaves are collected depth-first,
		/// in child order, through all levels.
		/// </summary>
		public ReadOnlyCollection<DataDimension> GetFinalDescendants()
		{
			var l = new List<DataDimension>();
		    if (Children != null && Children.Count > 0)
		    {
		        foreach (var child in Children)
                {
                    l.AddRange(GetFinalDescendants(child));
                }
		    } else
		    {
		        l.Add(this);
		    }
		    
		    return l.AsReadOnly();
		}

        private static IEnumerable<DataDimension> GetFinalDescendants(DataDimension dimension)
		{
			var l = new List<DataDimension>();
			if (dimension.Children != null && dimension.Children.Count > 0)
			{
				foreach (var child in dimension.Children)
					l.AddRange(GetFinalDescendants(child));
			}
			else
			{
				l.Add(dimension);
			}
			return l;
		}

        private void ResetCachedPath()
        {
            fullPath = null;
            level = null;
            // Recurses into children because their cached paths and levels include this entry's
            // name and depth.
            if (children != null)
            {
                foreach (var child in children)
                    child.ResetCachedPath();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
	    {
	        if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
	    }
    }

}
