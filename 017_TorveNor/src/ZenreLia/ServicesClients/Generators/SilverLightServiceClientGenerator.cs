/*
 * Turns service contracts into CodeDOM source and then compiles it. The constructor first loads
 * every type in the Silverlight mscorlib into the known types and fails if it cannot.
 * GenerateContractCode builds one compile unit per contract. That unit holds an interface marked
 * ServiceContract and a partial client class that derives from ClientBase of that interface and
 * also implements it. For each operation, AddOperation adds the same Begin/End pair to both types.
 * The client method simply forwards to base.Channel. CompileServicesClients merges the custom and
 * generated references, dropping duplicates, and compiles every .cs file in the code directory.
 */
#pragma warning disable 1591

using System;
using System.CodeDom;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Utilities.AssemblyParser;

namespace ZenreLia.ServicesClients.Generators
{
    /// <summary>
    /// Writes service clients in the asynchronous form Silverlight clients call services with: for
    /// each contract an interface of Begin/End operation pairs and a ClientBase client of it. The
    /// types of the Silverlight core library are known types, so no code is written for them.
    /// </summary>
    public class SilverLightServiceClientGenerator : AbstractServiceClientGenerator
    {
        /// <summary>
        /// A static log shared by all instances; in this class it only traces the known-type step.
        /// </summary>
        private static Log log = new Log("Server");

        /// <summary>
        /// May be null, in which case compilation uses only the references it is given.
        /// </summary>
        private readonly string[] customReferencedAssemblies;

        public SilverLightServiceClientGenerator(string codeDir, string[] knownTypes, string[] customReferencedAssemblies, string silverlightLibsDirectory)
            : base(codeDir, knownTypes)
        {
            // Checked before any work, because the mscorlib path below is built from this
            // directory.
            if (string.IsNullOrEmpty(silverlightLibsDirectory))
                throw new ArgumentNullException("silverlightLibsDirectory");

            this.customReferencedAssemblies = customReferencedAssemblies;

            // For example, directory SL and file name mscorlib.dll combine to SL\mscorlib.dll on
            // Windows.
            string mscorlib = Path.Combine(silverlightLibsDirectory, "mscorlib.dll");
            log.Debug("adding silverlight mscorlib.dll types as knowntypes");
            try
            {
                // A null result from the parser is treated as no types, so AddKnownTypes never
                // receives null from here.
                this.AddKnownTypes(AssemblyTypesParser.ParseSLAssemblyFile(mscorlib, silverlightLibsDirectory) ?? new string[0]);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing mscorlib.dll, is rethrown wrapped in
                // LoggedException, so the generator is never built without these known types.
                throw new LoggedException("error adding silverlight mscorlib.dll types as knowntypes", ex);
            }
        }

        /// <summary>
        /// The code is compiled with the custom references and those of the generated types; the
        /// compiler builds for the running .NET (see CodeCompiler).
        /// </summary>
        protected override void CompileServicesClients(string codeDir, string[] referencedAssemblies, string outputAssemblyPath)
        {
            // Custom references go first. Each generated reference is then appended only if it is
            // not already listed. List.Contains compares strings ordinally and by case, so a path
            // listed in both forms with different casing is kept twice.
            List<string> references = new List<string>();
            if (customReferencedAssemblies != null)
            {
                references.AddRange(customReferencedAssemblies);
            }
            foreach (string assemblyFileName in referencedAssemblies)
            {
                if (!references.Contains(assemblyFileName))
                {
                    references.Add(assemblyFileName);
                }
            }

            // Every .cs file under codeDir is compiled into outputAssemblyPath, and
            // TargetFramework.SilverLightFramework is passed as the target.
            CodeCompiler.CompileFromDirectory(codeDir, outputAssemblyPath, this.IncludeDebugInfo,
                TargetFramework.SilverLightFramework, "*.cs", true, references.ToArray());
        }

        /// <summary>
        /// Puts the interface and client in the contract type's namespace, or in the global
        /// namespace when the type has none. Both types share the System and System.ServiceModel
        /// imports.
        /// </summary>
        protected override CodeCompileUnit GenerateContractCode(Type contractType, string serviceName, ContractDescription contract)
        {
            CodeNamespace ns = new CodeNamespace(contractType.Namespace ?? string.Empty);
            ns.Imports.Add(new CodeNamespaceImport("System"));
            ns.Imports.Add(new CodeNamespaceImport("System.ServiceModel"));

            // The interface keeps the contract type's simple name. The WCF contract name and
            // namespace come from the description, and ConfigurationName is set to the service
            // name, which is the name a config endpoint would refer to.
            string interfaceName = contractType.Name;
            CodeTypeDeclaration contractInterface = new CodeTypeDeclaration(interfaceName) { IsInterface = true };
            contractInterface.CustomAttributes.Add(new CodeAttributeDeclaration(new CodeTypeReference(typeof(ServiceContractAttribute)),
                new CodeAttributeArgument("Name", new CodePrimitiveExpression(contract.Name)),
                new CodeAttributeArgument("Namespace", new CodePrimitiveExpression(contract.Namespace)),
                new CodeAttributeArgument("ConfigurationName", new CodePrimitiveExpression(serviceName))));

            // For example, serviceName Orders with contract IOrders yields "partial class
            // OrdersClient : ClientBase<IOrders>, IOrders".
            CodeTypeDeclaration client = new CodeTypeDeclaration(serviceName + "Client") { IsClass = true, IsPartial = true };
            client.BaseTypes.Add(new CodeTypeReference(typeof(ClientBase<>).FullName, new CodeTypeReference(interfaceName)));
            client.BaseTypes.Add(new CodeTypeReference(interfaceName));
            // This is the only constructor, and it hands the binding and address straight to
            // ClientBase, so creating the client needs no configuration file entry.
            CodeConstructor constructor = new CodeConstructor { Attributes = MemberAttributes.Public };
            constructor.Parameters.Add(new CodeParameterDeclarationExpression(typeof(System.ServiceModel.Channels.Binding), "binding"));
            constructor.Parameters.Add(new CodeParameterDeclarationExpression(typeof(EndpointAddress), "remoteAddress"));
            constructor.BaseConstructorArgs.Add(new CodeArgumentReferenceExpression("binding"));
            constructor.BaseConstructorArgs.Add(new CodeArgumentReferenceExpression("remoteAddress"));
            client.Members.Add(constructor);

            foreach (OperationDescription operation in contract.Operations)
            {
                // The sync signature is preferred, then the Task-based one. An operation with
                // neither gets no members at all.
                MethodInfo method = operation.SyncMethod ?? operation.TaskMethod;
                if (method == null)
                    continue;
                AddOperation(contractInterface, client, contract, operation, method);
            }

            ns.Types.Add(contractInterface);
            ns.Types.Add(client);
            CodeCompileUnit unit = new CodeCompileUnit();
            unit.Namespaces.Add(ns);
            return unit;
        }

