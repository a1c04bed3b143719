/*
 * Runs the SubClassWrapper tests against a subclass type that
 * AspectWrapperGenerator.GenerateSubClass builds from TestClass and ITestAOP, cached in a
 * wrappers_cache directory under the current directory. Setup stores the type in the inherited
 * wrapperType field. TearDown deletes the cache directory and then calls the base teardown. Errors
 * from either are collected into a message that must mention a missing directory, or the assertion
 * fails.
 */
using JaltaTec.UnitTests;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.IO;

namespace JaltaTec.UnitTests
{
    public class SubClassWrapper_WithCache : SubClassWrapper
    {
        string cacheDirectory;
        public override void Setup()
        {
            string errorMsg = string.Empty;
          
            try
            {
                // The same path as the instance-wrapper variant, so both test classes write to and
                // delete one directory.
                cacheDirectory = System.IO.Directory.GetCurrentDirectory() + "\\wrappers_cache";
                wrapperType = AspectWrapperGenerator.GenerateSubClass("testWrapper", typeof(ITestAOP), typeof(TestClass), false,cacheDirectory);
                // A null type is turned into an exception, so it goes through the same message
                // check and fails it.
                if(wrapperType == null)
                    throw new Exception("AspectWrapperGenerator.GenerateSubClass returned null");
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
            }
            if (!string.IsNullOrEmpty(errorMsg))
                FrameworkUnitTestAssertion.Assert(errorMsg.Contains("directory doesn't exist"), "Fail. Following exception occured: {0}",errorMsg);
            else 
                FrameworkUnitTestAssertion.Assert(true, "");
        }
        public override void TearDown()
        {
            string errorMsg = string.Empty;
            try
            {
                // If deletion throws, base.TearDown is skipped and only the message check runs.
                FileUtilities.DirectoryDelete(cacheDirectory, true);
                base.TearDown();
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
            }
            if (!string.IsNullOrEmpty(errorMsg))
                FrameworkUnitTestAssertion.Assert(errorMsg.Contains("directory doesn't exist"), "Fail. Following exception occured: {0}", errorMsg);
            else
                FrameworkUnitTestAssertion.Assert(true, "");
        }
    }  
}
