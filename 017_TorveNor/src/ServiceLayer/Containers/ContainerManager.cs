/*
 * Stores a container manager record through the ORM and calls its REST endpoints to start, list
 * and stop containers. StartContainer posts JSON, while GetRunningContainers and StopContainer
 * send GETs. Both helpers read the reply into an anonymous-type prototype and turn a top-level
 * Error key into an InvalidOperationException. GetActions builds an open-URL action and three edit
 * dialogs. Each dialog callback looks the manager up again by entity_id, so every dialog carries
 * the Id of the manager that built it. The edit dialog saves changed fields, and the start and
 * stop dialogs block on the async REST calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using TorveNor;
using TorveNor.Data.Messaging;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using Newtonsoft.Json;

namespace TorveNor.ServiceLayer.Containers
{
    [ORMEntity]
    public sealed class ContainerManager : AbstractFolderEntity, IContainerManager
    {
        #region Persisted properties
        /// <summary>
        /// Primary key used by every callback lookup, which compares it through a
        /// KeyFieldConverter; AddContainerManager fills it with a new GUID string.
        /// </summary>
        [ORMPrimaryKeyField("entity_id")]
        public string EntityId { get; set; }

        [ORMField("base_url")]
        public string BaseUrl { get; set; }

        /// <summary>
        /// Only prefills ZALVOVEXRestBaseUrl in the start dialog; the REST calls here never read
        /// it.
        /// </summary>
        [ORMField("portal_url")]
        public string PortalUrl { get; set; }

        /// <summary>
        /// Prefills the start dialog's connection string, which the user may change before
        /// starting.
        /// </summary>
        [ORMField("db_connection")]
        public string DatabaseConnectionString { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Constructs an uninitialized <see cref="ContainerManager"/>.
        /// </summary>
        public ContainerManager() { }

        /// <summary>
        /// Constructs a <see cref="ContainerManager"/> with predefined values.
        /// </summary>
        /// <param name="baseUrl">Base url used to access manager REST points.</param>
        public ContainerManager(string baseUrl)
        {
            // Only the URL is set here; AddContainerManager assigns EntityId and the remaining
            // fields through an object initializer.
            BaseUrl = baseUrl;
        }
        #endregion

        #region IContainerManager
        /// <summary>
        /// With port 8080, this posts { settings, messageQueues, takeRequests } to
        /// {BaseUrl}/api/docker/start/8080. Only a top-level 'container' property of the reply is
        /// kept.
        /// </summary>
        public async Task<RunningContainer> StartContainer(
            int port, IDictionary<string, string> settings, string[] messageQueues, bool takeRequests)
        {
            var container = await WebPost(
                $"{BaseUrl}/api/docker/start/{port}",
                new { settings, messageQueues, takeRequests },
                new { container = default(RunningContainer) });
            return container.container;
        }

        public async Task<RunningContainer[]> GetRunningContainers()
        {
            var data = await WebGet(
                $"{BaseUrl}/api/docker/containers",
                new { containers = default(RunningContainer[]) });
            // A reply with no 'containers' key, or with it set to null, yields an empty array
            // rather than null.
            return data.containers ?? new RunningContainer[0];
        }

        public async Task StopContainer(string id, bool force)
        {
            // Encoding keeps characters such as '/' or spaces in the id from splitting or breaking
            // the path segment.
            var encodedId = WebUtility.UrlEncode(id);
            // Written as lower-case literals because bool.ToString() would give 'True' or 'False'.
            var encodedForce = force ? "true" : "false";
            var data = await WebGet(
                $"{BaseUrl}/api/docker/stop/{encodedId}/{encodedForce}",
                new { Status = default(string) });
            // Any status other than exactly 'Stopped' counts as failure, including a missing
            // Status that deserializes to null.
            if (data.Status != "Stopped")
                throw new InvalidOperationException($"Invalid container status response: '{data.Status}'.");
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Awaits the response, reads the whole body as text and deserializes it twice: once into
        /// the caller's prototype for the typed result, and once into a dictionary to look for an
        /// 'Error' key. A body that holds an Error therefore throws even if it also matched the
        /// prototype. Non-success HTTP codes come out as the WebException thrown by
        /// GetResponseAsync.
        /// </summary>
        private static async Task<T> WebGet<T>(string url, T prototype) where T : class
        {
            var request = WebRequest.CreateHttp(url);
            request.Method = "GET";

            using (var remoteStream = (await request.GetResponseAsync()).GetResponseStream())
            {
                if (remoteStream != null)
                {
                    using (var reader = new StreamReader(remoteStream))
                    {
                        var body = reader.ReadToEnd();
                        // The prototype only supplies the shape: JSON keys are matched to its
                        // property names and other keys are ignored.
                        var response = JsonConvert.DeserializeAnonymousType(body, prototype);
                        // The Error value's text becomes the exception message.
                        if (JsonConvert.DeserializeObject<Dictionary<string, object>>(body) is IDictionary<string, object> dict && dict.ContainsKey("Error"))
                            throw new InvalidOperationException($"{dict["Error"]}");
                        return response;
                    }
                }
            }

            // Reached only when the response has no stream, and callers then receive null.
            return null;
        }

        /// <summary>
        /// Parses the reply the same way as WebGet, but first serializes data to UTF-8 JSON and
        /// sends it as the request body.
        /// </summary>
        private static async Task<T> WebPost<T>(string url, object data, T prototype) where T : class
        {
            var request = WebRequest.CreateHttp(url);
            request.Method = "POST";
            byte[] payload = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data));
            request.ContentType = "application/json";
            // Set from the byte count rather than the character count, so non-ASCII text in the
            // settings is sized correctly.
            request.ContentLength = payload.Length;

            // The body has to be written before GetResponseAsync sends the request.
            request.GetRequestStream().Write(payload, 0, payload.Length);

            using (var remoteStream = (await request.GetResponseAsync()).GetResponseStream())
            {
                if (remoteStream != null)
                {
                    using (var reader = new StreamReader(remoteStream))
                    {
                        var body = reader.ReadToEnd();
                        var response = JsonConvert.DeserializeAnonymousType(body, prototype);
                        if (JsonConvert.DeserializeObject<Dictionary<string, object>>(body) is IDictionary<string, object> dict && dict.ContainsKey("Error"))
                            throw new InvalidOperationException($"{dict["Error"]}");
                        return response;
                    }
                }
            }

            return null;
        }
        #endregion

        #region Action callbacks
        /// <summary>
        /// Edit dialog model made of the inherited setup fields plus a hidden Id, which the save
        /// callback uses to find the record.
        /// </summary>
        public sealed class ContainerManagerEditInfo : ContainerManagersFolderBehavior.ContainerManagerSetupInfo
        {
            [Design.Properties.PropertyHidden]
            public string Id
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Start dialog model; the hidden Id picks the manager and the other values become
        /// StartContainer arguments.
        /// </summary>
        public sealed class ContainerStartInfo
        {
            #region Properties
            [Design.Properties.PropertyHidden]
            public string Id { get; set; }

            public int Port { get; set; }

            /// <summary>
            /// Rendered as a pick list drawn from MessageQueues below rather than as free text.
            /// </summary>
            [Design.Properties.Attributes.StringList(nameof(MessageQueues))]
            public string[] WorkQueues { get; set; }

            public string DatabaseConnectionString { get; set; }

            public string ZALVOVEXRestBaseUrl { get; set; }
            #endregion

            #region Helper properties
            /// <summary>
            /// Names of all queues in MessageServerEndpoint.AllQueues, recomputed on each read.
            /// </summary>
            [Design.Properties.PropertyHidden]
            public string[] MessageQueues => MessageServerEndpoint.AllQueues
                .Select(q => q.Name)
                .ToArray();
            #endregion
        }

        public sealed class ContainerStopInfo
        {
            #region Properties
            [Design.Properties.PropertyHidden]
            public string Id { get; set; }

            public string ContainerId { get; set; }

            /// <summary>
            /// A stop is forced unless the user clears this flag.
            /// </summary>
            public bool Forced { get; set; } = true;
            #endregion
        }

        /// <summary>
        /// The dialog defaults are copied from this instance when the actions are built. The
        /// callbacks reload the stored manager by Id, so the values they change or use come from
        /// the saved record.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[]
            {
                new OpenUrlAction(
                    "Open containers info URL",
                    string.Empty,
                    BaseUrl + "/api/docker/containers"),
                new EditObjectAction(
                    typeof(ContainerManagerEditInfo),
                    "Edit Container Manager",
                    "",
                    "Edit Container Manager",
                    () =>
                    {
                        // Maps stored fields to the setup names: BaseUrl shows as
                        // BaseSelfServicesUrl and PortalUrl as BasePortalServicesUrl.
                        return new ContainerManagerEditInfo
                        {
                            Id = EntityId,
                            Name = EntityName,
                            BaseSelfServicesUrl = BaseUrl,
                            BasePortalServicesUrl = PortalUrl,
                            DatabaseConnectionString = DatabaseConnectionString
                        };
                    },
                    (uc, value) =>
                    {
                        if (!(value is ContainerManagerEditInfo cmei))
                            throw new InvalidOperationException("Provided object is not a container manager information object.");

                        // The caller's context is registered for the ORM work and unregistered in
                        // finally, even when the lookup throws.
                        UserContextHolder.Register(uc);

                        try
                        {
                            var orm = new ORM<ContainerManager>();
                            // Exact match on entity_id; FirstOrDefault turns no match into null,
                            // which is handled just below.
                            var cm = orm.Fetch(new WhereCondition[]
                                {
                                    new FieldWhereCondition(
                                        "entity_id", QueryMatchType.Equals, cmei.Id)
                                    {
                                        FieldConverter = new KeyFieldConverter()
                                    }
                                }, false, false).FirstOrDefault();
                            if (cm == null)
                                throw new InvalidOperationException("Provided container manager information object" +
                                    " is linked to a container manager that doesn't exist.");

                            cm.EntityName = cmei.Name;
                            cm.BaseUrl = cmei.BaseSelfServicesUrl;
                            cm.PortalUrl = cmei.BasePortalServicesUrl;
                            cm.DatabaseConnectionString = cmei.DatabaseConnectionString;

                            // The reloaded record is stored, so stored fields outside the dialog,
                            // such as the folder id, keep their saved values.
                            orm.Store(cm);
                        }
                        finally
                        {
                            UserContextHolder.UnRegister(uc);
                        }
                    })
                {
                    RefreshScope = ActionRefreshScope.OwningFolder
                },
                new EditObjectAction(
                    typeof(ContainerStartInfo),
                    "Start Container",
                    "",
                    "",
                    "Start Container",
                    new ContainerStartInfo
                    {
                        Id = EntityId,
                        DatabaseConnectionString = DatabaseConnectionString,
                        ZALVOVEXRestBaseUrl = PortalUrl
                    },
                    StartContainerCallback),
                new EditObjectAction(
                    typeof(ContainerStopInfo),
                    "Stop Container",
                    "",
                    "",
                    "Stop Container",
                    new ContainerStopInfo
                    {
                        Id = EntityId
                    },
                    StopContainerCallback)
            };
        }

        /// <summary>
        /// Validates the input, reloads the manager by Id and blocks on StartContainer with
        /// takeRequests always true. Through Wait(), a failure reaches the caller wrapped in an
        /// AggregateException.
        /// </summary>
        private static void StartContainerCallback(AbstractUserContext userContext, object value)
        {
            if (!(value is ContainerStartInfo csi))
                throw new InvalidOperationException("Provided object is not a container setup info.");
            // Only ports of 1 or more pass; for example 0, the int default when the field is left
            // blank, is rejected.
            if (csi.Port <= 0)
                throw new InvalidOperationException("Invalid port value.");

            var cm = new ORM<ContainerManager>().Fetch(new WhereCondition[]
                {
                    new FieldWhereCondition(
                        "entity_id", QueryMatchType.Equals, csi.Id)
                    {
                        FieldConverter = new KeyFieldConverter()
                    }
                }, false, false).FirstOrDefault();
            if (cm == null)
                throw new InvalidOperationException($"Container manager not found.");

            // The setup values reach the container as ZALVOVEX_BASE_URL and DATABASE_CONNECTION
            // settings.
            cm.StartContainer(csi.Port, new Dictionary<string, string>
            {
                { "ZALVOVEX_BASE_URL", csi.ZALVOVEXRestBaseUrl },
                { "DATABASE_CONNECTION", csi.DatabaseConnectionString}
            }, csi.WorkQueues ?? new string[0], true).Wait();
        }

        /// <summary>
        /// Requires a non-blank container id, reloads the manager by Id and waits on StopContainer.
        /// A failed stop or a status other than 'Stopped' surfaces wrapped in an
        /// AggregateException.
        /// </summary>
        private static void StopContainerCallback(AbstractUserContext userContext, object value)
        {
            if (!(value is ContainerStopInfo csi))
                throw new InvalidOperationException("Provided object is not a container setup info.");
            if (string.IsNullOrWhiteSpace(csi.ContainerId))
                throw new InvalidOperationException("Invalid container id value.");

            var cm = new ORM<ContainerManager>().Fetch(new WhereCondition[]
                {
                    new FieldWhereCondition(
                        "entity_id", QueryMatchType.Equals, csi.Id)
                    {
                        FieldConverter = new KeyFieldConverter()
                    }
                }, false, false).FirstOrDefault();
            if (cm == null)
                throw new InvalidOperationException($"Container manager not found.");

            cm.StopContainer(csi.ContainerId, csi.Forced).Wait();
        }
        #endregion
    }
}
