/*
 * Provides a flow step whose C# code is typed into the step itself. CompilerHelper wraps that code
 * in a class, compiles it and remembers the result. ScriptStep recompiles whenever ScriptCode is
 * set, raises change notifications for dependent step properties, and passes the first method the
 * script declares to the InvokeMethodStep base. Compile errors show up as a validation warning on
 * ScriptCode.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using System.Reflection;
using TorveNor.Utilities;

namespace Scripting
{
    [AutoRegisterStep("Script Step", new string[] { "Integration", "Scripting" })]
    [Writable()]
    public class ScriptStep : InvokeMethodStep, IValidationSource
    {
        // The default text becomes a valid class member: a void method with no parameters.
        [WritableValue()]
        private string _scriptCode = "public void MyMethod() {" + Environment.NewLine +
                                                    "" + Environment.NewLine + Environment.NewLine +
                                                    "}";

        CompilerHelper h = new CompilerHelper();
        public override MethodInfo GetMethodInfo()
        {
            // Compiles lazily only when the helper has attempted nothing yet, as for the default
            // code. After a failed attempt error is set, so this is skipped.
            if (h.error == null && h.assembly == null)
            {
                h.CompileCode(this.ScriptCode);
            }

            if (h.assembly == null)
            {
                return null;
            }

            // CompileCode wraps the script in this namespace and class, so the lookup name must
            // stay in step with it.
            Type methodType = h.assembly.GetType("MethodNamespace.MethodClass");

            return methodType.GetMethods().Where(m => m.DeclaringType == methodType).FirstOrDefault();
        }

        [PropertyClassificationAttribute("Script")]
        [LongTextPropertyEditor(250)]
        public string ScriptCode
        {
            get { return _scriptCode; }
            set
            {
                _scriptCode = value;
                // Recompiles before notifying, so listeners reading the step afterwards see the
                // new method.
                h.CompileCode(value);
                OnPropertyChanged(nameof(ScriptCode));
                OnPropertyChanged(nameof(OutcomeScenarios));
                OnPropertyChanged(nameof(InputData));
                OnPropertyChanged("InputMapping");

            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            if (h.error != null)
            {
                return new ValidationIssue[] {
                    new ValidationIssue(this, h.error, "", BreakLevel.Warning, "ScriptCode")
                };
            }

            return null;
        }
    }

    internal class CompilerHelper
    {
        internal string lastCode = null;
        internal Assembly assembly;
        internal string error;
        internal void CompileCode(string ScriptCode)
        {
            // Identical code is never recompiled, so the previous assembly or error stays in
            // place. Because lastCode is set before compiling, failing code is not retried either.
            if (lastCode == ScriptCode)
                return;
            lastCode = ScriptCode;

            // Example: "public void MyMethod() { }" becomes a member of MethodClass inside
            // MethodNamespace, which is where callers look it up.
            string LINQScriptCode = " namespace MethodNamespace {  public class MethodClass { " + ScriptCode + " } }";

            try
            {
                error = null;
                // Clearing both first means a failed compile leaves assembly null and only error
                // set.
                assembly = null;
                assembly = CodeCompiler.CompileCode(LINQScriptCode);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
        }
    }
}
