using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
	/// <summary>
	/// Runs at initialization and deletes the listed rule step registrations from the component
	/// catalogue.
	/// </summary>
	class RemoveOldRuleSteps : IInitializable
	{
		public void Initialize()
		{
			// Each entry pairs the folder path segments under the components folder with the rule
			// step name.
			List<Tuple<string[], string>> rules = new List<Tuple<string[], string>>();
			
			//These are rules where there is a corresponding temporal rule. So if someone wants a "date" version 
			//of "Is Not Specified", we have "Is Not Entered", and so the rule is redundent.
			rules.Add(new Tuple<string[], string>(new[] { "Date Rules" }, "Is Not Specified"));

			//These rules should be hidden from the editor, but left there for legacy situations.
			rules.Add(new Tuple<string[], string>(new[] { "Text Rules"}, "List Does Not Contain All"));
			rules.Add(new Tuple<string[], string>(new[] { "Text Rules"}, "List Does Not Contain Any"));
			rules.Add(new Tuple<string[], string>(new[] { "List" }, "List Does Not Contain All"));
			rules.Add(new Tuple<string[], string>(new[] { "List" }, "List Does Not Contain Any"));
			rules.Add(new Tuple<string[], string>(new[] { "Text Rules" }, "Text contained at position"));

			// One rule name can be registered under several folders, so each folder is listed on
			// its own.
			rules.Add(new Tuple<string[], string>(new[] { "Legacy" }, "List Does Not Contain"));
			rules.Add(new Tuple<string[], string>(new[] { "Text Rules", "Legacy" }, "Not Contains"));
			rules.Add(new Tuple<string[], string>(new[] { "Text Rules", "Legacy" }, "Not In List"));
			rules.Add(new Tuple<string[], string>(new[] { "Text Rules", "Legacy" }, "List Does Not Contain"));
			rules.Add(new Tuple<string[], string>(new[] { "Text Rules", "Legacy" }, "Does Not Start With"));

			rules.Add(new Tuple<string[], string>(new[] { "Text Rules" }, "Not Contains"));
			rules.Add(new Tuple<string[], string>(new[] { "Text Rules" }, "Not In List"));
			rules.Add(new Tuple<string[], string>(new[] { "Text Rules" }, "List Does Not Contain"));
			rules.Add(new Tuple<string[], string>(new[] { "Text Rules" }, "Does Not Start With"));
			rules.Add(new Tuple<string[], string>(new[] { "Text Rules"}, "Character equals character"));
			rules.Add(new Tuple<string[], string>(new[] { "Text Rules", "Character Rules" }, "Character equals character"));

			ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

			// The system user context is used for both the folder lookup and the deletes.
			SystemUserContext systemuserContext = new SystemUserContext(); // no folder will be secured to let us get there and delete them if necessary

			foreach(var rule in rules)
			{
				// Segments are joined with "/", so { "Text Rules", "Legacy" } becomes "Text
				// Rules/Legacy". The resulting folder id is matched against entity_folder_id.
				string folderFullID = FolderService.CreateSubPath(systemuserContext, "COMPONENTS FOLDER", String.Join("/", rule.Item1), typeof(ComponentsFolder).FullName);
				
				// All three conditions must hold, so a registration with the same name in another
				// folder, or one that is not a rule step, is kept.
				orm.Delete( 
					new FieldWhereCondition("is_rule_step", QueryMatchType.Equals, true),
					new FieldWhereCondition("entity_name", QueryMatchType.Equals, rule.Item2),
					new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderFullID) );
			}
		}
	}
}
