using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	/// <summary>
	/// Behaviour for flows that build one tile for a page. The flow is started with the folder,
	/// page name and page context it is shown in, and its outputs are held to the tile it returns.
	/// </summary>
	public class TileReturnFlowBehavior : DefaultFlowBehavior
	{
		public const string INPUT_FOLDER_ID = "FolderId";
		public const string INPUT_PAGE_NAME = "PageName";
		public const string INPUT_PAGE_CONTEXT_ID = "PageContextId";

		public override bool IsUserSettable
		{
			get
			{
				return false;
			}
		}

		public override bool IncludeInRecentResults
		{
			get
			{
				return false;
			}
		}

		public override bool ShowFlowInputData(Flow f)
		{
			return true;
		}

		/// <summary>
		/// Replaces any declared inputs with the three values the tile is started with.
		/// </summary>
		public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
		{
			return new DataDescription[]
			{
				new DataDescription(typeof(string), INPUT_FOLDER_ID),
				new DataDescription(typeof(string), INPUT_PAGE_NAME),
				new DataDescription(typeof(string), INPUT_PAGE_CONTEXT_ID)
			};
		}

		public override bool ConstrainFlowOutputs
		{
			get
			{
				return true;
			}
		}

		public override OutcomeScenarioData[] DefaultOutputs
		{
			get
			{
				return new OutcomeScenarioData[] { new OutcomeScenarioData("Done", new DataDescription[] { new DataDescription(typeof(TileReturn), "Tile") }) };
			}
		}
	}
}
