/*
 * Gives the aspect-wrapper tests a target whose methods report whether the aspect hooks ran. Each
 * attribute here casts the invocation's MethodTarget to ITestAOP and records a phase through
 * SetCurrentState. Before-hooks record it before the method body runs, after-hooks after the body
 * returns, and exception hooks when the call throws. Each before-tested body throws unless its
 * hook already set the matching flag. The after- and exception-tested bodies reset the flag to
 * None, so a flag read later through GetCurrentState can only come from the hook.
 */
using TorveNor;
using TorveNor.AOP;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;

namespace JaltaTec.UnitTests
{
    public class TestClass : ITestAOP, ITestMethodAOP
    {
        /// <summary>
        /// Starts at None; written only by SetCurrentState and by the method bodies.
        /// </summary>
        private AOPFlag currentState = AOPFlag.None;
        [BeforeClassTest]
        public virtual void testClassBefore()
        {
            // Called on an unwrapped instance this throws, since nothing but
            // BeforeClassTestAttribute sets BeforeClass.
            if (currentState != AOPFlag.BeforeClass)
                throw new Exception("before method hook was not invoked");
        }

        [AfterClassTest]
        public virtual void testClassAfter()
        {
            currentState = AOPFlag.None;
        }

        [OnExceptionClassTest]
        public virtual void testClassException()
        {
            currentState = AOPFlag.None;
            // Resets and then throws, so the OnExceptionClassTestAttribute hook has an exception
            // to react to.
            throw new Exception("test exception");
        }

        [BeforeMethodTest]
        public virtual void testBefore()
        {
            // Needs BeforeMethodTestAttribute to have run on this same instance just before the
            // body.
            if (currentState != AOPFlag.BeforeMethod)
                throw new Exception("before method hook was not invoked");
        }

        [AfterMethodTest]
        public virtual void testAfter()
        {
            currentState = AOPFlag.None;
        }

        [OnExceptionMethodTest]
        public virtual void testException()
        {
            currentState = AOPFlag.None;
            throw new Exception("test exception");
        }

        public AOPFlag GetCurrentState()
        {
            return currentState;
        }

        /// <summary>
        /// Reached through the ITestAOP cast in each attribute, so the attributes work on any
        /// target that implements ITestAOP, not only TestClass.
        /// </summary>
        public void SetCurrentState(AOPFlag flag)
        {
            currentState = flag;
        }
    }

    public class BeforeMethodTestAttribute : AspectMethodAttribute
    {
        /// <summary>
        /// Returns null; the target must implement ITestAOP, otherwise the as-cast gives null and
        /// the call throws NullReferenceException.
        /// </summary>
        public override BeforeMethodInstructions BeforeInvoke(BeforeInvokeData beforeInvokeData)
        {
            (beforeInvokeData.MethodTarget as ITestAOP).SetCurrentState(AOPFlag.BeforeMethod);
            return null;
        }

        /// <summary>
        /// Empty, because this attribute records only the before phase.
        /// </summary>
        public override void AfterInvoke(AfterInvokeData afterInvokeData)
        {

        }
    }
    public class AfterMethodTestAttribute : AspectMethodAttribute
    {
        public override BeforeMethodInstructions BeforeInvoke(BeforeInvokeData beforeInvokeData)
        {

            return null;
        }

        /// <summary>
        /// Runs after the body has reset the flag to None, so AfterMethod shows that this hook ran
        /// last.
        /// </summary>
        public override void AfterInvoke(AfterInvokeData afterInvokeData)
        {
            (afterInvokeData.MethodTarget as ITestAOP).SetCurrentState(AOPFlag.AfterMethod);
        }

    }
    public class OnExceptionMethodTestAttribute : AspectOnExceptionMethodAttribute
    {
        /// <summary>
        /// Runs after testException has reset the flag and thrown, leaving OnExceptionMethod as the
        /// final state.
        /// </summary>
        public override void OnException(OnExceptionData onExceptionData)
        {
            (onExceptionData.MethodTarget as ITestAOP).SetCurrentState(AOPFlag.OnExceptionMethod);
        }
    }
    public class BeforeClassTestAttribute : AspectMethodAttribute
    {
        public override BeforeMethodInstructions BeforeInvoke(BeforeInvokeData beforeInvokeData)
        {
            (beforeInvokeData.MethodTarget as ITestAOP).SetCurrentState(AOPFlag.BeforeClass);
            return null;
        }

        public override void AfterInvoke(AfterInvokeData afterInvokeData)
        {

        }
    }
    public class AfterClassTestAttribute : AspectMethodAttribute
    {
        public override BeforeMethodInstructions BeforeInvoke(BeforeInvokeData beforeInvokeData)
        {

            return null;
        }

        /// <summary>
        /// Same pattern as the method-level after-hook, but records AfterClass once testClassAfter
        /// has reset the flag.
        /// </summary>
        public override void AfterInvoke(AfterInvokeData afterInvokeData)
        {
            (afterInvokeData.MethodTarget as ITestAOP).SetCurrentState(AOPFlag.AfterClass);
        }

    }
    public class OnExceptionClassTestAttribute : AspectOnExceptionMethodAttribute
    {
        public override void OnException(OnExceptionData onExceptionData)
        {
            (onExceptionData.MethodTarget as ITestAOP).SetCurrentState(AOPFlag.OnExceptionClass);
        }
    }
}
