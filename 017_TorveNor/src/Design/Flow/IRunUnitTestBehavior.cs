/*
 * Internal hook that runs one unit test against an element of type T and returns its result.
 */
using TorveNor.Design.Flow.Service.Debugging;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow
{
    internal interface IRunUnitTestBehavior<T>
    {
        UnitTestResult RunUnitTest(T element, UnitTest unitTest, DataPair[] inputData, string trackingId);
    }
}
