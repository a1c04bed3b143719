/*
 * The host creates a handler and passes it the user context, entity id and action through the
 * setters. Execute then reads its inputs and makes one call on CommonActionServiceClient. Inputs
 * come from the parsed arguments, keyed by name without the dash; a missing one is prompted for on
 * output and read as one line from input. The display and URL handlers only print data carried in
 * the action itself. The setters must run first, because ActionName dereferences Action.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Decisions.CLI.UI.Interfaces;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.CLI.Host.Actions.Common
{
    /// <summary>
    /// The command-line handlers that the platform's common actions name (CLIActionHandler): each
    /// takes its value from the -value argument, or asks for it on the console, and hands it to the
    /// common action service for the action and entity the host gave it.
    /// </summary>
    public abstract class CommonActionHandler : ICLIEntityAction
    {
        /// <summary>
        /// UserContext, EntityId and Action are null until the host calls the matching setters.
        /// </summary>
        protected AbstractUserContext UserContext;
        protected string EntityId;
        protected BaseActionType Action;
        /// <summary>
        /// Each handler instance creates its own service client.
        /// </summary>
        protected readonly CommonActionServiceClient Service = new CommonActionServiceClient();

        public void SetEntityAction(BaseActionType action) { Action = action; }

        public void SetEntityID(string entityId, string entityClassName) { EntityId = entityId; }

        public void SetUserContext(AbstractUserContext userContext) { UserContext = userContext; }

        public abstract void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output);

        /// <summary>
        /// The default usage for handlers that take a single -value. Handlers that read other
        /// arguments, or none, override it.
        /// </summary>
        public virtual string GetUsage() { return Name + " [-value <value>]"; }

        /// <summary>
        /// Falls back to the class name while no action is set, so GetUsage works before
        /// SetEntityAction.
        /// </summary>
        public string Name { get { return Action != null ? Action.Name : GetType().Name; } }

        /// <summary>
        /// Needs Action to be set. This unique name is what every service call is made with.
        /// </summary>
        protected string ActionName { get { return Action.ActionUniqueName; } }

        /// <summary>
        /// An argument given without a value (Val is null) counts as missing and is prompted for.
        /// At end of input ReadLine returns null, and that null is returned to the caller.
        /// </summary>
        protected static string Read(Dictionary<string, Argument> args, string name, string prompt, TextReader input, TextWriter output)
        {
            if (args.ContainsKey(name) && args[name].Val != null)
                return args[name].Val;
            output.Write(prompt + ": ");
            return input.ReadLine();
        }

        protected static string ReadValue(Dictionary<string, Argument> args, TextReader input, TextWriter output)
        {
            return Read(args, "value", "value", input, output);
        }

        protected static FileData ReadFile(Dictionary<string, Argument> args, TextReader input, TextWriter output)
        {
            string path = Read(args, "file", "file", input, output);
            // The whole file is read into memory and sent with its name only: "-file docs/a.pdf"
            // sends the name a.pdf. A missing file throws before any service call.
            return new FileData(Path.GetFileName(path), File.ReadAllBytes(path));
        }

        protected static string[] ReadList(Dictionary<string, Argument> args, TextReader input, TextWriter output)
        {
            // Empty pieces are dropped before trimming, so "a, b,,c" gives a, b and c. However,
            // "a, ,b" gives a, an empty string and b, because " " is not empty until it is
            // trimmed.
            return ReadValue(args, input, output).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
        }
    }

    public class GetStringActionHandler : CommonActionHandler
    {
        /// <summary>
        /// The text is sent as typed, including an empty string.
        /// </summary>
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output) { Service.ProcessTextAction(UserContext, ActionName, EntityId, ReadValue(args, input, output)); }
    }

    public class GetDateTimeActionHandler : CommonActionHandler
    {
        /// <summary>
        /// Parsed with the invariant culture. A value that cannot be parsed throws FormatException,
        /// which the host reports as an error.
        /// </summary>
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output) { Service.ProcessDateTimeAction(UserContext, ActionName, EntityId, DateTime.Parse(ReadValue(args, input, output), CultureInfo.InvariantCulture)); }
    }

    public class GetTimeSpanActionHandler : CommonActionHandler
    {
        /// <summary>
        /// Uses the invariant d.hh:mm:ss form, so "1.02:03:04" is one day, two hours, three minutes
        /// and four seconds.
        /// </summary>
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output) { Service.ProcessTimespanAction(UserContext, ActionName, EntityId, TimeSpan.Parse(ReadValue(args, input, output), CultureInfo.InvariantCulture)); }
    }

    public class GetIntActionHandler : CommonActionHandler
    {
        /// <summary>
        /// Throws OverflowException for values outside the Int32 range and FormatException for
        /// non-numbers.
        /// </summary>
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output) { Service.ProcessIntAction(UserContext, ActionName, EntityId, int.Parse(ReadValue(args, input, output), CultureInfo.InvariantCulture)); }
    }

    public class GetDecimalActionHandler : CommonActionHandler
    {
        /// <summary>
        /// Under the invariant culture the point is the decimal separator and the comma is a group
        /// separator, so "1.5" is one and a half but "1,5" parses as 15.
        /// </summary>
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output) { Service.ProcessDecimalAction(UserContext, ActionName, EntityId, decimal.Parse(ReadValue(args, input, output), CultureInfo.InvariantCulture)); }
    }

    public class GetNullableDecimalActionHandler : CommonActionHandler
    {
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output)
        {
            string value = ReadValue(args, input, output);
            // An empty answer, or an empty -value, sends null. Anything else must parse as an
            // invariant decimal.
            Service.ProcessNullableDecimalAction(UserContext, ActionName, EntityId, string.IsNullOrEmpty(value) ? (decimal?)null : decimal.Parse(value, CultureInfo.InvariantCulture));
        }
    }

    public class GetBoolActionHandler : CommonActionHandler
    {
        /// <summary>
        /// bool.Parse accepts only true or false, in any case and with surrounding spaces. Inputs
        /// such as y or 1 throw FormatException.
        /// </summary>
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output) { Service.ProcessBoolAction(UserContext, ActionName, EntityId, bool.Parse(ReadValue(args, input, output))); }
    }

    public class GetFileActionHandler : CommonActionHandler
    {
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output) { Service.ProcessFileAction(UserContext, ActionName, EntityId, ReadFile(args, input, output)); }
        public override string GetUsage() { return Name + " [-file <path>]"; }
    }

    public class GetTitleAndDescriptionActionHandler : CommonActionHandler
    {
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output)
        {
            Service.ProcessTitleAndDescriptionAction(UserContext, ActionName, EntityId,
                new TitleAndDescription(Read(args, "title", "title", input, output), Read(args, "description", "description", input, output)));
        }
        public override string GetUsage() { return Name + " [-title <title>] [-description <description>]"; }
    }

    public class GetTitleDescriptionAndFileActionHandler : CommonActionHandler
    {
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output)
        {
            TitleDescriptionAndFile value = new TitleDescriptionAndFile();
            value.Title = Read(args, "title", "title", input, output);
            value.Description = Read(args, "description", "description", input, output);
            // The file is read after the title and description but before the service call, so a
            // bad path fails with nothing sent.
            value.File = ReadFile(args, input, output);
            Service.ProcessTitleDescriptionAndFileAction(UserContext, ActionName, EntityId, value);
        }
        public override string GetUsage() { return Name + " [-title <title>] [-description <description>] [-file <path>]"; }
    }

    public class SimpleActionHandler : CommonActionHandler
    {
        /// <summary>
        /// Reads no input and sends only the action and entity.
        /// </summary>
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output) { Service.ProcessSimpleAction(UserContext, ActionName, EntityId); }
        public override string GetUsage() { return Name; }
    }

    /// <summary>
    /// Asks for a yes (unless -yes is given) before the action runs.
    /// </summary>
    public class ConfirmActionHandler : CommonActionHandler
    {
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output)
        {
            // The presence of -yes alone skips the prompt, whatever its value. Otherwise any
            // answer starting with y or Y confirms, while empty input or end of input returns
            // without calling the service.
            if (!args.ContainsKey("yes"))
            {
                output.Write(Name + "? (y/n): ");
                if (!(input.ReadLine() ?? "").Trim().StartsWith("y", StringComparison.OrdinalIgnoreCase))
                    return;
            }
            Service.ProcessConfirmAction(UserContext, ActionName, EntityId);
        }
        public override string GetUsage() { return Name + " [-yes]"; }
    }

    public class DeleteEntityActionHandler : CommonActionHandler
    {
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output)
        {
            Service.DeleteEntityAction(UserContext, ActionName, EntityId);
            // Printed only if the service call returned without throwing.
            output.WriteLine("'{0}' deleted", EntityId);
        }
        public override string GetUsage() { return Name; }
    }

    public class ApproveRejectActionHandler : CommonActionHandler
    {
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output)
        {
            // Notes are read for both outcomes. -reject counts only by its presence; without it
            // the action approves.
            string notes = Read(args, "notes", "notes", input, output);
            if (args.ContainsKey("reject"))
                Service.ProcessRejectAction(UserContext, ActionName, EntityId, notes);
            else
                Service.ProcessApproveAction(UserContext, ActionName, EntityId, notes);
        }
        public override string GetUsage() { return Name + " [-reject] [-notes <notes>]"; }
    }

    public class EditListActionHandler : CommonActionHandler
    {
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output) { Service.ProcessEditListAction(UserContext, ActionName, EntityId, ReadList(args, input, output)); }
        public override string GetUsage() { return Name + " [-value <item>,<item>...]"; }
    }

    /// <summary>
    /// Writes the file the action gives back to -file, or to its own name in the current folder.
    /// </summary>
    public class DownloadFileActionHandler : CommonActionHandler
    {
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output)
        {
            FileData file = Service.ProcessDownloadFileAction(UserContext, ActionName, EntityId);
            // Without a -file value, the server's file name is used as a path relative to the
            // current directory. An existing file at the path is overwritten.
            string path = args.ContainsKey("file") && args["file"].Val != null ? args["file"].Val : file.FileName;
            File.WriteAllBytes(path, file.Contents);
            output.WriteLine("file written to '{0}'", path);
        }
        public override string GetUsage() { return Name + " [-file <path>]"; }
    }

    /// <summary>
    /// Inherits the download behaviour unchanged: the file is written to disk, not opened.
    /// </summary>
    public class OpenFileActionHandler : DownloadFileActionHandler
    {
    }

    public class DisplayMethodReturnAction : CommonActionHandler
    {
        /// <summary>
        /// Whatever the service returns is written as one line.
        /// </summary>
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output) { output.WriteLine(Service.ProcessDisplayMethodReturnAction(UserContext, ActionName, EntityId)); }
        public override string GetUsage() { return Name; }
    }

    public class DisplayStringActionHandler : CommonActionHandler
    {
        /// <summary>
        /// Needs Action to be a DisplayStringAction. The text comes from the action's deserialized
        /// members, and no service call is made.
        /// </summary>
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output) { output.WriteLine(((DisplayStringAction)Action).Text); }
        public override string GetUsage() { return Name; }
    }

    public class OpenUrlActionHandler : CommonActionHandler
    {
        /// <summary>
        /// The URL is only printed.
        /// </summary>
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output) { output.WriteLine(((OpenUrlAction)Action).Url); }
        public override string GetUsage() { return Name; }
    }

    public class NavigateToFolderActionHandler : CommonActionHandler
    {
        /// <summary>
        /// Prints the folder id carried by the action; nothing is fetched.
        /// </summary>
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output) { output.WriteLine(((NavigateToFolderAction)Action).FolderId); }
        public override string GetUsage() { return Name; }
    }

    public class MakeSelectionActionHandler : CommonActionHandler
    {
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output) { Service.ProcessMakeSelectionAction(UserContext, ActionName, EntityId, ReadValue(args, input, output)); }
    }

    /// <summary>
    /// Adds nothing: it reads the value and sends it as the selection, exactly as its base class
    /// does.
    /// </summary>
    public class MakeStringSelectionActionHandler : MakeSelectionActionHandler
    {
    }

    public class MakeSelectionSearchActionHandler : CommonActionHandler
    {
        /// <summary>
        /// The typed value is passed as is to the search variant of the selection call.
        /// </summary>
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output) { Service.ProcessMakeSelectionSearchAction(UserContext, ActionName, EntityId, ReadValue(args, input, output)); }
    }

    public class MakeMultiSelectionActionHandler : CommonActionHandler
    {
        /// <summary>
        /// Ids come from ReadList, so "-value a,b" sends two ids.
        /// </summary>
        public override void Execute(Dictionary<string, Argument> args, TextReader input, TextWriter output) { Service.ProcessMakeMultiSelectionAction(UserContext, ActionName, EntityId, ReadList(args, input, output)); }
        public override string GetUsage() { return Name + " [-value <id>,<id>...]"; }
    }
}
