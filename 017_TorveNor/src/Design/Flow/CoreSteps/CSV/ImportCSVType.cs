/*
 * Value types that a CSV column can be imported as.
 */
using System;
using TorveNor.ServiceLayer;


namespace TorveNor.Design.Flow.CoreSteps.CSV
{
    public enum ImportCSVType
    {
        String,
        Number,
        Date,
        Boolean
    }
}
