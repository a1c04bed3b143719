using System.Linq;
using System.Threading.Tasks;
using TorveNor.Utilities.Data;
using Xunit;

namespace TorveNor.Tests
{
	public class MergeDataTests
	{
		/// <summary>
		/// Templates checked on several threads at once (as a web server renders them) are each
		/// found not empty: the shared cache of results is not broken by the other threads.
		/// </summary>
		[Fact]
		public void TemplatesCheckedOnSeveralThreadsAreNotEmpty()
		{
			bool[] empty = new bool[200000];

			Parallel.For(0, empty.Length, i => empty[i] = MergeDataUtility.IsEmpty("<html><body><p>Line " + i + "</p></body></html>"));

			Assert.DoesNotContain(true, empty);
		}
	}
}
