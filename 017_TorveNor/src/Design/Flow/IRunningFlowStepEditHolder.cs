namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Holds specific editable properties to a RunningFlowStep, so that we can make additional modifications for a 
    /// temporary period of time based on a subset the history, for example when you re-run the step as part of a Test.
    /// If one of the changes is an Input Mapping then that is handled separately by the InputMappings in the RunningFlowStep.
    /// </summary>
    public interface IRunningFlowStepEditHolder
    {        
        /// <summary>
        /// Name of the edited property that this holder overrides.
        /// </summary>
        string GetName();
        object GetValue();
        /// <summary>
        /// Sets name and value together so the two always match.
        /// </summary>
        void SetValueAndName(string name, object value);
    }
}
