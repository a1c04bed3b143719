namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.BehaviourBased
{
	/// <summary>
	/// To be implemented by behaviourbased controls only
	/// </summary>
	public interface IBehaviorBasedControl
	{
		/// <summary>
		/// Names the user can choose from; SelectedBehaviorType should be one of them.
		/// </summary>
		string[] BehaviorTypes { get; }
		string SelectedBehaviorType{get;set;}
		BaseBehaviorProvider SelectedBehavior{get;set;}
	} 
}