        /// <summary>
        /// BeginX(parameters, callback, asyncState) and EndX(result) on the interface, and on the
        /// client the same pair handing on to the channel.
        /// </summary>
        private static void AddOperation(CodeTypeDeclaration contractInterface, CodeTypeDeclaration client, ContractDescription contract,
            OperationDescription operation, MethodInfo method)
        {
            // Task return types are unwrapped: Task becomes void and Task<int> becomes int. This
            // makes the End method of a Task-based operation return the same value a sync
            // operation would.
            Type returnType = method.ReturnType;
            if (returnType == typeof(System.Threading.Tasks.Task))
                returnType = typeof(void);
            else if (returnType.IsGenericType && returnType.GetGenericTypeDefinition() == typeof(System.Threading.Tasks.Task<>))
                returnType = returnType.GetGenericArguments()[0];

            // Trailing slashes are trimmed from the namespace before joining. Namespace "ns/",
            // contract Orders and operation Get give "ns/Orders/Get", and ReplyAction is
            // "ns/Orders/GetResponse". A null namespace gives "/Orders/Get". These must match the
            // actions the service uses for the operation.
            string action = (contract.Namespace ?? string.Empty).TrimEnd('/') + "/" + contract.Name + "/" + operation.Name;
            CodeMemberMethod begin = new CodeMemberMethod { Name = "Begin" + operation.Name, ReturnType = new CodeTypeReference(typeof(IAsyncResult)) };
            begin.CustomAttributes.Add(new CodeAttributeDeclaration(new CodeTypeReference(typeof(OperationContractAttribute)),
                new CodeAttributeArgument("AsyncPattern", new CodePrimitiveExpression(true)),
                new CodeAttributeArgument("Action", new CodePrimitiveExpression(action)),
                new CodeAttributeArgument("ReplyAction", new CodePrimitiveExpression(action + "Response"))));
            // The operation's parameters are kept in order, and callback and asyncState are
            // appended after them, as the Begin/End pattern requires.
            foreach (ParameterInfo parameter in method.GetParameters())
            {
                begin.Parameters.Add(new CodeParameterDeclarationExpression(parameter.ParameterType, parameter.Name));
            }
            begin.Parameters.Add(new CodeParameterDeclarationExpression(typeof(AsyncCallback), "callback"));
            begin.Parameters.Add(new CodeParameterDeclarationExpression(typeof(object), "asyncState"));

            // End takes only the IAsyncResult and returns the unwrapped result type.
            CodeMemberMethod end = new CodeMemberMethod { Name = "End" + operation.Name, ReturnType = new CodeTypeReference(returnType) };
            end.Parameters.Add(new CodeParameterDeclarationExpression(typeof(IAsyncResult), "result"));

            contractInterface.Members.Add(begin);
            contractInterface.Members.Add(end);

            // base.Channel is ClientBase's channel typed as the generated interface, so each
            // client method just calls the same-named interface method on it.
            CodePropertyReferenceExpression channel = new CodePropertyReferenceExpression(new CodeBaseReferenceExpression(), "Channel");
            // Public and Final make a non-virtual public method, which implicitly implements the
            // interface member of the same name.
            CodeMemberMethod clientBegin = new CodeMemberMethod { Name = begin.Name, ReturnType = begin.ReturnType, Attributes = MemberAttributes.Public | MemberAttributes.Final };
            clientBegin.Parameters.AddRange(begin.Parameters);
            // The argument list is built from the parameter names, so every parameter, including
            // callback and asyncState, reaches the channel in order.
            clientBegin.Statements.Add(new CodeMethodReturnStatement(new CodeMethodInvokeExpression(channel, begin.Name,
                begin.Parameters.Cast<CodeParameterDeclarationExpression>().Select(p => (CodeExpression)new CodeArgumentReferenceExpression(p.Name)).ToArray())));

            CodeMemberMethod clientEnd = new CodeMemberMethod { Name = end.Name, ReturnType = end.ReturnType, Attributes = MemberAttributes.Public | MemberAttributes.Final };
            clientEnd.Parameters.AddRange(end.Parameters);
            CodeMethodInvokeExpression endCall = new CodeMethodInvokeExpression(channel, end.Name, new CodeArgumentReferenceExpression("result"));
            // A void End is emitted as a bare call statement, because returning the result of a
            // void call would not compile.
            if (returnType == typeof(void))
                clientEnd.Statements.Add(endCall);
            else
                clientEnd.Statements.Add(new CodeMethodReturnStatement(endCall));

            client.Members.Add(clientBegin);
            client.Members.Add(clientEnd);
        }
    }
}
