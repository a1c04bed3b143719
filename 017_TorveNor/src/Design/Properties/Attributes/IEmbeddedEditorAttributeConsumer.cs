namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// Implemented by editors that build embedded objects, so validation issues can still surface.
    /// </summary>
    public interface IEmbeddedEditorAttributeConsumer
    {
        /// <summary>
        /// Used to validation properties that are creating embedded objects when the object
        /// being edited has no visual representation for validations.
        /// </summary>
        ValidationIssue[] GetEmbeddedObjectValidationIssues();
    }
}
