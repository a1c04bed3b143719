/*
 * Forwards a three-argument GetChildNodes call to the two-argument one, ignoring the last flag.
 */
using Aspose.Words;

namespace Aspose.Words {
	public static class FakeExtensions {
		public static NodeCollection GetChildNodes(this Document doc, NodeType type, bool isDeep, bool dummy) {
			return doc.GetChildNodes(type, isDeep);
		}
	}
}
