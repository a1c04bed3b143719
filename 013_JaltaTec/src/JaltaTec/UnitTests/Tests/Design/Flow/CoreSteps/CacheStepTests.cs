/*
 * Exercises the cache list flow steps (add, get, clear) against a memory cache definition that
 * SetUp stores under a fixed configuration name and TearDown deletes after each test. Each test
 * fills a list under one cache instance name and key through AddStringToListInCache. It reads the
 * list back with GetFromStringListInCache to check count and order, then clears it with
 * ClearStringListInCache and reads again. The helpers build each step, point it at the shared
 * configuration name and the instance name, and pass inputs as a dictionary inside StepStartData.
 * Each helper asserts that its step ends on the "Done" path. Both tests use the same instance name
 * and key, and each expects the list to be gone by its end.
 */
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.Data.Caching.Implementations;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace JaltaTec.UnitTests.Tests.Design.Flow.CoreSteps
{
    [FrameworkUnitTestCategory("Flow Steps")]
    public class CacheStepTests : IUnitTest
    {
        #region [ExpectedResults]

        /// <summary>
        /// Used both as the stored definition's ConfigurationName and as each step's CacheTypeName,
        /// which ties the steps to the definition that SetUp stores and TearDown deletes.
        /// </summary>
        private const string TEMP_CACHE_NAME = "testCacheStepsConfig";        

        #endregion [Expected Results]

        #region [Method Signatures]

        /// <summary>
        /// Runs before each test. A SqlException from storing is replaced by a plain Exception with
        /// a fixed message, and other exception types propagate unchanged.
        /// </summary>
        [UnitTestSetupMethod]
        public virtual void SetUp()
        {
            ORM<MemoryCacheDefinition> orm = new ORM<MemoryCacheDefinition>();
            var cache = new MemoryCacheDefinition();
            cache.ConfigurationName = TEMP_CACHE_NAME;
            try
            {
                orm.Store(cache);
            }
            catch (SqlException)
            {
                throw new Exception("error creating temp cache definition entity.");
            }
        }

        /// <summary>
        /// Removes the definition stored by SetUp, looked up by its configuration name, after each
        /// test.
        /// </summary>
        [UnitTestTeardownMethod]
        public virtual void TearDown()
        {
            ORM<MemoryCacheDefinition> orm = new ORM<MemoryCacheDefinition>();
            orm.Delete(TEMP_CACHE_NAME, true);
        }

        /// <summary>
        /// Checks that a key-scoped clear leaves other keys alone. Clearing "Not Test Key" must
        /// keep the four values, and clearing "Test Key" itself must make the next read return
        /// null.
        /// </summary>
        public void TestFlowListCacheStepsClearByKey()
        {
            string cacheInstanceName = "Test Instance Name";
            string key = "Test Key";
            string[] values = new string[] { "Value 1", "Value 2", "Value 3", "Value 4" };

            // The four adds append in order, so the read is expected to return an array of length
            // 4 whose element i equals values[i], for example element 0 is "Value 1".
            foreach (string value in values)
                AddStringToListInCache(cacheInstanceName, key, value);

            object o = GetFromStringListInCache(cacheInstanceName, key);
            FrameworkUnitTestAssertion.AssertNotNull(o, "There should be cached results for key '" + key + "'");
            // The Values output is cast to Array, so a non-array result throws
            // InvalidCastException here instead of failing an assertion.
            Array valueList = (Array)o;

            FrameworkUnitTestAssertion.AssertEqual(valueList.Length, values.Length, 
                string.Format("Incorrect number of results in Cached List. Expected: {0}. Actual: {1}", values.Length, valueList.Length));
            for (int i = 0; i < valueList.Length; i++)
            {
                string actual = valueList.GetValue(i) as string;
                FrameworkUnitTestAssertion.AssertEqual(actual, values[i], 
                    string.Format("Incorrect result at position {0}. Expected: {1}. Actual: {2}", i, values[i], actual));
            }

            // Clearing a different key must not touch this key's list, so the read below must
            // still find it.
            ClearStringListInCache(cacheInstanceName, true, "Not " + key);

            o = GetFromStringListInCache(cacheInstanceName, key);
            FrameworkUnitTestAssertion.AssertNotNull(o, "There should be cached results for key '" + key + "'");

            ClearStringListInCache(cacheInstanceName, true, key);
            o = GetFromStringListInCache(cacheInstanceName, key);
            FrameworkUnitTestAssertion.AssertIsNull(o, "There should be no cached results for key '" + key + "'");
        }

        /// <summary>
        /// Checks that a clear with ClearByKey false and no Key input empties the lists for the
        /// instance name, so the read for "Test Key" returns null.
        /// </summary>
        public void TestFlowListCacheStepsClearByName()
        {
            string cacheInstanceName = "Test Instance Name";
            string key = "Test Key";
            string[] values = new string[] { "Value 1", "Value 2", "Value 3", "Value 4" };

            foreach (string value in values)
                AddStringToListInCache(cacheInstanceName, key, value);

            object o = GetFromStringListInCache(cacheInstanceName, key);
            FrameworkUnitTestAssertion.AssertNotNull(o, "There should be cached results for key '" + key + "'");
            Array valueList = (Array)o;

            FrameworkUnitTestAssertion.AssertEqual(valueList.Length, values.Length, string.Format("Incorrect number of results in Cached List. Expected: {0}. Actual: {1}", values.Length, valueList.Length));
            for (int i = 0; i < valueList.Length; i++)
            {
                string actual = valueList.GetValue(i) as string;
                FrameworkUnitTestAssertion.AssertEqual(actual, values[i], string.Format("Incorrect result at position {0}. Expected: {1}. Actual: {2}", i, values[i], actual));
            }

            ClearStringListInCache(cacheInstanceName, false);
            o = GetFromStringListInCache(cacheInstanceName, key);
            FrameworkUnitTestAssertion.AssertIsNull(o, "There should be no cached results for key '" + key + "'");
        }
        #endregion [Method Signatures]

        #region [Helper Methods]

        /// <summary>
        /// Runs one AddToListInCache step with Key and Value inputs and fails the test unless the
        /// step exits on the Done path.
        /// </summary>
        internal void AddStringToListInCache(string cacheInstanceName, string key, string value)
        {
            AddToListInCache addFunction = new AddToListInCache();
            addFunction.CacheTypeName = TEMP_CACHE_NAME;
            addFunction.CacheName = cacheInstanceName;

            var d = new Dictionary<string, object>();
            d["Key"] = key;
            d["Value"] = value;
            StepStartData data = new StepStartData(d, null, null);         

            ResultData result = addFunction.Run(data);

            FrameworkUnitTestAssertion.Assert(result.ResultPath == "Done", "Add To List In Cache did not complete.");
        }

        /// <summary>
        /// Runs GetListFromCache for the key and returns its "Values" output untyped. The tests
        /// treat null as meaning no list is cached for that key.
        /// </summary>
        internal object GetFromStringListInCache(string cacheInstanceName, string key)
        {
            GetListFromCache getFunction = new GetListFromCache();
            getFunction.CacheTypeName = TEMP_CACHE_NAME;
            getFunction.CacheName = cacheInstanceName;

            var d = new Dictionary<string, object>();
            d["Key"] = key;
            StepStartData data = new StepStartData(d, null, null);

            ResultData result = getFunction.Run(data);

            FrameworkUnitTestAssertion.Assert(result.ResultPath == "Done", "Get List From Cache did not complete.");

            object values = result["Values"];
            return values;
        }

        /// <summary>
        /// The key defaults to empty and is only added to the inputs when clearByKey is true, so a
        /// clear by name runs with an empty input dictionary.
        /// </summary>
        internal void ClearStringListInCache(string cacheInstanceName, bool clearByKey, string key = "")
        {
            ClearListInCache clearFunction = new ClearListInCache();
            clearFunction.CacheTypeName = TEMP_CACHE_NAME;
            clearFunction.CacheName = cacheInstanceName;
            clearFunction.ClearByKey = clearByKey;

            var d = new Dictionary<string, object>();
            if (clearByKey)
                d["Key"] = key;
            StepStartData data = new StepStartData(d, null, null);

            ResultData result = clearFunction.Run(data);

            FrameworkUnitTestAssertion.Assert(result.ResultPath == "Done", "Clear List In Cache did not complete.");
        }

        #endregion [Helper Methods]
    }
}
