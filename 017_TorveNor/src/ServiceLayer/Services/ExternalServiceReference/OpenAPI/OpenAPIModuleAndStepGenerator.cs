/*
 * Turns an OpenAPI JSON definition into a compiled assembly of flow steps and data types, then
 * moves that assembly into the instance's InstanceDLLs directory. The public entry point runs an
 * external generator to produce a C# client and rewrites its interpolated strings into
 * string.Format calls. It compiles that client on its own and reflects over it to store
 * OpenAPIDataType and OpenAPIMethodInfo rows. NVelocity templates render those rows into step and
 * data type sources beside the client, and a second compile builds the final DLL. Each run works
 * in a fresh temp folder, and failures surface as BusinessRuleException.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using NVelocity;
using NVelocity.App;
using NVelocity.Runtime.Log;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TorveNor.ServiceLayer.Services.ExternalServiceReference.OpenAPI;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference.OpenAPI
{
    using CodeBucket = TorveNor.Utilities.CodeGeneration.CodeBucket;

    public class OpenAPIModuleAndStepGenerator
    {
        static Log Log = new Log("OpenAPI Module Code Generator");
        /// <summary>
        /// Members that every type inherits from object; they are filtered out of the client's
        /// methods so they never become flow steps.
        /// </summary>
        static string[] RESERVED_METHODS = new[] { "GetHashCode", "Equals", "ToString", "GetType" };

        /// <summary>
        /// The order of steps matters. The client must be generated and compiled before it can be
        /// reflected over. The entities must be stored before the templates read them back by
        /// integration id. generateDBTypes is only passed through to the data type template as
        /// genORMTypes.
        /// </summary>
        public static void GenerateOpenAPIModuleAndSteps(string parentFolderId, string namespaceToGenerate, string clientNameToGenerate, string fullJsonBody, bool generateDBTypes)
        {
            // A new sequential GUID names the temp folder, so repeated runs never share generator
            // or compiler files.
            string baseName = SequentialGuid.NewGuid().ToString();
            Log.Debug("Ensuring that the OpenAPI Generator is present.");
            var openAPIExe = EmbeddedResourceHelper.EnsureOpenAPIGeneratorExePresent();

            // The cleaned name is reused for the entity id, the generated client class, the client
            // file name and the final DLL name.
            clientNameToGenerate = StringUtils.StripInvalidCharactersFromLanguageName(clientNameToGenerate, null, null);

            Log.Warn("Generating an OpenAPI Client Named {0}", clientNameToGenerate);

            Log.Debug("Generating OpenAPI Code From Configuration File");
            var tempCompilePath = Path.Combine(Settings.InstanceSettings.TempCompilerDirectory, baseName);
            var resultingCsFilePath = GenerateOpenAPICodeToCompileFromSourceFile(tempCompilePath, openAPIExe,
                namespaceToGenerate, clientNameToGenerate, fullJsonBody);

            // The generated client file is rewritten in place, and this must happen before
            // CompileCode reads it.
            CleanStringInterpolationFromCS(resultingCsFilePath);                    

            Log.Debug("Creating DLL from Generated Rest Code");
            Log.Debug("Compiling the OpenAPI Assembly");
            // This first compile references only loaded, non-dynamic assemblies whose names start
            // with System or contain Newton or netstandard. The loaded result is what
            // GenerateOpenAPITypesAndStepsEntities reflects over.
            Assembly openApiAssembly = CompileCode(resultingCsFilePath, AppDomain.CurrentDomain.GetAssemblies().Where(ass => !ass.IsDynamic && (ass.FullName.StartsWith("System") || ass.FullName.Contains("Newton") || ass.FullName.Contains("netstandard"))).Select(s => s.Location).ToArray());
            string integrationID = GenerateOpenAPITypesAndStepsEntities(tempCompilePath, parentFolderId,
                clientNameToGenerate, 
                namespaceToGenerate, openApiAssembly, fullJsonBody);

            // The templates write into the same res folder where the generator placed the client
            // source.
            CreateSourceFilesForAllTypesAndSteps(Path.Combine(tempCompilePath, "res"), integrationID, clientNameToGenerate, namespaceToGenerate, generateDBTypes);

            // find all the assemblies that need to be copied over
            List<Assembly> assembliesToInclude = new List<Assembly>();
            // Unlike the first compile, this reference list also admits loaded assemblies whose
            // names start with TorveNor.
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!a.IsDynamic && (a.FullName.StartsWith("System") ||
                   a.FullName.Contains("Newton") ||
                   a.FullName.StartsWith("TorveNor") ||
                   a.FullName.Contains("netstandard")))
                {
                    // An assembly is skipped when one already taken has a FullName starting with
                    // its FullName, so an identity loaded twice is referenced once.
                    if (!assembliesToInclude.Any(x => x.FullName.StartsWith(a.FullName)))
                    {
                        assembliesToInclude.Add(a);
                    }
                }
            }
            
            Log.Debug("Starting Compile all temporary files");
            var compileFilePath = Path.Combine(tempCompilePath, clientNameToGenerate + ".dll");
            // compileFilePath is passed by ref and is replaced with the output path that the
            // compiler reports.
            if (CompileFilesToAssembly(tempCompilePath, ref compileFilePath, assembliesToInclude.Select(r => r.Location).ToArray()))
            {
                string destinationDir = Path.Combine(Settings.InstanceSettings.BaseDirectory, "InstanceDLLs");
                Log.Debug("Loading assembly into ZALVOVEX");
                LoadAssemblyToInstanceLocal(compileFilePath, destinationDir);
            }
            else
            {
                Log.Error("Could not generate from the URL provided.  Please adjust settings and try again.");
                throw new BusinessRuleException("Error generating steps and services from WSDL URLs in settings.  Please review your logs for details.");
            }
        }

        /// <summary>
        /// Puts the new DLL into destinationDir under its own file name, replacing any earlier DLL
        /// with that name.
        /// </summary>
        private static void LoadAssemblyToInstanceLocal(string assemblyToWrite, string destinationDir)
        {
            if (assemblyToWrite == null)
            {
                throw new Exception("The Filename Cannot be Null.");
            }

            string targetPath = Path.Combine(destinationDir, Path.GetFileName(assemblyToWrite));
            try
            {
                // File.Delete does not throw for a missing file, so a first generation passes
                // here. An old DLL that cannot be deleted ends the run with a
                // BusinessRuleException before anything is moved.
                File.Delete(targetPath);
            }
            catch
            {
                throw new BusinessRuleException("Cannot clear old Flow Steps and Services, please restart the App Server.");
            }
            // File.Move fails when the target already exists, which is why the delete has to come
            // first.
            File.Move(assemblyToWrite, targetPath);

            PerformClusterSync();            
        }

        private static void PerformClusterSync()
        {
        }



        /// <summary>
        /// Reads back the rows stored under this integration id and renders one source file per
        /// kind. A kind with no rows produces no file.
        /// </summary>
        private static void CreateSourceFilesForAllTypesAndSteps(string basePath, string integrationid, string clientNameToGenerate, string namespaceToGen, bool generateDBTypes)
        {
            var integrationdata = new ORM<OpenAPIIntegration>().Fetch(integrationid);
            var datatypesOrm = new ORM<OpenAPIDataType>();
            var datatypes = datatypesOrm.Fetch(GetChildrenForAPIFieldWhereCondition(integrationid));
            if (datatypes != null && datatypes.Length > 0)
            {
                GenerateSourceFileForWrappedDataTypes(datatypes, namespaceToGen, generateDBTypes, basePath);
            }

            var methodOrm = new ORM<OpenAPIMethodInfo>();
            var methods = methodOrm.Fetch(GetChildrenForAPIFieldWhereCondition(integrationid));
            if (methods != null && methods.Length > 0)
            {
                GenerateSourceFileForSteps(methods, clientNameToGenerate, namespaceToGen, basePath);
            }
        }

        /// <summary>
        /// Renders the embedded step template into &lt;namespace&gt;FlowSteps.cs under basePath.
        /// The template sees clientName, namespaceToGen and the method array under those keys, and
        /// the namespace also serves as categoryName. The template text is passed to Evaluate as a
        /// string, and engine logging goes to NullLogSystem.
        /// </summary>
        private static void GenerateSourceFileForSteps(OpenAPIMethodInfo[] methods, string clientName, string namespaceToGen, string basePath)
        {
            VelocityEngine velocity = new VelocityEngine();
            velocity.SetProperty("runtime.log.logsystem.class", typeof(NullLogSystem).FullName);
            velocity.SetProperty("file.resource.loader.path", Path.GetTempPath());
            velocity.Init();
            string template = EmbeddedResourceHelper.GetStepTemplate();
            VelocityContext velocityContext = new VelocityContext();
            velocityContext.Put("clientName", clientName);
            velocityContext.Put("namespaceToGen", namespaceToGen);
            velocityContext.Put("methodData", methods);
            velocityContext.Put("categoryName", namespaceToGen);
            StreamWriter w = File.CreateText(Path.Combine(Path.Combine(basePath), namespaceToGen + "FlowSteps.cs"));
            velocity.Evaluate(velocityContext, w, "", template);
            w.Flush();
            w.Close();
        }

        /// <summary>
        /// Both stored row kinds are tied to their integration through the api_integration_id
        /// column. This one condition scopes the delete of old rows and the later fetch.
        /// </summary>
        private static FieldWhereCondition GetChildrenForAPIFieldWhereCondition(string integrationid)
        {
            return new FieldWhereCondition("api_integration_id", QueryMatchType.Equals, integrationid);
        }

        /// <summary>
        /// Renders the embedded data type template into &lt;namespace&gt;ServiceDataTypes.cs in
        /// destinationDir. The template receives the type rows, the namespace as categoryName and
        /// the generateDBTypes flag as genORMTypes.
        /// </summary>
        private static void GenerateSourceFileForWrappedDataTypes(OpenAPIDataType[] dataTypes, string namespaceToGen, bool generateDBTypes, string destinationDir)
        {
            VelocityEngine velocity = new VelocityEngine();
            velocity.SetProperty("runtime.log.logsystem.class", typeof(NullLogSystem).FullName);
            velocity.SetProperty("file.resource.loader.path", Path.GetTempPath());
            velocity.Init();
            string template = EmbeddedResourceHelper.GetDataTypeTemplate();
            VelocityContext velocityContext = new VelocityContext();
            velocityContext.Put("typeData", dataTypes);
            velocityContext.Put("categoryName", namespaceToGen);
            velocityContext.Put("genORMTypes", generateDBTypes);
            StreamWriter w = File.CreateText(Path.Combine(Path.Combine(destinationDir), namespaceToGen + "ServiceDataTypes.cs"));
            velocity.Evaluate(velocityContext, w, "", template);
            w.Flush();
            w.Close();
        }

        /// <summary>
        /// Builds the integration entity and its folder, then one row per data type and per client
        /// method, and returns the integration id. For example, namespace Petstore and client
        /// PetClient give the id Petstore.PetClient, the client type Generated.Petstore.PetClient
        /// and the step category Integration/Open API/Petstore/PetClient.
        /// </summary>
        private static string GenerateOpenAPITypesAndStepsEntities(string basePath, string parentFolderId, string clientName, string namespaceToUse, Assembly openApiAssembly, string openAPIJSON)
        {
            var integration = new OpenAPIIntegration();
            string entityId = namespaceToUse + "." + clientName;
            integration.OpenAPIIntegrationId = entityId;
            integration.ServiceClientName = entityId;
            integration.EntityId = entityId;
            integration.OpenAPIDefintionJSON = openAPIJSON;
            // The folder, carrying the integration as ExtensionData, is created only when none
            // exists under this id. On later runs the stored folder is left as it is and only the
            // child rows change.
            if (!BaseORMEntity.Exists<TorveNor.ServiceLayer.Services.Folder.Folder>(entityId))
            {
                var folder = new TorveNor.ServiceLayer.Services.Folder.Folder(entityId,clientName, parentFolderId)
                {
                    ExtensionData = integration,
                    FolderBehaviorType = typeof (DefaultFolderBehavior).FullName
                };
                folder.Store();
            }

            // The generator settings set the namespace to Generated.<namespace> and the container
            // class to <client>, so this name matches the class the generator writes.
            Type clientType = openApiAssembly.GetType("Generated." + entityId);

            LogConstants.INTEGRATIONS.Debug("Loading generated client for OpenAPI Named {0}", entityId);
            List<OpenAPIDataType> apiDataTypes = new List<OpenAPIDataType>();
            foreach (Type t in openApiAssembly.GetTypes())
            {
                if (!t.IsAbstract)
                {
                    // Data types are the concrete types under Generated.<namespace>, minus
                    // anything whose full name starts with the client's. That excludes the client
                    // itself and its nested types, such as Generated.Petstore.PetClient+Inner.
                    if (t.FullName != "Generated." + entityId
                        && t.FullName.StartsWith("Generated." + namespaceToUse) 
                        && !t.FullName.StartsWith("Generated." + entityId))
                    {
                        OpenAPIDataType apiDataType = new OpenAPIDataType();
                        apiDataType.EntityFolderID = entityId;
                        apiDataType.EntityName = t.Name;
                        // Ids are new GUIDs on every run, so the rows of a regeneration never
                        // reuse earlier ids.
                        apiDataType.OpenAPIDataTypeId = Guid.NewGuid().ToString();
                        apiDataType.OpenAPIIntegrationId = integration.OpenAPIIntegrationId;
                        apiDataType.FullTypeName = t.FullName;
                        apiDataType.Name = t.Name;
                        apiDataType.ORMName = t.Name;
                        apiDataType.OriginalName = t.FullName;
                        apiDataType.AllProperties = ConvertProperties(t.GetProperties(), namespaceToUse);
                        apiDataTypes.Add(apiDataType);
                    }
                }
            }

            List<OpenAPIMethodInfo> apiMethodInfos = new List<OpenAPIMethodInfo>();
            // GetMethods returns every public method, static or instance, including the ones
            // inherited from object, which RESERVED_METHODS removes.
            foreach (MethodInfo m in clientType.GetMethods())
            {
                if (!RESERVED_METHODS.Contains(m.Name))
                {
                    OpenAPIFieldInfo fi = new OpenAPIFieldInfo();
                    // Normalises the return type, for example turning a Task<Pet> into Pet, using
                    // the same rules that are applied to properties.
                    CleanUpTypeName(m.ReturnType, fi, namespaceToUse);

                    OpenAPIMethodInfo methodInfo = new OpenAPIMethodInfo(m.Name, m.Name, "Integration/Open API/" + namespaceToUse + "/" + clientName, fi.TypeName, m.ReturnType.FullName, null);
                    methodInfo.OriginalNamespace = "Generated." + namespaceToUse;
                    methodInfo.NewNamespace = "OpenAPI.Integration." + namespaceToUse;
                    methodInfo.EntityName = m.Name;
                    methodInfo.ReturnIsArray = fi.IsArray;
                    methodInfo.ReturnIsNullable = fi.IsNullable;
                    methodInfo.EntityFolderID = entityId;
                    methodInfo.OpenAPIMethodId = Guid.NewGuid().ToString();
                    methodInfo.OpenAPIIntegrationId = integration.OpenAPIIntegrationId;
                    methodInfo.OriginalMethod = m.Name;

                    var inputs = new List<DataDeclaration>();
                    foreach (ParameterInfo p in m.GetParameters())
                    {
                        // Action-typed parameters are dropped. An array parameter is recorded by
                        // its element type with IsList set, so Pet[] becomes
                        // Generated.Petstore.Pet with IsList true.
                        if (DoNotIncludeThisParam(p)) continue;
                        Type pType = p.ParameterType.IsArray ? p.ParameterType.GetElementType() : p.ParameterType;
                        inputs.Add(new DataDeclaration()
                        { Name = p.Name, DataType = pType.FullName, IsList = p.ParameterType.IsArray });
                    }

                    methodInfo.Inputs = inputs.ToArray();
                    LogConstants.INTEGRATIONS.Debug("Generating fow step for: {0}", m.Name);
                    apiMethodInfos.Add(methodInfo);
                }
            }

            // The old rows are deleted before the new ones are stored. Because each run issues new
            // GUIDs, skipping the delete would leave the previous run's types and steps next to
            // the new ones.
            var clearWhereCondition = GetChildrenForAPIFieldWhereCondition(integration.OpenAPIIntegrationId);

            ORM<OpenAPIDataType> datatypeorm = new ORM<OpenAPIDataType>();
            ORM<OpenAPIMethodInfo> methodorm = new ORM<OpenAPIMethodInfo>();

            // clear old
            datatypeorm.Delete(clearWhereCondition);
            methodorm.Delete(clearWhereCondition);

            // store new
            datatypeorm.Store(apiDataTypes.ToArray());
            methodorm.Store(apiMethodInfos.ToArray());

            // This equals the entity id, <namespace>.<client>.
            return integration.OpenAPIIntegrationId;
        }

        /// <summary>
        /// Any parameter whose type name starts with System.Action, meaning Action or one of its
        /// generic forms, is left out of a step's inputs.
        /// </summary>
        private static bool DoNotIncludeThisParam(ParameterInfo parameterInfo)
        {
            if (parameterInfo.ParameterType.FullName.StartsWith("System.Action")) return true;
            return false;
        }

        /// <summary>
        /// Turns each public property into a field info, skipping any property named Type. The
        /// namespace passed in prefixes the Original* names.
        /// </summary>
        private static OpenAPIFieldInfo[] ConvertProperties(PropertyInfo[] getProperties, string originalNamespace)
        {
            List<OpenAPIFieldInfo> tpList = new List<OpenAPIFieldInfo>();
            foreach (PropertyInfo p in getProperties)
            {
                if (p.Name != "Type")
                {
                    OpenAPIFieldInfo fi = new OpenAPIFieldInfo();
                    fi.Name = p.Name;
                    CleanUpTypeName(p.PropertyType, fi, originalNamespace);
                    tpList.Add(fi);
                }
            }

            return tpList.ToArray();
        }

        /// <summary>
        /// Fills in TypeName, IsArray, IsNullable, IsPrimitive and the dictionary details from a
        /// property or return type. A plain Task gives void. Task&lt;Pet[]&gt; gives
        /// Generated.Petstore.Pet with IsArray true. A property of type Pet[] gives Pet with
        /// IsArray true, and int? gives System.Int32 with IsNullable true.
        /// </summary>
        private static void CleanUpTypeName(Type propertyType, OpenAPIFieldInfo fieldInfo, string originalNamespace)
        {
            // This reads the type before any Task unwrapping, so a Task<int> is not marked
            // primitive.
            fieldInfo.IsPrimitive = propertyType.IsPrimitive;
            if (propertyType.FullName.StartsWith("System.Threading.Tasks"))
            {
                // A non-generic Task returns early, so the Original* names are never set for it.
                if (propertyType.GenericTypeArguments.Length == 0)
                {
                    fieldInfo.TypeName = "void";
                    fieldInfo.IsArray = false;
                    fieldInfo.IsNullable = false;
                    return;
                }
                
                // A Task result keeps the full name of its argument, while the else branch below
                // keeps only the short Name.
                fieldInfo.TypeName = propertyType.GenericTypeArguments[0].FullName;
                fieldInfo.IsArray = propertyType.GenericTypeArguments[0].IsArray;

                if (propertyType.GenericTypeArguments[0].FullName.Contains("Generic.Dictionary"))
                {
                    // Only a Dictionary result replaces propertyType, so that the dictionary check
                    // below can read its key and value types. Other Task results keep the Task as
                    // propertyType, so Task<int?> is not marked nullable.
                    propertyType = propertyType.GenericTypeArguments[0];
                }
            }
            else
            {
                // Name is the short name, such as Pet[] for an array or List`1 for a generic list.
                fieldInfo.TypeName = propertyType.Name;
                fieldInfo.IsArray = propertyType.FullName.EndsWith("[]");
            }

            fieldInfo.TypeName = RemoveArrayMarks(fieldInfo.TypeName);
            // The Name of Nullable<T> is Nullable`1, so it is replaced with the underlying type's
            // full name, for example System.Int32 for int?.
            fieldInfo.IsNullable = propertyType.FullName.StartsWith("System.Nullable");
            if (fieldInfo.IsNullable)
            {
                fieldInfo.TypeName = propertyType.GenericTypeArguments[0].FullName;
            }


            // Dictionary<string, Pet> sets DictionaryType1 to System.String and DictionaryType2 to
            // the Pet full name. An exception while reading the arguments is written to the
            // console, and the field is left as a non-dictionary.
            if (propertyType.FullName.Contains("Generic.Dictionary"))
            {
                try
                {
                    var type1 = propertyType.GenericTypeArguments[0].FullName;
                    var type2 = propertyType.GenericTypeArguments[1].FullName;

                    fieldInfo.IsDictionary = true;
                    fieldInfo.DictionaryType1 = type1;
                    fieldInfo.DictionaryType2 = type2;
                }
                catch (Exception ex)
                {
                    Console.Out.Write(ex.ToString());
                }
            }


            // Both names are prefixed with the namespace passed in, so TypeName Pet gives
            // Petstore.Pet.
            fieldInfo.OriginalVarName = originalNamespace + "." + fieldInfo.Name;
            fieldInfo.OriginalTypeName = originalNamespace + "." + fieldInfo.TypeName;
        }

        /// <summary>
        /// Removes every "[]" once the name ends with one, so Pet[] becomes Pet and Pet[][] also
        /// becomes Pet. Names that do not end in [] are returned unchanged, and that includes null.
        /// </summary>
        private static string RemoveArrayMarks(string p)
        {
            if (p != null && p.EndsWith("[]"))
            {
                return p.Replace("[]", String.Empty);
            }
            return p;
        }

        /// <summary>
        /// The two characters that open an interpolated string literal.
        /// </summary>
        private static string interp = "$\"";
        /// <summary>
        /// Rewrites each interpolated string literal in the file into a string.Format call, then
        /// writes the file back. The expressions become numbered placeholders in order of
        /// appearance, followed by the expressions as arguments.
        /// </summary>
        private static void CleanStringInterpolationFromCS(string resultingCsFilePath)
        {
            var sourcecode = File.ReadAllText(resultingCsFilePath);
            // Each pass replaces every occurrence of the literal it found, so the marker it
            // started from is gone when the next search runs.
            while (sourcecode.IndexOf(interp) > -1)
            {
                var start = sourcecode.IndexOf(interp);
                // The literal ends at the first quote after its opening quote, so it must not
                // contain escaped or nested quotes.
                var end = sourcecode.IndexOf("\"",start + 2);
                var replaceWhole = sourcecode.Substring(start, (end + 1) - start );
                // we found the start of an interpolated string, lets clean it up
                // e.g.  operationUrl = _baseUrl + $"/api/student/{studentId}/absence?date={date}";
                // first split it into sections on looking brackets

                var bracketpos = replaceWhole.IndexOf("{");

                List<string> items = new List<string>();
                // Splitting on braces alternates literal and expression pieces, starting with a
                // literal. A placeholder is appended after every literal piece except the closing
                // one.
                var splits = replaceWhole.Split(new char[] {'{', '}'}, StringSplitOptions.RemoveEmptyEntries);
                // Trimming the $ leaves the leading quote, which becomes the opening quote of the
                // format string.
                splits[0] = splits[0].Trim('$');
                StringBuilder stringFormatCommand = new StringBuilder("string.Format(");
                StringBuilder objectArgs = new StringBuilder();
                int counter = 0;

                bool isObject = false;
                foreach (var split in splits)
                {
                    // A piece made only of the closing quote appears when the literal ends with an
                    // expression. It is skipped without toggling, and the closing quote is
                    // supplied later by the Append of "\", ".
                    if (split == "\"") continue;
                    if (!isObject)
                    {
                        stringFormatCommand.Append(split.TrimEnd('"'));
                        // The closing literal piece ends with the quote, so it is trimmed and gets
                        // no placeholder. For example, $"a{x}b" gives string.Format("a{0}b", x).
                        if (!split.EndsWith("\""))
                        {
                            stringFormatCommand.Append("{").Append(counter++).Append("}");
                        }
                    }
                    else
                    {
                        if (objectArgs.Length > 0) objectArgs.Append(", ");
                        objectArgs.Append(split);
                    }

                    isObject = !isObject;
                }
                // This appends the closing quote, then the expressions in order.
                // $"/api/student/{studentId}/absence?date={date}" becomes
                // string.Format("/api/student/{0}/absence?date={1}", studentId, date).
                stringFormatCommand.Append("\", ").Append(objectArgs.ToString()).Append(")");

                var replaceWith = stringFormatCommand.ToString();

                sourcecode = sourcecode.Replace(replaceWhole, replaceWith);
            }
            File.WriteAllText(resultingCsFilePath, sourcecode);
        }

        /// <summary>
        /// Runs the external generator inside tempCompilePath and returns res/&lt;client&gt;.cs,
        /// where the generator settings tell it to write the client. That path is returned whatever
        /// the generator's outcome, because its stderr is only logged.
        /// </summary>
        internal static string GenerateOpenAPICodeToCompileFromSourceFile(string tempCompilePath, string fullPathToGeneratorEXE,  string nsToGen, string clientNameToGen, string sourceFileJSONBody)
        {
            string settings;
            // This has to run first, because creating its res subfolder also creates
            // tempCompilePath, and the source.json write below needs that folder.
            settings = WriteJSONConfigFileForGen(tempCompilePath, nsToGen, clientNameToGen);
            File.WriteAllText(Path.Combine(tempCompilePath, "source.json"), sourceFileJSONBody);

            var processPath = "cmd.exe";
            // source.json and the settings path are both relative, so they resolve against
            // WorkingDirectory.
            string args = "/C \"" + fullPathToGeneratorEXE +  "\" source.json " + settings;
            var startInfo = new ProcessStartInfo(processPath, args)
            {
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
                WorkingDirectory = tempCompilePath
            };
            Process process = Process.Start(startInfo);
            // Both streams are drained asynchronously before the wait, so a child that fills
            // either pipe cannot stall while this side waits for it to exit.
            var outputTask = process.StandardOutput.ReadToEndAsync();
            var errorTask = process.StandardError.ReadToEndAsync();
            // After 10 seconds the generator is killed, and whatever output it produced so far is
            // still collected.
            process.WaitForExit(10000);
            if (!process.HasExited)
            {
                process.Kill();
            }

            var results = outputTask.Result;
            var error = errorTask.Result;

            if (!string.IsNullOrEmpty(error))
            {
                LogConstants.INTEGRATIONS.Warn("Errors compiling open api client: {0}", error);
            }

            return Path.Combine(tempCompilePath, "res",clientNameToGen + ".cs");
        }

        /// <summary>
        /// This is the body of the generator settings JSON without its outer braces. string.Format
        /// treats braces as placeholders, so WriteJSONConfigFileForGen adds them around the
        /// formatted text. {0} is the namespace, {1} the container class and file name, and {2} the
        /// output folder.
        /// </summary>
        private static string OPEN_API_GEN_SETTINGS_TEMPLATE = @"
	            ""ClientNamespace"": ""Generated.{0}"",
                ""ClientLibraryProjectFolderName"": ""{2}"",
                ""ContainerClassName"": ""{1}"",
                ""ClientLibraryFileName"": ""{1}.cs"",
                ""ActionNameStrategy"": 4,
                ""UseEnsureSuccessStatusCodeEx"": true,
                ""DecorateDataModelWithDataContract"": true,
                ""DataContractNamespace"": ""http://{0}/2020/03"",
                ""DataAnnotationsEnabled"": true,
                ""DataAnnotationsToComments"": true,
                ""HandleHttpRequestHeaders"": true,
                ""Plugins"": []";


        /// <summary>
        /// Creates path/res, writes OpenAPIGenSettings.json into path, and returns the settings
        /// path relative to path. That relative path only works because the generator runs with
        /// path as its working directory.
        /// </summary>
        private static string WriteJSONConfigFileForGen(string path, string ns, string client)
        {
            var genDirectory = "res";
            var genSettingsFile = Path.Combine(path, "OpenAPIGenSettings.json");
            Directory.CreateDirectory(Path.Combine(path, genDirectory));
            
            string writeJSON = "{" + string.Format(OPEN_API_GEN_SETTINGS_TEMPLATE, ns, client, genDirectory) + "}";
            
            File.WriteAllText(genSettingsFile, writeJSON);

            return @".\OpenAPIGenSettings.json";
        }

        /// <summary>
        /// Recreates an OpenAPIModuleGeneration folder under basePath with a Flow Steps subfolder
        /// and returns its path. If the old folder cannot be deleted, this is only logged and its
        /// files stay in place.
        /// </summary>
        private static string CheckAndCreateFoldersForModuleBuild(string basePath)
        {
            var moduleGenPath = Path.Combine(basePath, "OpenAPIModuleGeneration");
            try
            {
                Directory.Delete(moduleGenPath, true);
            }
            catch
            {
                // ignored
                Log.Debug("Could not clear OpenAPIModuleGeneration");
            }

            if (!Directory.Exists(moduleGenPath))
            {
                Directory.CreateDirectory(moduleGenPath);
            }

            string flowstepsDirectory = Path.Combine(moduleGenPath, "Flow Steps");
            if (!Directory.Exists(flowstepsDirectory))
            {
                Directory.CreateDirectory(flowstepsDirectory);
            }

            return moduleGenPath;
        }


        /// <summary>
        /// targetFile comes back as the assembly path the compiler reports. Failures arrive as
        /// exceptions thrown by Compile.
        /// </summary>
        private static bool CompileFilesToAssembly(string basePath, ref string targetFile, string[] assembliesReferences)
        {
            targetFile = Compile(basePath, "*.cs", targetFile, assembliesReferences);
            return true;
        }

        private static Assembly CompileCode(string filePath, params string[] assembliesReferences)
        {
            string targetFile = filePath + ".dll";

            string fileResult = Compile(Path.GetDirectoryName(filePath), Path.GetFileName(filePath), targetFile, assembliesReferences);

            return Assembly.LoadFrom(fileResult);
        }
        

        /// <summary>
        /// Runs the external SHMCBC.exe with a file of input arguments, then reads
        /// CompileResult.json from the folder of that file. It returns the output assembly path. It
        /// throws BusinessRuleException when the result file is missing, stderr has any text, the
        /// result is empty, compile errors are reported, or no output path is given.
        /// </summary>
        static string Compile(string basePath, string searchPattern, string targetFile, string[] referenceAssemblies)
        {
            var parameters = new CodeBucket.CompileParameters(basePath, targetFile, false, referenceAssemblies, searchPattern);

            var psi = new ProcessStartInfo
            {
                CreateNoWindow = false,
                UseShellExecute = false,
                FileName = Path.Combine(BaseDirectoryConstant.BinariesRootDirectory, "SHMCBC.exe"),
                WindowStyle = ProcessWindowStyle.Hidden
            };

            psi.RedirectStandardOutput = psi.RedirectStandardError = true;
            string path = parameters.WriteInputArgumentsAndGetPath();
            // The arguments file path is quoted so that a path containing spaces reaches the
            // compiler as one argument.
            psi.Arguments = "\"" + path + "\"";

            var result = new CodeBucket.CodeCompileResult();
            result.CompileStartTime = DateUtilities.Now();

            CodeBucket.CompileResult compileResult = null;

            using (Process process = Process.Start(psi))
            {
                // The streams are drained before the wait for the same pipe reason as with the
                // generator. The compiler gets up to 300000 ms, which is five minutes, before it
                // is killed.
                var errorTask = process.StandardError.ReadToEndAsync();
                var outputTask = process.StandardOutput.ReadToEndAsync();
                process.WaitForExit(300000);
                if(!process.HasExited)
                {
                    process.Kill();
                }
                string errors = errorTask.Result;
                string workingDir = Path.GetDirectoryName(path);
                string resultfile = Path.Combine(workingDir, "CompileResult.json");
                if (!File.Exists(resultfile))
                {
                    result.HasError = true;
                    result.Errors = "Could not find result file at path:" + resultfile;
                    throw new BusinessRuleException("Error compiling generated code. See log for full details. " + result.Errors);
                }

                var fileResult = File.ReadAllText(resultfile);

                result.CompileEndTime = DateUtilities.Now();
                if (!string.IsNullOrEmpty(errors))
                {
                    result.HasError = true;
                    result.Errors = errors;
                    throw new BusinessRuleException("Error compiling generated code. See log for full details. " + errors);
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(fileResult))
                    {
                        compileResult = Newtonsoft.Json.JsonConvert.DeserializeObject<CodeBucket.CompileResult>(fileResult);
                    }
                }
            }

            // Could not get it from file
            if (compileResult == null)
            {
                result.HasError = true;
                result.Errors = "Could not recive result from compiler";
                throw new BusinessRuleException("Error compiling generated code. See log for full details. Could not recive result from compiler");
            }

            result.CompileId = compileResult.Id;

            if (compileResult != null && compileResult.CompileError?.HasErrors == true)
            {
                result.HasError = true;
                // The exception message carries the full error text plus one line per reference
                // assembly, cut to its first 1000 characters.
                StringBuilder sb = new StringBuilder(compileResult.CompileError.Errors);
                result.Errors = compileResult.CompileError.ErrorsWithoutWarnings;

                Array.ForEach(referenceAssemblies, (ar) => { sb.AppendLine("assembly: " + ar); });
                throw new BusinessRuleException("Error compiling generated code. See log for full details. " + Environment.NewLine + sb.ToString().Substring(0, Math.Min(1000, sb.Length)) + "...............");
            }

            if (!string.IsNullOrEmpty(compileResult?.OutputAssemblyPath))
            {
                return compileResult?.OutputAssemblyPath;
            }
            throw new BusinessRuleException("Unexpected error occured");
        }
    }
}
