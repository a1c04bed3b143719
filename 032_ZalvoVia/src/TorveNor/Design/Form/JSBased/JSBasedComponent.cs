/*
 * Base designer component for JavaScript-driven elements. It persists a registration id, a JS
 * class and file name, and design-time data, each set through ChangeProperty. Both array
 * properties never return null: an unset array reads as a new empty array, so callers can
 * enumerate it without checks.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using Welnotec.Components;

namespace TorveNor.Design.Form.JSBased
{
	public class JSBasedComponent : Silverlight.UI.Forms.SilverFormComponentBase
	{
		

		#region Designer Properties


		private string registrationId = null;
		[WritableValue(), PropertyClassification(30, "Element Registration", "Javascript Settings"), ReadonlyEditor()]
		public string RegistrationId
		{
			get { return this.registrationId; }
			set { this.ChangeProperty(ref registrationId, value); }
		}

		private string jsClassName = null;
		[WritableValue(), PropertyClassification(10, "JS Class Name", "Javascript Settings"), ReadonlyEditor(), ClientOption()]
		public string JsClassName
		{
			get { return this.jsClassName; }
			set { this.ChangeProperty(ref jsClassName, value); }
		}

		private string jsFileName = null;
		[WritableValue(), PropertyClassification(20, "JS File Name", "Javascript Settings"), ReadonlyEditor(), ClientOption()]
		public string JsFileName
		{
			get { return this.jsFileName; }
			set { this.ChangeProperty(ref jsFileName, value); }
		}

		private FormInputDataDescription[] designTimeData = null;
		[WritableValue(), PropertyHidden()]
		public FormInputDataDescription[] DesignTimeData
		{
			// While unset, each read makes a fresh empty array, so edits to the returned array are
			// not kept; assign through the setter instead.
			get { return this.designTimeData ?? new FormInputDataDescription[0]; }
			set { this.ChangeProperty(ref designTimeData, value); }
		}

		private DataPair[] designTimeDataPairs = null;
		[WritableValue(), PropertyHidden(), ClientOption()]
		public DataPair[] DesignTimeDataPairs
		{
			// Carries the ClientOption attribute like the class and file names, which
			// DesignTimeData does not.
			get { return this.designTimeDataPairs ?? new DataPair[0]; }
			set { this.ChangeProperty(ref designTimeDataPairs, value); }
		}

		#endregion

	}
}
