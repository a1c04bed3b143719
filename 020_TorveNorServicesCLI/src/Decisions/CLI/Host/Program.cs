/*
 * Requires six positional arguments. It logs in by REST with the user id and password to get a
 * session context, then asks the folder service for the entity's CLI actions. For folders, it
 * falls back to the folder's create methods. The matched action's handler class is found by name
 * and created through its parameterless constructor, then given the context, entity and rebuilt
 * action. It runs with the arguments after the sixth, parsed into a dictionary keyed by name. Any
 * failure prints "Error: " with the message and exits with 1; success exits with 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Decisions.CLI.UI.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorveNor;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.RESTServices;

namespace Decisions.CLI.Host
{
    /// <summary>
    /// The command-line host: logs in to the server, finds the named action among the entity's
    /// actions, creates the class its CLIActionHandler names and runs it on the console with the
    /// "-name value" arguments.
    /// </summary>
    static class Program
    {
        const string USAGE = "usage: TorveNor.Services.CLI <portal url> <user id> <password> <entity type> <entity id> <action name> [-name [value]]...";

        static int Main(string[] args)
        {
            if (args.Length < 6)
            {
                Console.Error.WriteLine(USAGE);
                return 1;
            }
            // Trailing slashes are removed so that each API path below joins with exactly one
            // slash.
            string portalUrl = args[0].TrimEnd('/');
            string entityType = args[3];
            string entityId = args[4];
            string actionName = args[5];
            // Set as the default base URL before any service call is made.
            BaseRestService.DefaultServiceBaseUrl = portalUrl;
            try
            {
                PasswordCredentialsUserContext credentials = new PasswordCredentialsUserContext { UserID = args[1], Password = args[2] };
                SessionUserContext userContext = RestServiceHelper.Call<SessionUserContext>(portalUrl + "/API/AccountService/JS/LoginUser",
                    new RestParameter("context", credentials));

                JArray actions = RestServiceHelper.Call<JArray>(portalUrl + "/API/FolderService/JS/GetActionsForAnyEntity",
                    new RestParameter("userContext", userContext),
                    new RestParameter("actionTypes", new[] { EntityActionType.CLI }),
                    new RestParameter("typeName", entityType),
                    new RestParameter("entityID", entityId));
                JObject action = FindAction(actions, actionName);
                // The fallback applies only when the entity type is exactly Folder's full name and
                // no CLI action matched.
                if (action == null && entityType == typeof(Folder).FullName)
                {
                    // A folder's create actions (its "Add" menu) are asked of the folder service.
                    Folder folder = new FolderServiceClient().GetByID(userContext, entityId);
                    action = FindAction(RestServiceHelper.Call<JArray>(portalUrl + "/API/FolderService/JS/GetCreateMethods",
                        new RestParameter("folder", folder),
                        new RestParameter("userContext", userContext)), actionName);
                }
                if (action == null)
                    throw new Exception(string.Format("'{0}' has no action '{1}'", entityId, actionName));
                // An action without a CLIActionHandler member gives null here and is reported as
                // not runnable from the command line.
                string className = (string)action["CLIActionHandler"]?["ClassName"];
                if (string.IsNullOrEmpty(className))
                    throw new Exception(string.Format("action '{0}' cannot run on the command line", actionName));
                Type handlerType = TypeUtilities.FindTypeByFullName(className);
                if (handlerType == null)
                    throw new Exception(string.Format("handler '{0}' of action '{1}' was not found", className, actionName));

                // The cast throws InvalidCastException if the named type does not implement
                // ICLIEntityAction, and it is reported like any other error. The setters run
                // before Execute because the handlers read those values.
                ICLIEntityAction handler = (ICLIEntityAction)Activator.CreateInstance(handlerType);
                handler.SetUserContext(userContext);
                handler.SetEntityID(entityId, entityType);
                handler.SetEntityAction(ReadAction(action));
                // ToDictionary throws ArgumentException if a name repeats, as in "-value a -value
                // b".
                handler.Execute(Argument.ParseArgs(args.Skip(6).ToArray()).ToDictionary(a => a.Name), Console.In, Console.Out);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Error: " + ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// The action named so, by its untranslated name or its name.
        /// </summary>
        static JObject FindAction(JArray actions, string actionName)
        {
            // Comparison ignores case, and within each action NTNM is checked before Nm. The first
            // action that matches either one wins.
            return actions.OfType<JObject>().FirstOrDefault(a => string.Equals((string)a["NTNM"], actionName, StringComparison.OrdinalIgnoreCase)
                || string.Equals((string)a["Nm"], actionName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The action as the server sent it, of the type its "__type" tag ("Name:#Namespace") names.
        /// </summary>
        static BaseActionType ReadAction(JObject action)
        {
            // For example, "OpenUrlAction:#Some.Namespace" resolves Some.Namespace.OpenUrlAction.
            // A tag of any other shape, or an unknown type, gives the handler a null action.
            string[] tag = ((string)action["__type"] ?? "").Split(new[] { ":#" }, StringSplitOptions.None);
            Type actionType = tag.Length == 2 ? TypeUtilities.FindTypeByFullName(tag[1] + "." + tag[0]) : null;
            if (actionType == null)
                return null;
            // Made without its constructor, which reads the server's settings, and filled from the
            // members the server sent.
            BaseActionType result = (BaseActionType)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(actionType);
            using (JsonReader reader = action.CreateReader())
            {
                // Each deserialization error is marked handled, so members that fail are skipped
                // and a partly filled action is returned instead of an exception.
                JsonSerializer.Create(new JsonSerializerSettings { Error = (sender, e) => e.ErrorContext.Handled = true }).Populate(reader, result);
            }
            return result;
        }
    }
}
