/*
 * Holds three test methods, for adding a tag, removing a tag and tag restrictions, each of which
 * only passes null to AssertTestMissing.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.ServiceLayer;

namespace JaltaTec.UnitTests.Tests.Services
{
	public class Tagging : IUnitTest
	{
		public void AddTagToObject()
	    {
            FrameworkUnitTestAssertion.AssertTestMissing(null);
	    }

	    public void RemoveTagFromObject()
	    {
            FrameworkUnitTestAssertion.AssertTestMissing(null);
	    }

	    public void TagRestrictionTest()
	    {
            FrameworkUnitTestAssertion.AssertTestMissing(null);
        }


    }
}
