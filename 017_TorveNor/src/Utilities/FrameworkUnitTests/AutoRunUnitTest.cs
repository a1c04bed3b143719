/*
 * Describes one stored entry that marks a test class, or a single method of one, to run
 * automatically. It holds the class's full name, an optional method name and the test kind, and
 * resolves the class again by name whenever it is asked.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using System;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    [ORMEntity]
    public class AutoRunUnitTest : BaseORMEntity
    {
        /// <summary>
        /// Each new instance gets a fresh GUID as its key, so two entries for the same test are
        /// still distinct rows.
        /// </summary>
        [ORMPrimaryKeyField]
        string id = Guid.NewGuid().ToString();

        public String Id
        {
            get => this.id;
            set => this.id = value;
        }

        [ORMField]
        string testTypeName;

        public string TestTypeName
        {
            get => testTypeName;
            set => testTypeName = value;
        }

        [ORMField]
        string methodName;

        public string MethodName
        {
            get => methodName;
            set => methodName = value;
        }

        [ORMField]
        FrameworkUnitTestType unitTestType;

        public FrameworkUnitTestType UnitTestType
        {
            get => unitTestType;
            set => unitTestType = value;
        }


        /// <summary>
        /// Parameterless constructor, left in for the mapper or deserialiser, which fills the
        /// fields afterwards.
        /// </summary>
        public AutoRunUnitTest()
        {
        }

        public AutoRunUnitTest(string typeName, string methodName = null, FrameworkUnitTestType unitTestType = FrameworkUnitTestType.Native)
        {
            TestTypeName = typeName;
            MethodName = methodName;
            UnitTestType = unitTestType;
        }

        /// <summary>
        /// An entry counts as valid only while its class name still resolves to a loaded type;
        /// entries whose class has gone are filtered out before running.
        /// </summary>
        public bool IsValid()
        {
            return GetUnitTestType() != null;
        }

        public Type GetUnitTestType()
        {
            return TypeUtilities.FindTypeByFullName(TestTypeName, true);
        }

        /// <summary>
        /// Gives the full type name plus " | " and the method when one is set, e.g. "Ns.MyTest |
        /// Check", or just "Ns.MyTest" for a whole-class entry; an unresolvable class prints as
        /// "[not found]".
        /// </summary>
        public override string ToString()
        {
            String methodStr = MethodName != null ? " | " + MethodName : "";
            
            if (GetUnitTestType() != null)
            {
                return GetUnitTestType().FullName + methodStr;
            }
            return "[not found]";
        }
    }
}
