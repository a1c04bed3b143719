/*
 * Builds C# source text for a wrapper class that implements an interface by holding an object of
 * that interface and sending each call through the AspectProxyFactory hooks. GenerateClassCode
 * writes the class header, then the instance field and ServiceInstance property, then the two
 * constructors, then one method for each method GetAllMethods returns for the interface. Each
 * method body is put together from the helpers below: the parameter list, the Type array and the
 * call text. GetTypeName and GetAssembliesReferences supply the class name and the assembly paths
 * that go with this source.
 */
using TorveNor.AOP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace TorveNor.Utilities.AOP
{
    /// <summary>
    /// Generates a subclass of all hooks code for this type
    /// </summary>
    class AOPInstanceWrapperTypeGenerator : AbstractWrapperTypeGenerator
    {
        /// <summary>
        /// Type the wrapper declares it implements; it is also the declared type of the generated
        /// instance field and of the first constructor's parameter.
        /// </summary>
        protected Type interfaceType;
        /// <summary>
        /// Concrete type that the generated parameterless constructor creates, and whose assembly
        /// is added to the references.
        /// </summary>
        private readonly Type _implementationType;
        private string typeName;

        public AOPInstanceWrapperTypeGenerator(
            string resultingTypeName, Type interfaceType, Type implementationType)
        {
            if (interfaceType == null)
            {
                throw new ArgumentNullException("interfaceType");
            }

            this.interfaceType = interfaceType;
            _implementationType = implementationType;

            if (resultingTypeName == null)
            {
                throw new ArgumentNullException("resultingTypeName");
            }

            typeName = resultingTypeName;
        }

        public override string GenerateClassCode()
        {
            StringBuilder csharpProgram = new StringBuilder();
            csharpProgram.AppendFormat(
                "public class {0} : {1}, \r\nTorveNor.Utilities.AOP.IAspectWrapper \r\n",
                typeName,
                interfaceType.GetCSharpTypeName());
            csharpProgram.AppendLine("{");

            csharpProgram.AppendLine(GenerateInstanceField());

            csharpProgram.AppendLine(GenerateConstructor());
            // Each method becomes a public method with the same name and parameter declaration,
            // which lets the class implement the interface implicitly.
            foreach (MethodInfo method in GetAllMethods(interfaceType))
            {
                csharpProgram.AppendLine(GenerateMethod(method));
            }

            csharpProgram.AppendLine("}");


            return csharpProgram.ToString();
        }

        protected override string[] GetAssembliesReferences()
        {
            // Gathers the assembly file paths the generated source compiles against: the
            // interface's assembly (for a generic interface, its definition's assembly plus each
            // direct type argument's), AspectProxyFactory's assembly and the implementation type's
            // assembly. For example, IRepo<Customer> adds the assemblies that define IRepo<> and
            // Customer; the HashSet keeps each path once.
            HashSet<string> assemblyLocations = new HashSet<string>();
            if (interfaceType.IsGenericType)
            {
                assemblyLocations.Add(interfaceType.GetGenericTypeDefinition().Assembly.Location);
                foreach (Type type in interfaceType.GetGenericArguments())
                {
                    var loc = type.Assembly.Location;
                    if (!assemblyLocations.Contains(loc))
                    {
                        assemblyLocations.Add(loc);
                    }

                }
            }
            else
            {
                assemblyLocations.Add(interfaceType.Assembly.Location);
            }


            if (!assemblyLocations.Contains(typeof(AspectProxyFactory).Assembly.Location))
            {
                assemblyLocations.Add(typeof(AspectProxyFactory).Assembly.Location);
            }

            if (!assemblyLocations.Contains(_implementationType.Assembly.Location))
            {
                assemblyLocations.Add(_implementationType.Assembly.Location);
            }

            return assemblyLocations.ToArray();
        }


        protected override string GetTypeName()
        {
            return typeName;
        }


        /// <summary>
        /// Emits two constructors: one stores a given object in the instance field, and the other
        /// runs "new &lt;implementation&gt;()". That second one compiles only if the implementation
        /// type has an accessible parameterless constructor; either way every wrapped call goes
        /// through this.instance.
        /// </summary>
        protected virtual string GenerateConstructor()
        {
            StringBuilder methodProgram = new StringBuilder();

            methodProgram.AppendFormat(
                "public {0}({1} instance)\r\n",
                typeName,
                interfaceType.GetCSharpTypeName());
            methodProgram.AppendLine("{");
            methodProgram.AppendLine("this.instance = instance;");
            methodProgram.AppendLine("}");

            methodProgram.AppendFormat("public {0}()\r\n", typeName);
            methodProgram.AppendLine("{");
            methodProgram.AppendFormat("this.instance = new {0}();\r\n", _implementationType.GetCSharpTypeName());
            methodProgram.AppendLine("}");

            return methodProgram.ToString();
        }

        /// <summary>
        /// Builds one method body. At run time it fills paramList with an AspectParameter per
        /// argument, looks up methodInfo and calls BeforeInvokeHook, returning early if that sets
        /// cancelInvokation. Otherwise it times the real call with DateUtilities.Now, passes the
        /// result and the elapsed time to AfterInvokeHook and returns what that hook hands back;
        /// any exception goes to OnExceptionHook and is then rethrown.
        /// </summary>
        protected virtual string GenerateMethod(MethodInfo method)
        {
            StringBuilder methodProgram = new StringBuilder();

            methodProgram.Append("public ");
            methodProgram.Append(TypeToString(method.ReturnType));
            methodProgram.Append(" ");
            methodProgram.Append(method.Name);
            methodProgram.Append("(");
            methodProgram.Append(GenerateParameterDeclaration(method.GetParameters()));
            methodProgram.AppendLine(")");


            methodProgram.AppendLine("{");

            methodProgram.AppendFormat("System.Collections.Generic.List<{0}> paramList = new System.Collections.Generic.List<{0}>();\r\n", typeof(AspectParameter).FullName);
            methodProgram.AppendLine(GenerateParameterList(method.GetParameters()));

            // The lookup runs against this.instance.GetType(), the object's runtime type, so
            // methodInfo describes the implementation's method rather than the interface's.
            methodProgram.AppendFormat("System.Reflection.MethodInfo methodInfo = this.instance.GetType().GetMethod(\"{0}\", {1});",
                                       method.Name, GetTypesArrayCode(method.GetParameters()));

            //if it's not a void method create a local variable for the result validation
            if (method.ReturnType.FullName != "System.Void")
            {
                methodProgram.AppendFormat("{0} result;\r\n", TypeToString(method.ReturnType));
            }

            methodProgram.AppendLine("bool cancelInvokation;");

            if (method.ReturnType.FullName != "System.Void")
            {
                methodProgram.AppendFormat("object obj = ");
            }

            methodProgram.AppendFormat("{0}.BeforeInvokeHook(this.instance, methodInfo, paramList.ToArray(), TorveNor.AOP.MethodType.Method, out cancelInvokation);\r\n", typeof(AspectProxyFactory).FullName);
            methodProgram.AppendLine("if (cancelInvokation)");
            methodProgram.AppendLine("{");

            // On cancel, a non-null obj is cast to the return type, so the hook must return an
            // instance of that type (for a value type, a boxed value of exactly that type) or the
            // cast throws InvalidCastException. A null obj gives default, e.g. 0 for int.
            if (method.ReturnType.FullName != "System.Void")
            {
                methodProgram.AppendLine("if (obj != null)");
                methodProgram.AppendFormat(
                    "  return ({0})obj;\r\n", TypeToString(method.ReturnType));
                methodProgram.AppendLine("else");
                methodProgram.AppendFormat("  return default({0});\r\n", TypeToString(method.ReturnType));
            }
            else
            {
                methodProgram.AppendLine("return;");
            }
            methodProgram.AppendLine("} else {");

            methodProgram.AppendLine("try{");
            methodProgram.AppendLine("System.DateTime startTime = TorveNor.Utilities.DateUtilities.Now();");
            if (method.ReturnType.FullName != "System.Void")
            {
                methodProgram.Append("result = ");
            }

            methodProgram.AppendFormat("this.instance.{0}({1});\r\n",
                method.Name, GenerateParameterInvoke(method.GetParameters()));

            methodProgram.AppendLine("System.TimeSpan timeTaken = TorveNor.Utilities.DateUtilities.Now().Subtract(startTime);");

            if (method.ReturnType.FullName != "System.Void")
            {
                // The after-hook's return value replaces result, so a hook can change what the
                // caller receives; the cast follows the same type rule as the cancel branch.
                methodProgram.AppendFormat("result = ({1}){0}.AfterInvokeHook(this.instance, methodInfo, result, paramList.ToArray(), TorveNor.AOP.MethodType.Method, timeTaken);\r\n", typeof(AspectProxyFactory).FullName, TypeToString(method.ReturnType));
            }
            else
            {
                methodProgram.AppendFormat("{0}.AfterInvokeHook(this.instance, methodInfo, null, paramList.ToArray(), TorveNor.AOP.MethodType.Method, timeTaken);\r\n", typeof(AspectProxyFactory).FullName);
            }

            if (method.ReturnType.FullName != "System.Void")
            {
                methodProgram.AppendLine("return result;");
            }

            // After OnExceptionHook has seen it, "throw;" rethrows the original exception with its
            // stack trace intact.
            methodProgram.AppendLine("} catch (System.Exception e){");
            methodProgram.AppendFormat("{0}.OnExceptionHook(this.instance, methodInfo, paramList.ToArray(), TorveNor.AOP.MethodType.Method, e);\r\n", typeof(AspectProxyFactory).FullName);
            methodProgram.AppendFormat("throw;");
            methodProgram.AppendLine("}");
            methodProgram.AppendLine("}");

            methodProgram.AppendLine("}");
            methodProgram.AppendLine();

            return methodProgram.ToString();
        }

        /// <summary>
        /// Emits the Type array literal for the lookup. For (A a, B b) the loop writes "new
        /// System.Type[] { typeof(A), typeof(B),", the trailing comma is removed and " }" closes
        /// it, giving "new System.Type[] { typeof(A), typeof(B) }". With no parameters nothing is
        /// removed and the result is "new System.Type[] { }".
        /// </summary>
        private string GetTypesArrayCode(ParameterInfo[] parameters)
        {
            StringBuilder methodProgram = new StringBuilder();

            methodProgram.Append("new System.Type[] {");
            foreach (ParameterInfo param in parameters)
            {
                methodProgram.AppendFormat(" typeof({0}),", param.ParameterType.GetCSharpTypeName());
            }

            if (parameters.Length > 0)
            {
                methodProgram.Remove(methodProgram.Length - 1, 1);
            }

            methodProgram.Append(" }");

            return methodProgram.ToString();
        }

        /// <summary>
        /// Emits the interface-typed instance field and a read-only ServiceInstance property that
        /// returns it. AppendFormat needs the doubled braces to write a literal "{" or "}"; single
        /// braces here would throw FormatException.
        /// </summary>
        private string GenerateInstanceField()
        {
            StringBuilder fieldProgram = new StringBuilder();

            fieldProgram.AppendFormat("private {0} instance;\r\n", interfaceType.GetCSharpTypeName());
            fieldProgram.AppendFormat("public object ServiceInstance {{ \r\n");
            fieldProgram.AppendFormat("get {{ return instance; }}\r\n");
            fieldProgram.AppendFormat("}}\r\n");

            return fieldProgram.ToString();
        }

        //need it in it's seperate form because we too need to do this manualy
        private static string GenerateParameterList(ParameterInfo[] parameters)
        {
            List<string> paramList = new List<string>();
            foreach (ParameterInfo param in parameters)
            {
                // An out parameter has no value yet: it is listed as null, and set to its default
                // so that the cancel branch can return without the call.
                if (param.IsOut)
                {
                    paramList.Add(string.Format("{0} = default({1});", param.Name, param.ParameterType.GetCSharpTypeName()));
                }
                // Each parameter becomes a statement such as paramList.Add(new
                // TorveNor.AOP.AspectParameter("count",count,typeof(T),false,false)); with the
                // arguments name, current value (null for out), type, by-ref flag and out flag.
                // ToLower turns Boolean.ToString's "True"/"False" into the C# literals true/false.
                paramList.Add(string.Format(
                    "paramList.Add(new TorveNor.AOP.AspectParameter(\"{0}\",{4},typeof({3}),{1},{2}));",
                    param.Name,
                    param.ParameterType.IsByRef.ToString().ToLower(),
                    param.IsOut.ToString().ToLower(),
                    param.ParameterType.GetCSharpTypeName(),
                    param.IsOut ? "null" : param.Name));
            }

            return String.Join("\r\n", paramList.ToArray());
        }
    }
}
