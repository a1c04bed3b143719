/*
 * Provides the base for merge field extensions that belong to a TextMerge. It gives each one a
 * lazily created GUID id, raises change notifications, and reports validation issues. Subclasses
 * call GetValidationIssuesForDataPath to check that a data path resolves to a data description of
 * a type compatible with at least one allowed type. The owning TextMerge must be set before path
 * validation or GetTextMergeId is called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;


namespace TorveNor.Design.Text
{
    [Writable]
    public abstract class AbstractMergeFieldExtension : INotifyPropertyChanged, IValidationSource
	{
		/// <summary>
		/// Owning merge, set through TextMerge without raising PropertyChanged; GetValidationIssues
		/// reports it missing and GetTextMergeId throws.
		/// </summary>
		private TextMerge textMerge;

        [WritableValue]
		private string id;
		[PropertyHidden]
		public abstract string Name
		{
			get;
		}

		[PropertyHidden]
		public string Id {
            get
            {
				// An unset or empty id becomes a new GUID on first read and is kept without
				// raising PropertyChanged, so setting an empty id makes the next read generate
				// another.
				if (String.IsNullOrEmpty(id))
				{
					id = Guid.NewGuid().ToString();
				}
                return id;
			}
            set
            {
				id = value;
				OnPropertyChanged("Id");
			}
		}
		
		[PropertyHidden]
		public TextMerge TextMerge {
			get {
				return textMerge;
			}
			set
			{
				textMerge = value;
			}
		}

		internal string GetTextMergeId()
		{
			if (textMerge == null)
			{
				throw new LoggedException("TextMerge is not set");
			}
			return textMerge.Id;
		}

		#region INotifyPropertyChanged Members
		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}
		#endregion

		public virtual ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			
            if (this.textMerge == null)
            {
                issues.Add(new ValidationIssue(this, "FieldExtension is not a part of text merge.") { Level = BreakLevel.Fatal });
            }
            return issues.ToArray();
		}

		protected ValidationIssue[] GetValidationIssuesForDataPath(string dataPath, string fieldName, params Type[] allowedTypes)
        {
			List<ValidationIssue> issues = new List<ValidationIssue>();

			DataDescription dataDesc = this.TextMerge.GetDataDescription(dataPath);
			// An unresolved path ends validation with one issue and no type check: a warning when
			// the path exists in the merge's dynamic input data, otherwise fatal.
			if (dataDesc == null)
			{
				if (DynamicVariableTreeFactory.VariableExists(dataPath, this.TextMerge.InputData))
				{
					issues.Add(new ValidationIssue(this, "[" + dataPath + "] is dynamic data of unknown type", String.Empty, BreakLevel.Warning, fieldName));
				}
				else
				{
					issues.Add(new ValidationIssue(this, "Data not found [" + dataPath + "]", String.Empty, BreakLevel.Fatal, fieldName));
				}
				return issues.ToArray();
			}

			// found stays true until some allowed type matches, so the incompatible-type issue is
			// added only when none match, and always when allowedTypes is empty.
			bool found = true;
			foreach (Type type in allowedTypes)
			{
				if (CheckDataDescriptionType(dataDesc, type))
				{
					found = false;
				}
			}
            if (found)
            {
	            issues.Add(new ValidationIssue(this, "Incompatible data type", String.Empty, BreakLevel.Fatal, fieldName));
            }

            return issues.ToArray();
		}

		/// <summary>
		/// Throws unless the description's type is a QuameVex with a native type. An
		/// array type needs a list description and is checked by element type, so string[] accepts
		/// only a list whose native type is assignable from string.
		/// </summary>
		private bool CheckDataDescriptionType(DataDescription dataDesc, Type type)
        {
			Type validType = null;
			if (dataDesc.Type is QuameVex)
			{
				validType = ((QuameVex)dataDesc.Type).ToNativeType();
			}
			if (validType == null)
			{
				throw new LoggedException("Failed to get data description type");
			}

			bool isValid = true;
			// Example: native type object with type int is valid, but native type string with type
			// int fails IsAssignableFrom.
			if (type.IsArray && !dataDesc.IsList)
			{
				isValid = false;
			}
			else if (!validType.IsAssignableFrom(type.IsArray ? type.GetElementType() : type))
			{
				isValid = false;
			}
			return isValid;
		}

		public override string ToString()
		{
			return String.Format("{0}, Id:{1}", this.Name, this.Id);
		}
	}
}
