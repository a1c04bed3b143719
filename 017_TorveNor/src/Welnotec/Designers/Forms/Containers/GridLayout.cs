/*
 * Hosts form components in a designer grid, where each child is stored as a GridLayoutChildInfo
 * holding its column, row and spans, and the grid's rows and columns are arrays of layout
 * entities. Assigning new Rows or Columns first diffs the old and new arrays by Id. Single-span
 * children whose track moved get their index remapped, and then GridUtil is handed the children
 * and the new array. Loading must follow the sequence BeforeRead, then ReadChildInfo once per
 * stored child (which raises ChildRead with the saved coordinates), then ReadComplete. Saving
 * relies on BeforeWrite copying Children into ChildrenInfo before SaveChildInfo writes four keys
 * per child. Add, label and paste operations consult a GridUtil cell map and place a component
 * only when its target cell is free.
 */
using TorveNor;
using TorveNor.Design;
using Welnotec.Components;
using NorbeTix.UI.Forms;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using Newtonsoft.Json;
using Welnotec.Designers.Forms.Containers.Internals;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Welnotec.Designers.Forms.Containers
{
	[CategoryInDialog(new string[]
	{
		"Advanced Layout"
	})]
	public class GridLayout : SilverContainerBase, IBeforeRead, IReadComplete, IFormContainerEx, IFormContainer, IFormComponent, IBeforeWrite, IObjectEditorSource
	{
		// The setter is private, so outside code can change the list's contents but cannot replace
		// the list; only CreateFromSilverGrid swaps in a new one.
		[FormOnlyClientOption]
		public List<GridLayoutChildInfo> Children { get; private set; }

		// InsertRow and the Insert…AtSpecificIndex methods write this field and rows directly, so
		// those changes skip diffing, child remapping and change notification.
		private GridLayoutColumn[] columns;

		private GridLayoutRow[] rows;

		private double horizontalMargin;

		private double verticalMargin;

		private double marginTop;

		private double marginRight;

		private double marginBottom;

		private double marginLeft;

		private double rowGap;

		private double columnGap;

		// The grid starts as two rows by two columns, all with LayoutType Resize and RequestedSize
		// 1; no Id is assigned to these entities here.
		public GridLayout() : base("Grid Layout", 200, 200)
		{
			Children = new List<GridLayoutChildInfo>();
			rows = new[]
			{
				new GridLayoutRow()
				{
					RequestedSize = 1,
					LayoutType = LayoutElementType.Resize
				},
				new GridLayoutRow()
				{
					RequestedSize = 1,
					LayoutType = LayoutElementType.Resize
				}
			};
			columns = new []
			{
				new GridLayoutColumn()
				{
					RequestedSize = 1,
					LayoutType = LayoutElementType.Resize
				},
				new GridLayoutColumn()
				{
					RequestedSize = 1,
					LayoutType = LayoutElementType.Resize
				}
			};
		}

		// Replaces both arrays by reference and refills the existing Children list without going
		// through the property setters, so no diff, GridUtil call or PropertyChanged event
		// happens.
		internal void Initialize(GridLayoutRow[] rows, GridLayoutColumn[] columns, IEnumerable<GridLayoutChildInfo> children)
		{
			this.rows = rows;
			this.columns = columns;
			Children.Clear();
			Children.AddRange(children);
		}


		// An empty Columns or Rows array adds a Fatal issue tagged with that property's name, on
		// top of the base class's issues.
		public override ValidationIssue[] GetValidationIssues()
		{
			var issues = new List<ValidationIssue>(base.GetValidationIssues());


			if (Columns.Length == 0)
			{
				issues.Add(new ValidationIssue(this, "At least one column is required.", "", BreakLevel.Fatal, "Columns"));
			}

			if (Rows.Length == 0)
			{
				issues.Add(new ValidationIssue(this, "At least one row is required.", "", BreakLevel.Fatal, "Rows"));
			}

			return issues.ToArray();
		}

		// The field must be assigned first, because the Columns getter passed to GridUtil reads
		// it; without that order the helper would see the old array.
		private void SetColumns(GridLayoutColumn[] value)
		{

			columns = value;
			GridUtil.EnsureChildrenColumns<GridLayoutColumn, GridLayoutChildInfo>(Children, Columns);
		}


		// The check is not side-effect free: HasDifferences already rewrites child column indices
		// before the setter stores the new array.
		private bool ShouldSetColumns(GridLayoutColumn[] value) => HasDifferences(Columns, value);

		private void BeforeGetColumns()
		{

		}
		private void SetRows(GridLayoutRow[] value)
		{

			rows = value;
			GridUtil.EnsureChildrenRows<GridLayoutRow, GridLayoutChildInfo>(Children, Rows);
		}

		private bool ShouldSetRows(GridLayoutRow[] value) => HasDifferences(Rows, value);

		private void BeforeGetRows()
		{

		}

		// Returns true if any entity was added, removed, moved or changed in MinSize, MaxSize,
		// RequestedSize or LayoutType, matching entities by Id. Index updates are collected first
		// and applied only after every diff is seen. Example: columns [A,B] become [B,A], so A
		// moves 0→1 and B moves 1→0. The child in column 0 is queued for 1 and the child in column
		// 1 for 0, and the two swap. If updates were applied immediately, the first child would
		// reach 1, then match B's diff and return to 0.
		private bool HasDifferences(IEnumerable<SilverGridLayoutEntity> first, IEnumerable<SilverGridLayoutEntity> second)
		{
			bool hasDifferences = false;

			var setColumnIndex = new Action<GridLayoutChildInfo, int>((d, x) => d.Column = x);
			var setRowIndex = new Action<GridLayoutChildInfo, int>((d, x) => d.Row = x);

			List<Tuple<Action<GridLayoutChildInfo, int>, GridLayoutChildInfo, int>> childrenStatistics = new List<Tuple<Action<GridLayoutChildInfo, int>, GridLayoutChildInfo, int>>();

			// A null array on either side counts as empty, so going from null to a non-empty array
			// reports every entry as a difference.
			foreach (var diff in ArrayUtilities.GetDifferences(first ?? new SilverGridLayoutEntity[0], second ?? new SilverGridLayoutEntity[0], (a, b) => a.Id == b.Id, (a, b) => a.MinSize != b.MinSize || a.MaxSize != b.MaxSize || a.RequestedSize != b.RequestedSize || a.LayoutType != b.LayoutType))
			{
				hasDifferences = true;

				// Only children with a span of at most one are remapped; a child spanning several
				// tracks keeps its index here.
				if(diff.Type == DifferenceType.Moved || diff.Type == DifferenceType.MovedAndModified)
				{
					if (diff.First is GridLayoutColumn)
					{
						foreach (var child in Children)
						{
							if (child.ColumnSpan <= 1 && child.Column == diff.FirstIndex)
							{
								childrenStatistics.Add(new Tuple<Action<GridLayoutChildInfo, int>, GridLayoutChildInfo, int>(setColumnIndex, child, diff.SecondIndex));
							}
						}
					}
					else if (diff.First is GridLayoutRow)
					{
						foreach (var child in Children)
						{
							if (child.RowSpan <= 1 && child.Row == diff.FirstIndex)
							{
								childrenStatistics.Add(new Tuple<Action<GridLayoutChildInfo, int>, GridLayoutChildInfo, int>(setRowIndex, child, diff.SecondIndex));
							}
						}
					}
				}
			}

			if (childrenStatistics.Count > 0)
			{
				foreach (var item in childrenStatistics)
				{
					item.Item1(item.Item2, item.Item3);
				}
			}


			return hasDifferences;
		}


		// Each call must be followed by ReadComplete before the next BeforeRead; otherwise
		// OnChildRead is subscribed twice and every read child is added twice.
		public void BeforeRead()
		{
			Children.Clear();
			ChildRead += OnChildRead;
		}

		// An entry with no component is dropped. Any other Child must implement IFormComponent, or
		// the cast throws InvalidCastException.
		private void OnChildRead(GridLayoutChildInfo info)
		{
			if(info.Child == null)
			{
				return;
			}

			((IFormComponent)info.Child).Container = this;

			Children.Add(info);
		}

		public override void ReadComplete()
		{
			base.ReadComplete();
			// Detaching the handler means later ReadChildInfo calls outside a
			// BeforeRead/ReadComplete pair no longer append to Children.
			ChildRead -= OnChildRead;
		}

		// OfType filters out null children and any child that does not implement IFormComponent.
		[JsonIgnore]
		IFormComponent[] IFormContainer.Children =>
			Children.Select(x => x.Child).OfType<IFormComponent>().ToArray();


		// This is a snapshot: edits made to Children after this call are not in ChildrenInfo until
		// BeforeWrite runs again.
		public void BeforeWrite()
		{
			SilverContainerChildInfo[] temp = Children.ToArray();
			ChildrenInfo = temp;
		}

		// Placement that is null or all zeros is replaced with the first empty cell and a 1×1
		// span. A new-row request inserts a row and shifts the children below it. The component is
		// added only if its target cell is free; otherwise nothing happens and child.Container is
		// left unchanged.
		void IFormContainerEx.AddChild(IFormComponent child, FormComponentInfo componentInfo)
		{
			if (!IsFormComponentInfoValid(componentInfo))
			{
				componentInfo = FillEmptyCellInfo(componentInfo);
			}

			if (IsFormComponentInfoValid(componentInfo))
			{
				// Example: a new row at index 2 moves a child on row 2 to row 3 and one on row 4
				// to row 5, while a child on row 1 stays. Spans are not enlarged.
				if (componentInfo.IsNewRow)
				{
					InsertRow(componentInfo.Row);

					foreach (GridLayoutChildInfo item in Children.Where(item => item.Row >= componentInfo.Row))
					{
						item.Row++;
					}
				}


				// Only the cell at Row, Column is tested against the map of current children.
				if (GridUtil.IsCellFree(GridUtil.BuildCellsMap<GridLayoutRow, GridLayoutColumn, GridLayoutChildInfo>(Rows, Columns, Children), componentInfo.Row, componentInfo.Column))
				{
					Children.Add(new GridLayoutChildInfo(child, componentInfo.Column, componentInfo.ColSpan, componentInfo.Row, componentInfo.RowSpan));
					child.Container = this;
				}
			}
		}

		// Unlike AddChild, there is no empty-cell fallback or new-row handling here: invalid
		// placement info means the label is not added.
		void IFormContainerEx.AddLabel(string componentId, IFormComponent labelComponent, FormComponentInfo labelComponentInfo)
		{
			if (IsFormComponentInfoValid(labelComponentInfo))
			{
				if (GridUtil.IsCellFree(GridUtil.BuildCellsMap<GridLayoutRow, GridLayoutColumn, GridLayoutChildInfo>(Rows, Columns, Children), labelComponentInfo.Row, labelComponentInfo.Column))
				{
					Children.Add(new GridLayoutChildInfo(labelComponent, labelComponentInfo.Column, labelComponentInfo.ColSpan, labelComponentInfo.Row, labelComponentInfo.RowSpan));
					labelComponent.Container = this;
				}
			}
		}

		// Container is cleared even when the child was not found in this grid.
		void IFormContainerEx.RemoveChild(IFormComponent child)
		{
			var index = FormContainerHelper.FindChildIndex(Children, child);

			if (index > -1)
			{
				Children.RemoveAt(index);
			}

			child.Container = null;
		}

		// The slot keeps its coordinates and only its component changes. If newChild is not a
		// SilverFormComponentBase, the entry's Child becomes null. Nothing happens when child is
		// not found.
		void IFormContainerEx.ReplaceChild(IFormComponent child, IFormComponent newChild)
		{
			var index = FormContainerHelper.FindChildIndex(Children, child);

			if (index > -1)
			{
				child.Container = null;
				Children[index].Child = newChild as SilverFormComponentBase;
				newChild.Container = this;

				FormContainerHelper.ReplaceComponentId(child, newChild);
			}
		}

		// The requested size is applied even when the component is not in this grid. Coordinates
		// are copied as given, without a free-cell check.
		void IFormContainerEx.UpdateChild(IFormComponent child, FormComponentInfo componentInfo)
		{
			child.RequestedWidth = componentInfo.Width;
			child.RequestedHeight = componentInfo.Height;

			GridLayoutChildInfo gridLayoutChildInfo = FormContainerHelper.FindChild(Children, child);
			if (gridLayoutChildInfo != null)
			{
				gridLayoutChildInfo.Row = componentInfo.Row;
				gridLayoutChildInfo.RowSpan = componentInfo.RowSpan;

				gridLayoutChildInfo.Column = componentInfo.Column;
				gridLayoutChildInfo.ColumnSpan = componentInfo.ColSpan;
			}
		}

		// True when GridUtil finds an empty cell, meaning both returned indices are zero or more.
		bool IFormContainerEx.CanPaste
		{
			get
			{
				var cellMap = GridUtil.BuildCellsMap<GridLayoutRow, GridLayoutColumn, GridLayoutChildInfo>(Rows, Columns, Children);
				var firstEmptyCell = GridUtil.GetFirstEmptyCell(GridUtil.BuildCellsMap<GridLayoutRow, GridLayoutColumn, GridLayoutChildInfo>(Rows, Columns, Children));

				return firstEmptyCell.Item1 > -1 && firstEmptyCell.Item2 > -1;
			}
		}

		// Routes through AddChild, so missing placement info falls back to the first empty cell.
		void IFormContainerEx.Paste(IFormComponent component, FormComponentInfo componentInfo)
		{
			if (component == null)
			{
				return;
			}

			((IFormContainerEx)this).AddChild(component, componentInfo);
		}

		IContextProvider IFormContainerEx.OverrideContextProvider(IFormComponent child, IContextProvider original) => original;

		// Resizing is offered in both directions whenever GridUtil reports non-empty resize info
		// for the child, and none otherwise. Resizing is by click, without corner handles.
		ElementInteractionInfo IFormContainerEx.GetChildInteractionInfo(IFormComponent child)
		{
			var interactionInfo = new ElementInteractionInfo
			{
				ResizeInfo = GridUtil.GetChildResizeDirection<GridLayoutRow, GridLayoutColumn, GridLayoutChildInfo>(child, Rows, Columns, Children),
			};

			interactionInfo.ResizeDirection = interactionInfo.ResizeInfo.IsEmpty() ? ResizeDirection.None : ResizeDirection.Vertical | ResizeDirection.Horizontal;

			interactionInfo.ResizeType = ResizeType.ByClick;

			interactionInfo.UseCorners = false;

			return interactionInfo;
		}

		// Example: Column 0, ColSpan 0, Row 0, RowSpan 0 counts as invalid, while Column 0, Row 0
		// with spans 1 is valid.
		private static bool IsFormComponentInfoValid(FormComponentInfo componentInfo)
		{
			if(componentInfo == null || (componentInfo.Column == 0 && componentInfo.ColSpan == 0 && componentInfo.Row == 0 && componentInfo.RowSpan == 0))
			{
				return false;
			}

			return true;
		}

		// Mutates and returns the given object, creating one only for null. Width, Height and
		// IsNewRow are left untouched.
		private FormComponentInfo FillEmptyCellInfo(FormComponentInfo componentInfo)
		{
			if (componentInfo == null)
			{
				componentInfo = new FormComponentInfo();
			}

			var emptyCell = GridUtil.GetFirstEmptyCell(GridUtil.BuildCellsMap<GridLayoutRow, GridLayoutColumn, GridLayoutChildInfo>(Rows, Columns, Children));

			componentInfo.Row = emptyCell.Item1;
			componentInfo.Column = emptyCell.Item2;

			componentInfo.RowSpan = 1;
			componentInfo.ColSpan = 1;

			return componentInfo;
		}

		// Each child's client data carries coordinates only, because ToClientData strips the
		// component.
		[ClientOption]
		public override SilverContainerChildInfo[] ClientChildrenInfo =>
			SanitizedChildren()?.Select(c => c.ToClientData()).ToArray();


		// Drops children whose anchor lies outside the grid. Example: with two columns, a child at
		// Column 2 is excluded here but remains in Children and is still saved. Only the anchor is
		// checked, not the span.
		private SilverContainerChildInfo[] SanitizedChildren()
		{
			var res = Children
						?.Where(child => child.Column > -1 && child.Column < Columns.Length && child.Row > -1 && child.Row < Rows.Length);

			return res == null ? null : res.ToArray();
		}

		// Assigning an array with the same Ids, order and sizes stores nothing and raises no
		// event. On a real change, AdvancedColumnDefinitions is notified too, since it is derived
		// from Columns.
		[ClientOption]
		[PropertyClassification(0, "Columns", new[] { "Grid Setup" })]
		[WritableValue]
		[LayoutEntityEditor(false)]
		public GridLayoutColumn[] Columns
		{
			get
			{
				BeforeGetColumns();
				return columns;
			}
			set
			{
				if (!ShouldSetColumns(value))
				{
					return;
				}

				SetColumns(value);
				OnPropertyChanged(nameof(Columns));
				OnPropertyChanged(nameof(AdvancedColumnDefinitions));
			}
		}

		// Works like Columns, with row indices remapped and AdvancedRowDefinitions notified.
		[ClientOption]
		[PropertyClassification(1, "Rows", new[] { "Grid Setup" })]
		[WritableValue]
		[LayoutEntityEditor(true)]
		public GridLayoutRow[] Rows
		{
			get
			{
				BeforeGetRows();
				return rows;
			}
			set
			{
				if (!ShouldSetRows(value))
				{
					return;
				}

				SetRows(value);
				OnPropertyChanged(nameof(Rows));
				OnPropertyChanged(nameof(AdvancedRowDefinitions));
			}
		}

		// The setter parses the strings into new entities and goes through Rows, so diffing,
		// remapping and notification all apply.
		[PropertyClassification(1, "Advanced Rows", new[] { "Advanced Layout" })]
		public string[] AdvancedRowDefinitions
		{
			get
			{
				return GridDataUtil.GetAdvancedRowDefinition(Rows);
			}
			set
			{
				Rows = GridDataUtil.GetEntitiesFromStrings<GridLayoutRow>(value);
			}
		}

		[PropertyClassification(1, "Advanced Columns", new[] { "Advanced Layout" })]
		public string[] AdvancedColumnDefinitions
		{
			get
			{
				// The same row-named helper formats the column definitions.
				return GridDataUtil.GetAdvancedRowDefinition(Columns);
			}
			set
			{
				Columns = GridDataUtil.GetEntitiesFromStrings<GridLayoutColumn>(value);
			}
		}

		// Each margin and gap setter compares by exact double equality and raises PropertyChanged
		// only on a real change.
		[ClientOption]
		[WritableValue]
		[PropertyClassification(1, "Left", new[] { "Margins" })]
		public double MarginLeft
		{
			get
			{
				return marginLeft;
			}

			set
			{
				if (marginLeft == value)
				{
					return;
				}

				marginLeft = value;
				OnPropertyChanged(nameof(MarginLeft));
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(2, "Right", new[] { "Margins" })]
		public double MarginRight
		{
			get
			{
				return marginRight;
			}

			set
			{
				if (marginRight == value)
				{
					return;
				}

				marginRight = value;
				OnPropertyChanged(nameof(MarginRight));
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(3, "Top", new[] { "Margins" })]
		public double MarginTop
		{
			get
			{
				return marginTop;
			}

			set
			{
				if (marginTop == value)
				{
					return;
				}

				marginTop = value;
				OnPropertyChanged(nameof(MarginTop));
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(4, "Bottom", new[] { "Margins" })]
		public double MarginBottom
		{
			get
			{
				return marginBottom;
			}

			set
			{
				if (marginBottom == value)
				{
					return;
				}

				marginBottom = value;
				OnPropertyChanged(nameof(MarginBottom));
			}
		} 

		[ClientOption]
		[WritableValue]
		[PropertyClassification(12, "Row Gap", new[] { "Gutters" })]
		public double RowGap
		{
			get
			{
				return rowGap;
			}

			set
			{
				if (rowGap == value)
				{
					return;
				}

				rowGap = value;
				OnPropertyChanged(nameof(RowGap));
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(13, "Column Gap", new[] { "Gutters" })]
		public double ColumnGap
		{
			get
			{
				return columnGap;
			}

			set
			{
				if (columnGap == value)
				{
					return;
				}

				columnGap = value;
				OnPropertyChanged(nameof(ColumnGap));
			}
		}

		// Example: prefix "p" writes "p_column", "p_column_span", "p_row" and "p_row_span". These
		// keys must stay in step with ReadChildInfo.
		protected override void SaveChildInfo(WriteStream stream, SilverContainerChildInfo child, string prefix)
		{
			base.SaveChildInfo(stream, child, prefix);

			GridLayoutChildInfo gridLayoutChild = child as GridLayoutChildInfo;
			if(gridLayoutChild != null)
			{
				stream.Add($"{prefix}_column", gridLayoutChild.Column);
				stream.Add($"{prefix}_column_span", gridLayoutChild.ColumnSpan);
				stream.Add($"{prefix}_row", gridLayoutChild.Row);
				stream.Add($"{prefix}_row_span", gridLayoutChild.RowSpan);
			}
		}

		// This event only has a subscriber between BeforeRead and ReadComplete.
		private event Action<GridLayoutChildInfo> ChildRead;
		protected override void ReadChildInfo(ReadStream stream, object child, string prefix)
		{
			base.ReadChildInfo(stream, child, prefix);

			// Grid coordinates are read only while a handler is attached; at other times only the
			// base class reads the child.
			Action<GridLayoutChildInfo> action = ChildRead;
			if (action != null)
			{
				int column = stream.GetValue<int>($"{prefix}_column");
				int columnSpan = stream.GetValue<int>($"{prefix}_column_span");
				int row = stream.GetValue<int>($"{prefix}_row");
				int rowSpan = stream.GetValue<int>($"{prefix}_row_span");

				action.Invoke(new GridLayoutChildInfo(child, column, columnSpan, row, rowSpan));
			}
		}

		// Public properties with the same name and type are copied by reflection, and any property
		// that fails is logged and skipped. Columns, Children, Rows, gaps and margins are then set
		// explicitly and override what was copied. Columns are assigned before Children is
		// replaced, so the column setter's remapping acts on the list from before the replacement,
		// while the Rows setter acts on the converted children.
		internal static GridLayout CreateFromSilverGrid(SilverGrid silverGrid, bool recursive = false)
		{
			GridLayout layout = new GridLayout();

			foreach (var prop in silverGrid.GetType().GetProperties())
			{
				foreach (var ownProp in layout.GetType().GetProperties())
				{
					if(prop.Name == ownProp.Name && prop.PropertyType == ownProp.PropertyType)
					{
						try
						{
							ownProp.SetValue(layout, prop.GetValue(silverGrid));
						}
						catch (Exception err)
						{
							LogConstants.SERVICE_LAYER.Warn(err, $"Couldn't convert property{prop.Name}");
						}
					}
				}
			}

			// Each converted column gets its own new Id.
			layout.Columns = silverGrid.Columns.Select(col => new GridLayoutColumn
			{
				Id = Guid.NewGuid(),
				LayoutType = col.LayoutType,
				MaxSize = col.MaxSize,
				MinSize = col.MinSize,
				RequestedSize = col.RequestedSize
			}).ToArray();

			layout.Children = silverGrid.Children.Select(child =>
			{
				// In recursive mode, nested SilverGrid children are converted first. Each
				// converted child is also written back into the source grid's child entry, so the
				// source is modified.
				if (recursive)
				{
					if (child.Child is SilverGrid grid)
					{
						child.Child = CreateFromSilverGrid(grid, true);
					}
				}

				return new GridLayoutChildInfo(child.Child, child.Column, child.ColumnSpan, child.Row, child.RowSpan);
			}).ToList();

			layout.Rows = silverGrid.Rows.Select(row => new GridLayoutRow
			{
				Id = Guid.NewGuid(),
				LayoutType = row.LayoutType,
				MaxSize = row.MaxSize,
				MinSize = row.MinSize,
				RequestedSize = row.RequestedSize,
			}).ToArray();

			// The single inner margin becomes both gaps, and the outer margin becomes all four
			// margins.
			layout.ColumnGap = silverGrid.InnerMargin;
			layout.RowGap = silverGrid.InnerMargin;

			layout.MarginTop = silverGrid.OuterMargin;
			layout.MarginRight = silverGrid.OuterMargin;
			layout.MarginBottom = silverGrid.OuterMargin;
			layout.MarginLeft = silverGrid.OuterMargin;

			return layout;
		}

		// Offers four insert-row or insert-column editors for this component, each shown above the
		// property list.
		public EditorInformation[] GetEditors()
		{
			EditorInformation[] editors = new FormComponentEditorInformation[]
			{
				new FormComponentEditorInformation()
				{
					ComponentId = ComponentId,
					MvcEditorClassName = "$DP.Designers.Forms.Editors.InsertRowUpEditor",
					MvcEditorGroupName = "Editors",
					EditorType = ObjectEditorType.AboveProperties,
					Name = "Add Row Before"
				},
				new FormComponentEditorInformation()
				{
					ComponentId = ComponentId,
					MvcEditorClassName = "$DP.Designers.Forms.Editors.InsertRowBottomEditor",
					MvcEditorGroupName = "Editors",
					EditorType = ObjectEditorType.AboveProperties,
					Name = "Add Row After"
				},
				new FormComponentEditorInformation()
				{
					ComponentId = ComponentId,
					MvcEditorClassName = "$DP.Designers.Forms.Editors.InsertColumnLeftEditor",
					MvcEditorGroupName = "Editors",
					EditorType = ObjectEditorType.AboveProperties,
					Name = "Add Column Before"
				},
				new FormComponentEditorInformation()
				{
					ComponentId = ComponentId,
					MvcEditorClassName = "$DP.Designers.Forms.Editors.InsertColumnRightEditor",
					MvcEditorGroupName = "Editors",
					EditorType = ObjectEditorType.AboveProperties,
					Name = "Add Column After"
				},
			};
			

			return editors;
		}

		// A null or empty row array is treated as one default row, so the result then has two
		// rows. Example: [A] becomes [A, A'], where A' copies A's sizing with a new Id. The Rows
		// setter then diffs and notifies.
		public void DuplicateLastRow()
		{
			GridLayoutRow[] rows = this.Rows;
			if (rows == null || rows.Length == 0)
			{
				rows = new GridLayoutRow[]
				{
					new GridLayoutRow(),
				};
			}

			GridLayoutRow last = rows.Last();
			GridLayoutRow newRow = new GridLayoutRow
			{
				Id = Guid.NewGuid(),
				LayoutType = last.LayoutType,
				MaxSize = last.MaxSize,
				MinSize = last.MinSize,
				RequestedSize = last.RequestedSize
			};
			rows = rows.Concat(new GridLayoutRow[]
			{
				newRow
			}).ToArray();

			this.Rows = rows;
		}

		// Same steps as DuplicateLastRow, applied to Columns.
		public void DuplicateLastColumn()
		{
			GridLayoutColumn[] columns = this.Columns;
			if (columns == null || columns.Length == 0)
			{
				columns = new GridLayoutColumn[]
				{
					new GridLayoutColumn(),
				};
			}

			GridLayoutColumn last = columns.Last();
			GridLayoutColumn newColumn = new GridLayoutColumn()
			{
				Id = Guid.NewGuid(),
				LayoutType = last.LayoutType,
				MaxSize = last.MaxSize,
				MinSize = last.MinSize,
				RequestedSize = last.RequestedSize
			};
			columns = columns.Concat(new GridLayoutColumn[]
			{
				newColumn
			}).ToArray();

			this.Columns = columns;
		}

		// Inserts a fixed row with RequestedSize 30. An index at or past the end appends, and a
		// negative index throws from List.Insert. Children are not shifted here; AddChild does
		// that itself after calling this.
		public void InsertRow(int rowIndex)
		{
			GridLayoutRow newRow = new GridLayoutRow()
			{
				Id = Guid.NewGuid(),
				LayoutType = LayoutElementType.Fixed,
				RequestedSize = 30
			};

			List<GridLayoutRow> rowsList = new List<GridLayoutRow>(rows);
			if (rowIndex < rowsList.Count)
			{
				rowsList.Insert(rowIndex, newRow);
			}
			else
			{
				rowsList.Add(newRow);
			}

			this.rows = rowsList.ToArray();
		}

		// Copies the template's sizing under a new Id. Children are not shifted and no change
		// notification is raised.
		public void InsertColumnAtSpecficIndex(GridLayoutColumn column, int columnIndex)
		{
			GridLayoutColumn newColumn = new GridLayoutColumn()
			{
				Id = Guid.NewGuid(),
				LayoutType = column.LayoutType,
				RequestedSize = column.RequestedSize,
				MinSize = column.MinSize,
				MaxSize = column.MaxSize
			};

			List<GridLayoutColumn> columnList = new List<GridLayoutColumn>(columns);
			if (columnIndex < columnList.Count)
			{
				columnList.Insert(columnIndex, newColumn);
			}
			else
			{
				columnList.Add(newColumn);
			}

			this.columns = columnList.ToArray();
		}

		// Copies the template row's sizing under a new Id, at the index or appended. Child rows
		// are not shifted and no event is raised.
		public void InsertRowAtSpecificIndex(GridLayoutRow row, int rowIndex)
		{
			GridLayoutRow newRow = new GridLayoutRow()
			{
				Id = Guid.NewGuid(),
				LayoutType = row.LayoutType,
				RequestedSize = row.RequestedSize,
				MinSize = row.MinSize,
				MaxSize = row.MaxSize
			};

			List<GridLayoutRow> rowList = new List<GridLayoutRow>(rows);
			if (rowIndex < rowList.Count)
			{
				rowList.Insert(rowIndex, newRow);
			}
			else
			{
				rowList.Add(newRow);
			}

			this.rows = rowList.ToArray();
		}
	}

	/// <summary>
	/// Adds only client serialization to GridChildInfo's column, row and span data.
	/// </summary>
	public sealed class GridLayoutChildInfo : GridChildInfo
	{
		public GridLayoutChildInfo(object child, int column, int columnSpan, int row, int rowSpan) : base(child, column, columnSpan, row, rowSpan)
		{
		}

		/// <summary>
		/// Returns a copy with Child cleared, so the original entry keeps its component.
		/// </summary>
		public override SilverContainerChildInfo ToClientData()
		{
			return new GridLayoutChildInfo(Child, Column, ColumnSpan, Row, RowSpan)
			{
				Child = null,
			};
		}
	}

	/// <summary>
	/// GridLayoutColumn and GridLayoutRow differ only by type, which HasDifferences uses to decide
	/// whether Column or Row gets remapped.
	/// </summary>
	public sealed class GridLayoutColumn : SilverGridLayoutEntity
	{

	}
	
	public sealed class GridLayoutRow : SilverGridLayoutEntity
	{
		
	}
}
