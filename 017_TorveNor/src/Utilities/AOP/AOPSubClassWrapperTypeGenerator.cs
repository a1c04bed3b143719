/*
 * Builds C# source text for a class that derives from a base type and overrides the base methods
 * matching the interface's methods, so each call runs through the AspectProxyFactory hooks around
 * the base implementation. GenerateClassCode checks its inputs and writes the class header. For
 * each interface method it then finds the matching base method and has GenerateMethod emit an
 * override. Base methods that cannot be overridden are either rejected or left out, depending on
 * throwExceptionOnNonVirtualMethods.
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
    class AOPSubClassWrapperTypeGenerator : AbstractWrapperTypeGenerator
    {
        private Type baseType;
        private Type interfaceType;
        private string typeName;
        /// <summary>
        /// When true, an interface method whose base implementation cannot be overridden stops
        /// generation with an exception. When false such methods are skipped, and calls to them
        /// reach the base class without any hook.
        /// </summary>
        private bool throwExceptionOnNonVirtualMethods;

        public AOPSubClassWrapperTypeGenerator(
            string resultingTypeName, Type interfaceType, Type baseType, bool throwExceptionOnNonVirtualMethods)
        {
            if (resultingTypeName == null)
            {
                throw new ArgumentNullException("resultingTypeName");
            }

            if (baseType == null)
            {
                throw new ArgumentNullException("baseType");
            }

            if (interfaceType == null)
            {
                throw new ArgumentNullException("interfaceType");
            }

            this.typeName = resultingTypeName;
            this.baseType = baseType;
            this.interfaceType = interfaceType;
            this.throwExceptionOnNonVirtualMethods = throwExceptionOnNonVirtualMethods;
        }

        public override string GenerateClassCode()
        {
            // The constructor rejects only null; this check also rejects an empty name, which
            // would give a class declaration without a name.
            if (string.IsNullOrEmpty(this.typeName))
            {
                throw new LoggedException("resultingTypeName cannot be null or empty string.");
            }

            if (baseType == null)
            {
                throw new LoggedException("baseType cannot be null.");
            }

            if (interfaceType == null)
            {
                throw new LoggedException("interfaceType cannot be null.");
            }

            StringBuilder csharpProgram = new StringBuilder();
            // When the base type is also the type being wrapped, it is named once, because listing
            // the same type twice in the base list would not compile.
            if (baseType == interfaceType)
            {
                csharpProgram.AppendFormat(
                    "public class {0} : {1}\r\n", this.typeName, baseType.GetCSharpTypeName());
            }
            else
            {
                csharpProgram.AppendFormat(
                    "public class {0} : {1}, {2}\r\n",
                    typeName,
                    baseType.GetCSharpTypeName(),
                    interfaceType.GetCSharpTypeName());
            }

            csharpProgram.AppendLine("{");
            HashSet<MethodInfo> generatedBaseMethods = new HashSet<MethodInfo>();
            foreach (MethodInfo method in GetAllMethods(interfaceType))
            {
                // Type.GetMethod with a name and parameter types finds only public methods with
                // exactly those parameter types, so a protected base method, or one with different
                // parameter types, counts as missing.
                MethodInfo baseMethod = baseType.GetMethod(
                    method.Name,
                    method.GetParameters().Select(p => p.ParameterType).ToArray());

                if (baseMethod == null)
                {
                    throw new ApplicationException(string.Format(
                        "Unable to find interface {0} method {1} in base class {2}",
                        interfaceType.Name,
                        method.Name,
                        baseType.Name));
                }

                if (throwExceptionOnNonVirtualMethods)
                {
                    // IsFinal is checked along with IsVirtual because the runtime marks a
                    // non-virtual class method that implicitly implements an interface as virtual
                    // and final, and such a method cannot be overridden either.
                    if (!baseMethod.IsVirtual || baseMethod.IsFinal)
                    {
                        throw new InvalidOperationException(string.Format(
                            "Type {0} contains non-virtual method '{1}'.", baseType.Name, method.Name));
                    }
                }

                // generatedBaseMethods keeps two interface methods that resolve to the same base
                // method, e.g. one signature declared in two inherited interfaces, from producing
                // a duplicate override that would not compile.
                if (baseMethod.IsVirtual && !baseMethod.IsFinal && !generatedBaseMethods.Contains(baseMethod))
                {
                    csharpProgram.AppendLine(GenerateMethod(method));
                    generatedBaseMethods.Add(baseMethod);
                }
            }

            csharpProgram.AppendLine("}");
            return csharpProgram.ToString();
        }

        /// <summary>
        /// Gathers the file paths of the assemblies the generated class must reference: the
        /// interface's (for a generic interface, its definition's and each direct type argument's),
        /// AspectProxyFactory's, and the base type's, with a generic base handled the same way. For
        /// example, Repo&lt;Order&gt; adds the assemblies defining Repo&lt;&gt; and Order.
        /// </summary>
        protected override string[] GetAssembliesReferences()
        {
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

            if (baseType.IsGenericType)
            {
                string baseTypeLoc = baseType.GetGenericTypeDefinition().Assembly.Location;

                if (!assemblyLocations.Contains(baseTypeLoc))
                {
                    assemblyLocations.Add(baseTypeLoc);
                }

                foreach (Type type in baseType.GetGenericArguments())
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
                if (!assemblyLocations.Contains(baseType.Assembly.Location))
                {
                    assemblyLocations.Add(baseType.Assembly.Location);
                }
            }

            return assemblyLocations.ToArray();
        }

        protected override string GetTypeName()
        {
            return typeName;
        }


        /// <summary>
        /// Builds one override with the same hook sequence as a wrapper around an instance, except
        /// that the target is this and the real call is base.&lt;name&gt;(...). BeforeInvokeHook
        /// may cancel the call; otherwise the base call is timed and reported to AfterInvokeHook,
        /// and any exception goes to OnExceptionHook before it is rethrown.
        /// </summary>
        protected virtual string GenerateMethod(MethodInfo method)
        {
            StringBuilder methodProgram = new StringBuilder();

            methodProgram.Append("public override ");
            methodProgram.Append(TypeToString(method.ReturnType));
            methodProgram.Append(" ");
            methodProgram.Append(method.Name);
            methodProgram.Append("(");
            methodProgram.Append(GenerateParameterDeclaration(method.GetParameters()));
            methodProgram.AppendLine(")");


            methodProgram.AppendLine("{");

            methodProgram.AppendFormat("System.Collections.Generic.List<{0}> paramList = new System.Collections.Generic.List<{0}>();\r\n", typeof(AspectParameter).FullName);
            methodProgram.AppendLine(GenerateParameterList(method.GetParameters()));

            // GetType is not virtual, so base.GetType() still returns the runtime type, which is
            // the generated subclass, and the lookup finds the override itself.
            methodProgram.AppendFormat("System.Reflection.MethodInfo methodInfo = base.GetType().GetMethod(\"{0}\", {1});",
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

            methodProgram.AppendFormat("{0}.BeforeInvokeHook(this, methodInfo, paramList.ToArray(), TorveNor.AOP.MethodType.Method, out cancelInvokation);\r\n", typeof(AspectProxyFactory).FullName);
            methodProgram.AppendLine("if (cancelInvokation)");
            methodProgram.AppendLine("{");

            // For a void method nothing is written inside the cancel block, so a cancelled call
            // skips the else branch and returns without calling base.
            if (method.ReturnType.FullName != "System.Void")
            {
                // A non-null obj is cast to the return type, so the hook must supply an instance
                // of that type (a boxed value of exactly that type for value types) or the cast
                // throws InvalidCastException. A null obj gives default, e.g. 0 for int.
                methodProgram.AppendLine("if (obj != null)");
                methodProgram.AppendFormat(
                    "  return ({0})obj;\r\n", TypeToString(method.ReturnType));
                methodProgram.AppendLine("else");
                methodProgram.AppendFormat("  return default({0});\r\n", TypeToString(method.ReturnType));
            }

            methodProgram.AppendLine("} else {");

            methodProgram.AppendLine("try{");
            methodProgram.AppendLine("System.DateTime startTime = TorveNor.Utilities.DateUtilities.Now();");
            if (method.ReturnType.FullName != "System.Void")
            {
                methodProgram.Append("result = ");
            }

            methodProgram.AppendFormat("base.{0}({1});\r\n",
                method.Name, GenerateParameterInvoke(method.GetParameters()));

            methodProgram.AppendLine("System.TimeSpan timeTaken = TorveNor.Utilities.DateUtilities.Now().Subtract(startTime);");

            if (method.ReturnType.FullName != "System.Void")
            {
                // AfterInvokeHook's return value is not used here; the override returns exactly
                // what the base call produced.
                methodProgram.AppendFormat("{0}.AfterInvokeHook(this, methodInfo, result, paramList.ToArray(), TorveNor.AOP.MethodType.Method, timeTaken);\r\n", typeof(AspectProxyFactory).FullName);
            }
            else
            {
                methodProgram.AppendFormat("{0}.AfterInvokeHook(this, methodInfo, null, paramList.ToArray(), TorveNor.AOP.MethodType.Method, timeTaken);\r\n", typeof(AspectProxyFactory).FullName);
            }


            if (method.ReturnType.FullName != "System.Void")
            {
                methodProgram.AppendLine("return result;");
            }

            methodProgram.AppendLine("} catch (System.Exception e){");
            // After OnExceptionHook runs, "throw;" rethrows the original exception with its stack
            // trace intact.
            methodProgram.AppendFormat("{0}.OnExceptionHook(this, methodInfo, paramList.ToArray(), TorveNor.AOP.MethodType.Method, e);\r\n", typeof(AspectProxyFactory).FullName);
            methodProgram.AppendFormat("throw;");
            methodProgram.AppendLine("}");
            methodProgram.AppendLine("}");

            methodProgram.AppendLine("}");
            methodProgram.AppendLine();

            return methodProgram.ToString();
        }

        /// <summary>
        /// For (A a, B b) the loop writes " typeof(A), typeof(B),". The trailing comma is removed
        /// and " }" closes the literal, giving "new System.Type[] { typeof(A), typeof(B) }"; with
        /// no parameters the result is "new System.Type[] { }".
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
                // Emits one AspectParameter per parameter with the arguments name, value (null for
                // out), type, by-ref flag and out flag. ToLower turns Boolean.ToString's
                // "True"/"False" into the C# literals true/false.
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
