namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Base behavior for the flows that a form step runs for itself; they are listed with the
    /// other flows for forms.
    /// </summary>
    public class FormFlowBehavior : DefaultFlowBehavior
    {
        public override string Category
        {
            get { return "For Forms"; }
        }
    }
}
