using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using Microsoft.CSharp;

namespace TorveNor.Utilities
{
    public abstract class AbstractWrapperTypeGenerator
    {
        public abstract string GenerateClassCode();
        protected abstract string GetTypeName();
        protected abstract string[] GetAssembliesReferences();

        public Type GenerateType()
        {
            // A null output path means no output file is requested.
            return GenerateType(null);
        }

        public Type GenerateType(string outputAssembly)
        {
            string className = GetTypeName();
            
            // Only null is rejected here; an empty name passes and then simply fails to match any
            // type.
            if (className == null)
            {
                throw new LoggedException("type name cannot be null");
            }

            string[] assemblyReferences = GetAssembliesReferences();
            // A subclass may return null to mean no extra references.
            if(assemblyReferences == null)
            {
                assemblyReferences = new string[0];
            }

            // The source is requested only after the name and references have been read.
            string source = GenerateClassCode();

            if (source == null)
            {
                throw new LoggedException("generated code cannot be null");
            }

            log.Debug("compiling class " + className);
            return CompileClass(outputAssembly, className, assemblyReferences, source);

        }

        /// <summary>
        /// A LoggedException from the compiler is logged as a warning and rethrown with the
        /// compiler message appended. Any failure after compiling, including the LoggedException
        /// for a null assembly, is caught below and wrapped in an ApplicationException.
        /// </summary>
        private static Type CompileClass(string outputAssembly, string resultingTypeName, string[] assembliesReferences, string source)
        {

            // CodeDom's C# compiler does not run on .NET: the platform's compiler (Roslyn) builds the
            // class, into the output file when one is given.
            {
                Assembly compiled;
                try
                {
                    compiled = CodeCompiler.CompileCode(source, assembliesReferences, outputAssembly);
                }
                catch (LoggedException e)
                {
                    string error = "Error compiling wrapper class source code" + Environment.NewLine + e.Message;
                    log.Warn(error);
                    throw new LoggedException(error);
                }

                try
                {
                    // The assembly is loaded from memory, so the runtime does not hold the output
                    // file open.
                    var compiledAssembly = compiled;
                    if (compiledAssembly == null)
                    {
                        throw new LoggedException(string.Format("cannot load compiled assembly '{0}'", outputAssembly));
                    }
                    // If no type matches, FindType returns null, and null is returned to the
                    // caller without an exception.
                    var foundType = FindType(compiledAssembly, resultingTypeName);
                    return foundType;
                }
                catch (Exception ex)
                {
                    throw new ApplicationException("Failed to load generated type", ex);
                }
            }

        }

        /// <summary>
        /// Matching uses Type.Name, which has no namespace, so the first match in the array wins.
        /// For example, with A.Foo and B.Foo, "Foo" returns whichever comes first.
        /// </summary>
        private static Type FindType(Assembly ass, string resultingTypeName)
        {
            Type[] types = TypeUtilities.GetAllTypes(ass, true);
            foreach (Type type in types)
            {
                if (type.Name == resultingTypeName)
                {
                    return type;
                }
            }
            return null;
        }
        /// <summary>
        /// Produces a declaration list such as "out int x, ref string s" from reflection data, with
        /// the type names rendered by TypeToString.
        /// </summary>
        protected static string GenerateParameterDeclaration(ParameterInfo[] parameters)
        {
            List<string> tokens = new List<string>();
            foreach (ParameterInfo param in parameters)
            {
                string declaration = "";

                // Order matters: a by-ref "in" parameter comes out as "in ref T", and an out
                // parameter as "out T", since IsOut and IsByRef both hold for it.
                if (param.IsIn)
                {
                    declaration += "in ";
                }

                if (param.IsOut)
                {
                    declaration += "out ";
                }

                if (param.ParameterType.IsByRef && !param.IsOut)
                {
                    declaration += "ref ";
                }

                // The modifier above stands for the by-ref part, so the element type is written.
                declaration += TypeToString(param.ParameterType.IsByRef ? param.ParameterType.GetElementType() : param.ParameterType);

                declaration += " ";

                declaration += param.Name;

                tokens.Add(declaration);
            }
            // An empty parameter array yields an empty string, which fits "()".
            return string.Join(", ", tokens.ToArray());
        }

        /// <summary>
        /// Builds the matching call-site list. Out parameters are passed with "out", other by-ref
        /// parameters with "ref", and the names are the same as those in the declaration list.
        /// </summary>
        protected static string GenerateParameterInvoke(ParameterInfo[] parameters)
        {
            List<string> tokens = new List<string>();
            foreach (ParameterInfo param in parameters)
            {
                string argument = "";

                if (param.IsOut)
                {
                    argument += "out ";
                }

                if (param.ParameterType.IsByRef && !param.IsOut)
                {
                    argument += "ref ";
                }

                argument += param.Name;

                tokens.Add(argument);
            }
            return string.Join(", ", tokens.ToArray());
        }

        protected static string TypeToString(Type type)
        {
            // The CodeDom C# generator writes the type into the StringWriter as C# source text.
            var typeRef = new CodeTypeReferenceExpression(type);
            var codeProvider = new CSharpCodeProvider();
            var codeWriter = new StringWriter();

            codeProvider.GenerateCodeFromExpression(typeRef, codeWriter, null);
            return codeWriter.ToString();

        }

        /// <summary>
        /// Collects methods from the base interfaces first, by recursion, and then the interface's
        /// own methods. The set drops a method that is reached along several inheritance paths.
        /// Only public instance methods declared on each interface are taken.
        /// </summary>
        protected static MethodInfo[] GetAllMethods(Type interfaceType)
        {
            HashSet<MethodInfo> methodsToRet = new HashSet<MethodInfo>();

            Type[] baseTypes = interfaceType.GetInterfaces();
            foreach (Type currentType in baseTypes)
            {
                MethodInfo[] baseMethods = GetAllMethods(currentType);
                foreach(MethodInfo info in baseMethods)
                {
                    if (!methodsToRet.Contains(info))
                        methodsToRet.Add(info);
                }
            }

            MethodInfo[] methodInfos = interfaceType.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
            foreach (MethodInfo info in methodInfos)
            {
                if (!methodsToRet.Contains(info))
                    methodsToRet.Add(info);
            }

            return methodsToRet.ToArray();
        }    

        /// <summary>
        /// One logger shared by every generator, used for the compile debug and warning messages.
        /// </summary>
        private static Log log = new Log("AOP");
    }
}
