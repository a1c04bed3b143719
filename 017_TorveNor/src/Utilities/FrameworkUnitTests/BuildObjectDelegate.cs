using System;
using TorveNor.Data.ORMapper;
using System.Data;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    /// <summary>
    /// A delegate passed to the basic unit test that allows for the construction of a dotnet object for comparison.
    /// If a proposeObject is passed, that object should be populated with the data in provided row.
    /// </summary>
    /// <param name="row">DataRow with the Object data.</param>
    /// <param name="proposedObject">If non-null, an implementation provided object. The method should populate this object with the data in row, and return the value.</param>
    /// <returns></returns>
    public delegate IORMEntity BuildObjectDelegate(DataRow row, IORMEntity proposedObject);

    /// <summary>
    /// Loads one entity by its id.
    /// </summary>
    public delegate IORMEntity FetchByIdDelegate(string id);

    /// <summary>
    /// Loads the entities returned by a statement.
    /// </summary>
    public delegate IORMEntity[] FetchByStatementDelegate(ReturnSetSQLStatement statement);
}
