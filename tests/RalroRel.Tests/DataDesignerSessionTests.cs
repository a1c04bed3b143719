using System;
using System.Linq;
using Decisions.UnitTests.Tests.Design.InputData;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Edit.InputData;
using TorveNor.Design.Flow.Service.Edit.InputData.DisplayData;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using Xunit;

namespace RalroRel.Tests
{
	/// <summary>
	/// The data designer (DataDesignerService) on a flow's inputs and on a design pattern, through the
	/// suite's own assertions (013 DataDesignerAssert: the diagrams match the element's data, and no
	/// context provider is left once the session is saved or cancelled).
	/// </summary>
	[Collection("Server")]
	public class DataDesignerSessionTests
	{
		private readonly ServerFixture server;

		public DataDesignerSessionTests(ServerFixture server)
		{
			this.server = server;
		}

		/// <summary>
		/// A designer session on a flow being edited adds inputs; saved, they are the flow's inputs,
		/// cancelled they are not.
		/// </summary>
		[Fact]
		public void AFlowsInputsAreEditedInTheDataDesigner()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string folder = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Data Designer " + Guid.NewGuid(), null, "COMPONENTS FOLDER");
				string flowId = ConfigurationStorageService.Instance.CreateFlowWithId(system, SequentialGuid.NewGuid().ToString(), folder, "Inputs");
				string sessionId = FlowEditService.Instance.OpenFlowForEditing(system, flowId).FlowSessionId;
				try
				{
					DataDesignerAssert.EditFlowInputData(sessionId, (session, _) =>
					{
						DataDesignerService.Instance.AddDiagram(system, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(new DataDescription(typeof(string), "name")));
						DataDesignerService.Instance.AddDiagram(system, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(new DataDescription(typeof(int), "counts", true)));
						return true;
					});
					DataDesignerAssert.EditFlowInputData(sessionId, (session, _) =>
					{
						DataDesignerService.Instance.AddDiagram(system, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData(new DataDescription(typeof(string), "dropped")));
						return false;
					});

					Assert.Equal(new[] { "name", "counts" }, FlowEditService.GetFlowFromSession(sessionId).GetDeclaredInputData().Select(d => d.Name));
				}
				finally
				{
					FlowEditService.Instance.CancelFlowEdit(system, sessionId);
				}
			}
		}

		/// <summary>
		/// A design pattern in a new folder opens in the designer (its folder path is known); the
		/// info panel's and a diagram's editing contexts are found (the diagram's snapshot names its
		/// editing context), and a name edited in the info panel changes the session; saved, repeated
		/// input names are numbered and an output without a name is dropped.
		/// </summary>
		[Fact]
		public void ADesignPatternsDataIsEditedInTheDataDesigner()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				string folder = FolderService.Instance.CreateSubFolder(system, SequentialGuid.NewGuid().ToString(), "Data Designer " + Guid.NewGuid(), null, "COMPONENTS FOLDER");
				string patternId = Guid.NewGuid().ToString();
				new ORM<DeclaredInterface>().Store(new DeclaredInterface { Id = patternId, EntityFolderID = folder, EntityName = "Pattern " + patternId });
				try
				{
					DataDesignerAssert.EditDesignPatternData(patternId, (session, _) =>
					{
						Assert.StartsWith("Data Designer ", session.Path.Last());
						string info = DataDesignerService.Instance.GetInfoPanelContext(system, session.SessionId);
						ContextProviderService.Instance.SetValue(system, info, new[] { "[nocategory]", "EntityName" }, new DataPair("value", "Renamed"));
						ContextProviderService.Instance.EditComplete(system, info, EditCompleteType.Saved);
						Assert.True(DataDesignerService.Instance.HasChanges(system, session.SessionId));
						foreach (string name in new[] { "text", "text" })
							DataDesignerService.Instance.AddDiagram(system, session.SessionId, DataDesignerSurfaceType.Input, new AddDiagramDisplayData { Name = name, FullTypeName = "System.String", View = new DiagramView() });
						ContextProviderNode diagram = DataDesignerService.Instance.GetPropertiesSnapshot(system, session.SessionId, DataDesignerSurfaceType.Input, session.InputDiagrams[0].Id, false);
						Assert.False(string.IsNullOrEmpty(diagram.EditingContextId));
						ContextProviderService.Instance.EditComplete(system, diagram.EditingContextId, EditCompleteType.Canceled);
						DataDesignerService.Instance.AddDiagram(system, session.SessionId, DataDesignerSurfaceType.Output, new AddDiagramDisplayData { Name = "", FullTypeName = "System.String", View = new DiagramView() });
						return true;
					});

					DeclaredInterface pattern = new ORM<DeclaredInterface>().Fetch(patternId);
					Assert.Equal("Renamed", pattern.EntityName);
					Assert.Equal(new[] { "text", "text1" }, pattern.GetDeclaredInputData().Select(d => d.Name));
					Assert.Empty(pattern.OutputData);
				}
				finally
				{
					new ORM<DeclaredInterface>().Delete(patternId);
				}
			}
		}

		/// <summary>
		/// A data structure is removed by its full name (the data structure service's contract).
		/// </summary>
		[Fact]
		public void ADataStructureIsRemovedByItsFullName()
		{
			Assert.Null(server.Failure);
			SystemUserContext system = new SystemUserContext();
			using (UserContextHolder.Register(system))
			{
				EnumDataType values = new EnumDataType { DataTypeNameSpace = "DataDesignerSession", DataTypeName = "Shade" + Guid.NewGuid().ToString("N").Substring(0, 8), EntityFolderID = "COMPONENTS FOLDER", EnumValues = new[] { "Dark" } };
				DataStructureService.Instance.AddEnumStructureObj(system, values);
				Assert.NotNull(DataStructureService.GetDataStructureByName(values.DataTypeFullName));

				DataStructureService.Instance.RemoveDataStructureByName(system, values.DataTypeFullName);

				Assert.Null(DataStructureService.GetDataStructureByName(values.DataTypeFullName));
			}
		}
	}
}
