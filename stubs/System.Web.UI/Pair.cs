// Stand-in for System.Web.UI.Pair (.NET Framework only): two objects held together.
namespace System.Web.UI
{
	public sealed class Pair
	{
		public object First;

		public object Second;

		public Pair()
		{
		}

		public Pair(object x, object y)
		{
			First = x;
			Second = y;
		}
	}
}
