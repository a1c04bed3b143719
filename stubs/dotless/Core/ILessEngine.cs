// Stand-in for dotless (not served): turns LESS source into CSS.
namespace dotless.Core
{
	public interface ILessEngine
	{
		string TransformToCss(string source, string fileName);
		bool LastTransformationSuccessful { get; }
	}
}
