using System.Collections.Generic;
using System.IO;
using TorveNor;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.CLI.UI.Interfaces
{
    /// <summary>
    /// An action of an entity run on the command line: the class that an action's CLIActionHandler
    /// names. The host gives it the user, the entity and the action, then runs it on the arguments.
    /// </summary>
    public interface ICLIEntityAction
    {
        void SetEntityAction(BaseActionType action);

        void SetEntityID(string entityId, string entityClassName);

        void SetUserContext(AbstractUserContext userContext);

        void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output);

        string GetUsage();

        string Name { get; }
    }
}
