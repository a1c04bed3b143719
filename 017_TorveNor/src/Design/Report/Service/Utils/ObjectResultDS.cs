/*
 * Supplies a report data source of 2300 generated rows, each pairing a zero-padded sequence number
 * with a fresh random GUID string, and leaves related objects unflattened.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace TorveNor.Design.Report.Service.Utils
{
    [AutoRegisterReportElement("Name", new string[] { "Category" })]
    public class ObjectResultDS : ObjectCustomDataSource<ObjectResult>
    {
        public override object[] GetObjectsForReport()
        {
            List<ObjectResult> res = new List<ObjectResult>();
            int index = 1;
            // Stops at exactly 2300 rows, so index runs from 1 to 2300.
            while(res.Count != 2300)
            {
                string number = index.ToString();
                // Left-pads with zeros to four digits, so 7 becomes 0007, while 2300 stays
                // unchanged.
                while(number.Length != 4)
                {
                    number = "0" + number;
                }
                res.Add(new ObjectResult()
                {
                    Value = number,
                    Value2 = Guid.NewGuid().ToString()
                });
                ++index;
            }
            return res.ToArray();
        }

        public override bool FlattenRelatedObjects
        {
            get
            {
                return false;
            }
        }
    }
}
