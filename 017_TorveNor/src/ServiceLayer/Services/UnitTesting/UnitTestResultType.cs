/*
 * Lists the outcomes a unit test can have, with None as the last member.
 */
using System;

namespace TorveNor.ServiceLayer.Services.UnitTesting
{
    public enum UnitTestResultType
    {
        Passed,
        Failed,
        Exception,
        None
    }
}
