namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// Implemented by producers that have a submit step of their own.
    /// </summary>
    public interface ISilverFormSubmittableDataProducer
    {
        void Submit();
    }
}
