namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// Component that provide data input for user should implement this interface and his subscribers will call Submit
    /// method after modification of data that this component provides
    /// </summary>
    public interface ISilverFormSubmittableDataProducer
    {
        /// <summary>
        /// Method that will be called from subscriber after a change of any provided value
        /// </summary>
        void Submit();
    }
}
