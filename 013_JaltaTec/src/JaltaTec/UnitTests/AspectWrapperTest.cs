/*
 * Tests the method and class hooks of wrappers built by AspectWrapperGenerator. SubClassWrapper
 * reports every hook case as missing through AssertTestMissing. InstanceWrapper wraps a TestClass
 * as ITestAOP in Setup. Each of its cases resets the instance state to AOPFlag.None, calls one
 * ITestAOP method, then checks either that the call raised no exception or that the matching hook
 * left its flag.
 */
using System;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests {
    /// <summary>
    /// Every hook case here only calls AssertTestMissing, and Setup and TearDown are empty, so this
    /// class reports its cases as missing without running any wrapper.
    /// </summary>
    public class SubClassWrapper : IUnitTest {
        protected Type wrapperType;
        [UnitTestSetupMethod]
        public virtual void Setup() {
        }

        #region IAOPTest Members
        public void BeforeMethod() {
            FrameworkUnitTestAssertion.AssertTestMissing();

        }

        private void SetFalseAssertionForTestClass() {
            FrameworkUnitTestAssertion.AssertTestMissing();
        }

        public void AfterMethod() {
            FrameworkUnitTestAssertion.AssertTestMissing();
        }

        public void OnExceptionMethod() {
            FrameworkUnitTestAssertion.AssertTestMissing();
        }

        public void BeforeClass() {
            FrameworkUnitTestAssertion.AssertTestMissing();
        }

        public void AfterClass() {
            FrameworkUnitTestAssertion.AssertTestMissing();
        }

        public void OnExceptionClass() {
            FrameworkUnitTestAssertion.AssertTestMissing();
        }
        #endregion

        public virtual void TearDown() {
        }
    }

    public class InstanceWrapper : IUnitTest {
        /// <summary>
        /// Set when GenerateWrapper returns null. Each case then fails with a fixed message instead
        /// of calling through a null instance.
        /// </summary>
        bool wrapperHaveException = false;
        protected ITestAOP instance;
        [UnitTestSetupMethod]
        public virtual void Setup() {
            // Wraps a new TestClass under the name testWrapper. A null result is remembered in the
            // flag below rather than failing Setup itself.
            instance = AspectWrapperGenerator.GenerateWrapper<ITestAOP>( "testWrapper", new TestClass() );
            if( instance == null )
                wrapperHaveException = true;
        }

        #region IAOPTest Members
        /// <summary>
        /// For the before hook, only the absence of an exception is checked. The message is
        /// captured so the failure text can show it.
        /// </summary>
        public void BeforeMethod() {
            if( !wrapperHaveException ) {
                instance.SetCurrentState( AOPFlag.None );
                string exceptionMsg = null;
                try
                {
                    instance.testBefore();
                }
                catch (Exception ex)
                {
                    exceptionMsg = ex.Message;
                }
                FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(exceptionMsg), "Fail. Following execption occured : {0}", exceptionMsg );
            }
            else {
                FrameworkUnitTestAssertion.Assert( false, "Fail. AspectWrapperGenerator.GenerateSubClass returned null.");
            }
        }

        public void AfterMethod() {
            if( !wrapperHaveException ) {
                // Resetting to None first keeps a flag left by an earlier call from satisfying
                // this check.
                instance.SetCurrentState( AOPFlag.None );
                instance.testAfter();
                // After testAfter returns, the state must read AfterMethod; any other flag,
                // including None, fails.
                FrameworkUnitTestAssertion.Assert( instance.GetCurrentState() == AOPFlag.AfterMethod, "Fail. after method hook was not invoked. Expected: {0}, received: {1}", AOPFlag.AfterMethod, instance.GetCurrentState() );
            }
            else {
                FrameworkUnitTestAssertion.Assert( false, "Fail. AspectWrapperGenerator.GenerateSubClass returned null." );
            }
        }

        public void OnExceptionMethod() {
            if( !wrapperHaveException ) {
                instance.SetCurrentState( AOPFlag.None );
                try {
                    instance.testException();
                }
                catch (Exception) {
                    // This check sits in the catch, so it reads the state after the exception has
                    // left the wrapped call. It expects OnExceptionMethod.
                    FrameworkUnitTestAssertion.Assert( instance.GetCurrentState() == AOPFlag.OnExceptionMethod, "Fail. onException method hook was not invoked. Expected: {0} ,received: {1}", AOPFlag.OnExceptionMethod, instance.GetCurrentState() );
                }

            }
            else {
                FrameworkUnitTestAssertion.Assert( false, "Fail. AspectWrapperGenerator.GenerateSubClass returned null." );
            }
        }

        /// <summary>
        /// Same pattern as BeforeMethod, applied to the class-level before hook through
        /// testClassBefore.
        /// </summary>
        public void BeforeClass() {
            if( !wrapperHaveException ) {
                string exceptionMsg = null;
                instance.SetCurrentState( AOPFlag.None );
                try
                {
                    instance.testClassBefore();
                }
                catch (Exception ex)
                {
                    exceptionMsg = ex.Message;
                }
                FrameworkUnitTestAssertion.Assert( string.IsNullOrEmpty(exceptionMsg), "Fail. Following execption occured : {0}", exceptionMsg );
            }
            else {
                FrameworkUnitTestAssertion.Assert( false, "Fail. AspectWrapperGenerator.GenerateSubClass returned null." );
            }
        }

        public void AfterClass() {
            if( !wrapperHaveException ) {
                instance.SetCurrentState( AOPFlag.None );
                instance.testClassAfter();
                // After testClassAfter, the state must read AfterClass.
                FrameworkUnitTestAssertion.Assert( instance.GetCurrentState() == AOPFlag.AfterClass, "Fail. after method hook was not invoked. Expected: {0} ,received: {1}", AOPFlag.AfterClass, instance.GetCurrentState() );
            }
            else {
                FrameworkUnitTestAssertion.Assert( false, "Fail. AspectWrapperGenerator.GenerateSubClass returned null." );
            }
        }

        public void OnExceptionClass() {
            if( !wrapperHaveException ) {
                instance.SetCurrentState( AOPFlag.None );
                try {
                    instance.testClassException();
                }
                catch (Exception) {
                    // Reached only when testClassException throws. The state must then read
                    // OnExceptionClass.
                    FrameworkUnitTestAssertion.Assert( instance.GetCurrentState() == AOPFlag.OnExceptionClass, "Fail. onException method hook was not invoked. Expected: {0} ,received: {1}", AOPFlag.OnExceptionClass, instance.GetCurrentState() );
                }
            }
            else {
                FrameworkUnitTestAssertion.Assert( false, "Fail. AspectWrapperGenerator.GenerateSubClass returned null." );
            }
        }
        #endregion

        public virtual void TearDown() {
        }
    }
}
