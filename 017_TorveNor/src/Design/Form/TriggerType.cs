/*
 * Enumerates form trigger settings: the action a trigger runs, the primary and modifier key
 * choices, and whether validation covers the current control or all controls.
 */
using System.Xml.Serialization;
 namespace TorveNor.Design.Form
{
	public enum TriggerType
	{
		GoToControl,
		TriggerAction,
		RunValidation,
		RunDataFlow,
		RunActiveFormFlow
	}
	public enum PrimaryKey 
	{
		Enter,
		Shift,
		Alt,
		Control,
	}
	public enum ModifierKey
	{
		None,
		A,
		B,
		C,
		D,
		E,
		F,
		G,
		H,
		I,
		J,
		K,
		L,
		M,
		N,
		O,
		P,
		Q,
		R,
		S,
		T,
		U,
		V,
		W,
		X,
		Y,
		Z,
		One,
		Two,
		Three,
		Four,
		Five,
		Six,
		Seven,
		Eight,
		Nine,
		Zero,
	}
	public enum ValidationType
	{
		CurrentControl,
		AllControls
	}
}
