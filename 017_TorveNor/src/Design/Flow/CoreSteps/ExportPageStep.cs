/*
 * Describes a flow step that exports a page. It declares one outcome, "Done", carrying a file, and
 * lists the step's inputs, several of which attach picker editors for choosing a folder, page or
 * template. Both properties build fresh arrays on each read, so callers never share one instance.
 */
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Page;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Properties.Attributes;
using System.Xml.Serialization;

namespace TorveNor.Design.Flow.CoreSteps
{
	[Writable]
	[ValidationRules]
	public sealed class ExportPageStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, IDataProducer
	{
		/// <summary>
		/// Each read returns a new one-element array, and the "Done" outcome carries a single data
		/// entry, the produced file.
		/// </summary>
		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[]
				{
					new OutcomeScenarioData("Done", new DataDescription[]
					{
						new DataDescription(new QuameVex(typeof(FileData)), "File", false, true, true)
					}
					)
				};
			}
		}
		public DataDescription[] InputData
		{
			get
			{
				// Orientation and size differ from the other four entries only in their second
				// flag: they pass true, the rest pass false.
				DataDescription[] dataDescriptions = new DataDescription[]
				{
					new DataDescription(new QuameVex(typeof(PrintContextType)), "Export Type", false, false, true),
					new DataDescription(new QuameVex(typeof(string)), "Folder Id", false, false, true)
					{
						EditorAttribute = new FolderPickerEditorAttribute()
					},
					new DataDescription(new QuameVex(typeof(string)), "Page Id", false, false, true)
					{
						EditorAttribute = new ElementRegistrationPickerEditor(ElementType.Page, false)
					},
					new DataDescription(new QuameVex(typeof(string)), "Template Id", false, false, true)
					{
						// Unlike the Page Id picker's single-type overload, this one takes an
						// element-type array, the "PrintPageTemplate" argument and
						// PickerActions.All.
						EditorAttribute = new ElementRegistrationPickerEditor(new ElementType[]
						{
							ElementType.Page
						}, "PrintPageTemplate", false, PickerActions.All)
					},
					new DataDescription(new QuameVex(typeof(PDFPageOrientation)), "Page Orientation", false, true, true),
					new DataDescription(new QuameVex(typeof(PDFPageSize)), "Page Size", false, true, true)
				};

				return dataDescriptions;
			}
		}

		public ResultData Run(StepStartData data)
		{
			return new ResultData();
		}
	}

}
