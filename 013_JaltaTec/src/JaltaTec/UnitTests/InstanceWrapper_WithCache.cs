/*
 * Runs the InstanceWrapper tests against a wrapper from
 * AspectWrapperGenerator.GenerateWrapper<ITestAOP> around a new TestClass, cached in a
 * wrappers_cache directory under the current directory. The wrapper goes into the inherited
 * instance field, and TearDown deletes the directory before the base teardown. An exception in
 * either is accepted only if its message mentions a missing directory.
 */
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Utilities.AOP;
using TorveNor.Utilities.FrameworkUnitTests;
using NUnit.Framework;
using System;
using System.IO;

namespace JaltaTec.UnitTests
{
    public class InstanceWrapper_WithCache : InstanceWrapper
    {
        /// <summary>
        /// Set in Setup and read in TearDown to find the directory to delete.
        /// </summary>
        string cacheDirectory;
        public override void Setup()
        {
            try
            {
               
                ITestAOP wrapper = new TestClass();
                cacheDirectory = System.IO.Directory.GetCurrentDirectory() + '\\' + "wrappers_cache";
                instance = AspectWrapperGenerator.GenerateWrapper<ITestAOP>("testWrapper", wrapper, cacheDirectory);
                if (instance == null)
                    FrameworkUnitTestAssertion.Assert(false, "Fail. AspectWrapperGenerator.GenerateWrapper returned null");
            }
            catch(Exception ex)
            {
                
                FrameworkUnitTestAssertion.Assert(ex.Message.Contains("directory doesn't exist"), "Fail. Following exception occured: {0}",ex.Message);
            }
        }

        public override void TearDown()
        {   
            string errorMsg = string.Empty;
            try
            {   
                // Deletion comes first, so if it throws, base.TearDown is skipped.
                FileUtilities.DirectoryDelete(cacheDirectory, true);
                base.TearDown();
            }
            catch (Exception ex)
            {
                errorMsg = ex.Message;
            }
            if(!string.IsNullOrEmpty(errorMsg))
            FrameworkUnitTestAssertion.Assert(errorMsg.Contains("directory doesn't exist"), "Fail. Following exception occured: {0}", errorMsg);
        }
    }
}
