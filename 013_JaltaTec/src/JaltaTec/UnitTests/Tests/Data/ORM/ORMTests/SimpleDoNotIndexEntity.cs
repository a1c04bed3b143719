/*
 * Defines a minimal ORM entity with a string primary key and two boolean flags stored as ORM
 * fields, both false by default, and marks itself through IDoNotIndexEntity.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.Utilities.Xml;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Utilities;

namespace JaltaTec.UnitTests.Tests.Data.ORM.ORMTests
{
    [ORMEntity]
    public class SimpleDoNotIndexEntity : AbstractEntity, IDoNotIndexEntity 
    {
		[ORMPrimaryKeyField]
		private string id = null;
		public string Id
		{
			get { return this.id; }
			set { this.id = value; }
		}
		

          /// <summary>
          /// Returns an empty array whatever user context and action types are passed, so the
          /// entity offers no actions.
          /// </summary>
          public override BaseActionType [] GetActions(AbstractUserContext userContext, EntityActionType [] types) 
          {
              return new BaseActionType[]{};
          }

		[ORMField]
		private bool doNotIndexContent = false;
		public bool DoNotIndexContent { get => doNotIndexContent; set => doNotIndexContent = value; }

		[ORMField]
		private bool neverExport = false;
		public bool NeverExport { get => neverExport; set => neverExport = value; }
    }
	
}
