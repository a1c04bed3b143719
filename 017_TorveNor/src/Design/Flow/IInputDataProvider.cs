using System.Linq;

using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    public interface IInputDataProvider
    {
        #region Doc Updates
        /// <summary>
        /// If you are in Debug mode and the flow has executed some steps, this method will return all of your declared inputs, 
        /// plus one additional input of type <see cref="StepDataOutputInputInformation"/> for all outputs declared by 
        /// executed steps, and one additional input of type <see cref="StepDataCreateInputInformation"/> for all steps that create
        /// data.  These extra inputs are defined for all steps that have run, but do not change dynamically as the flow is
        /// debugged.  For the current value of all data (including messages), use <see cref="FlowState"/><seealso cref="FlowStateData.Current"/> , as you
        /// will need this in order to achieve the desired functionality.
        /// 
        /// Normally if you wish the data to be considered connected for propogation when <see cref="Design.Flow.Mapping.DataDescription"/> 
        /// implements <see cref="Design.Flow.Mapping.ISpecificDataConsumer.AcceptsData"/>, then use this instead.
        /// </summary>
        #endregion
        DataDescription[] GetAllInputData();

        /// <summary>
        /// This method gets the inputs that the consuming object declared, as well as inputs that are processed, ie: can be 
        /// updated to add or convert inputs if need be.  The most powerful case for processed inputs would be for dynamically 
        /// selected data sources, ie: if user selects an item from a list and thru this mechanism new inputs may be been added, 
        /// and updated, etc.  Therefore this method basically handles the following line:
        /// Override a declared input for a particular rule step.
        /// 
        /// This is called by TorveNor, must never be called by the developer via their own code.
        /// 
        /// </summary>
        DataDescription[] GetProcessedDeclaredInputData();

        /// <summary>
        /// Normal case, returns everything the object declared.  This is all anyone ever should have used, until we allowed for dynamic 
        /// consumers and our auto populator couldn't read normal code because it weren't clean anymore.
        /// </summary>
        DataDescription[] GetDeclaredInputData();

        /// <summary>
        /// Does nothing to any output data, may be overridden to handle switching on inputs.
        /// </summary>
        /// <param name="inputData"></param>
        void SetDeclaredInputData(DataDescription[] inputData);
    }
}
