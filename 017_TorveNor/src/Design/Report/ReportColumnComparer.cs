/*
 * Lets hash-based collections and LINQ operators such as Distinct treat two report columns as the
 * same when their field data share both name and table name, whatever else differs between them.
 */
using System.Collections.Generic;
using System.Collections;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer;
using TorveNor.Data.DataTypes;
using System.Xml.Serialization;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor;
using System.Text.Json.Serialization;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Flow;
using TorveNor.Utilities.Threading;

namespace TorveNor.Design.Report
{
    public class ReportColumnComparer : IEqualityComparer<ReportColumn>
    {
        public bool Equals(ReportColumn c1, ReportColumn c2)
        {
            // String == compares by value and accepts null strings, but a null column or a null
            // FieldData throws here.
            return c1.FieldData.Name == c2.FieldData.Name && c1.FieldData.TableName == c2.FieldData.TableName;
        }

        public int GetHashCode(ReportColumn column)
        {
            // Combines both key strings by XOR, so columns equal under Equals hash alike; swapping
            // name and table yields the same hash, which costs only a collision. A null FieldData,
            // Name or TableName throws.
            return column.FieldData.Name.GetHashCode() ^ column.FieldData.TableName.GetHashCode();
        }
    }
}
