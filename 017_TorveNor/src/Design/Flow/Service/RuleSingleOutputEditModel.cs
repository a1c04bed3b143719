/*
 * Property-grid edit model over one Rule's output settings; each property reads and writes
 * straight through to the wrapped rule, so the model keeps no state of its own. Every setter
 * compares first and raises PropertyChanged only when the value really differs, so assigning the
 * same value again fires nothing. The attributes order the fields in an Output group and tie the
 * visibility of some fields, by name, to CanChangeOutputData and UseCustomEditor.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TorveNor.Design.Flow.Service
{
	public class RuleSingleOutputEditModel : INotifyPropertyChanged
	{
		/// <summary>
		/// All property values live on this rule; the model never replaces it.
		/// </summary>
		private readonly Rule rule;
		public RuleSingleOutputEditModel(Rule rule)
		{
			this.rule = rule;
		}

		/// <summary>
		/// Read fresh from the rule's behavior on each access, and referenced by name from the
		/// visibility attributes of other properties.
		/// </summary>
		[PropertyHidden]
		public bool CanChangeOutputData => this.rule.GetRuleBehavior().CanChangeOutputData;

		[PropertyClassification(30, "Is List", "Output")]
		[PropertyHiddenByValue(nameof(CanChangeOutputData), false, true)]
		public bool IsList
		{
			get
			{
				return this.rule.IsList;
			}
			set
			{
				if(this.rule.IsList != value)
				{
					this.rule.IsList = value;
					OnPropertyChanged();
				}
			}
		}

		[PropertyClassification(20, "Output Type", "Output")]
		[BooleanPropertyHidden(nameof(CanChangeOutputData), false)]
		public DecisionsType OutputType
		{
			get
			{
				return this.rule.OverrideOutputType;
			}
			set
			{
				if (this.rule.OverrideOutputType == value)
					return;

				this.rule.OverrideOutputType = value;
				OnPropertyChanged();
			}
		}

		[PropertyClassification(40, "Use Custom Editor", "Output")]
		public bool UseCustomEditor
		{
			get
			{
				return this.rule.UseCustomEditor;
			}
			set
			{
				if(this.rule.UseCustomEditor == value)
				{
					return;
				}

				this.rule.UseCustomEditor = value;
				OnPropertyChanged();
			}
		}

		[PropertyClassification(50, "Custom Editor Type", "Output")]
		[SelectPropertyEditor]
		[PropertyHiddenByValue(nameof(UseCustomEditor), false, true)]
		public string CustomEditorType
		{
			get
			{
				return this.rule.CustomEditorType;
			}
			set
			{
				if(this.rule.CustomEditorType == value)
				{
					return;
				}

				this.rule.CustomEditorType = value;
				OnPropertyChanged();
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// CallerMemberName fills in the calling property's name, so each setter raises the event
		/// for itself without passing a string.
		/// </summary>
		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
