/*
 * Four part kinds, numbered implicitly from zero in declaration order.
 */
namespace NorbeTix.UI.Controls {
	public enum SilverPartType { 
		BaseContent,
		Container,
		Child,
		Chromeless
	}
}
