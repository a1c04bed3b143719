/*
 * Seeds the MovieData table from a pipe-separated file in the unit-test module's Resources folder,
 * but only while the table is empty, so later runs leave existing rows alone. Each line becomes
 * one MovieData, and rows go to the ORM in batches rather than one Store per row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Globalization;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.Data.ORMapper;

namespace JaltaTec.UnitTests.Tests.Design.Reporting
{
    public class MovieDataSourceInitializer : IInitializable
    {
        private static TorveNor.Log log = new TorveNor.Log("MovieDataSourceInitializer");
        public void Initialize()
        {
            List<MovieData> data = new List<MovieData>();

            ORM<MovieData> orm = new ORM<MovieData>();
            if (orm.GetCount() == 0)
            {
                // If the file is missing, nothing is inserted and nothing is logged.
                string filePath = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"), "Resources", "movies.psv");
                int i = 0;
                if (File.Exists(filePath))
                {
                    using (StreamReader sr = new StreamReader(File.Open(filePath, FileMode.Open, FileAccess.Read)))
                    {
                        string line;
                        while ((line = sr.ReadLine()) != null)
                        {

                            // Each line needs at least 16 fields: fewer makes an index below
                            // throw, and a '|' inside a value shifts every later field.
                            string[] ele = line.Split('|');

                            MovieData t = new MovieData();
                            t.DVD_Title = ele[0];
                            t.Studio = ele[1];
                            t.Released = ele[2];
                            t.Status = ele[3];
                            t.Sound = ele[4];
                            t.Versions = ele[5];
                            // Invariant culture makes a price such as 12.99 parse with a dot as
                            // the decimal separator, whatever the machine's culture.
                            t.Price = decimal.Parse(ele[6], CultureInfo.InvariantCulture);
                            t.Rating = ele[7];
                            t.Year = ele[8];
                            t.Genre = ele[9];
                            t.Aspect = ele[10];
                            t.UPC = ele[11];
                            DateTime dvd_released;
                            // The format uses a 12-hour clock with AM/PM, for example 3/7/2005
                            // 09:30:00 PM. Text that does not match leaves dvd_released at
                            // default(DateTime), and that value is stored.
                            DateTime.TryParseExact(ele[12], "M/d/yyyy hh:mm:ss tt", CultureInfo.InvariantCulture, DateTimeStyles.None, out dvd_released);
                            t.DVD_ReleaseDate = dvd_released;
                            t.ID = ele[13];
                            t.Timestamp = ele[14];
                            // Boolean.Parse takes True or False in any letter case; any other text
                            // throws.
                            t.Favorite = Boolean.Parse(ele[15]);

                            data.Add(t);


                            i++;

                            // Flushes every 2000 rows. With 4500 lines, batches of 2000 are
                            // inserted at i = 2000 and i = 4000, and the last 500 are inserted
                            // after the loop.
                            if (i % 2000 == 0)
                            {
                                log.Debug(string.Format("Inserting movies into the demo database: {0}", i));
                                orm.BatchInsert(data.ToArray());
                                data.Clear();
                            }
                        }
                    }

                    if (data.Count > 0)
                    {
                        orm.BatchInsert(data.ToArray());
                    }
                }
            }
            else
            {
                log.Debug("Movie data exists, so no need to populate the dvd titles table.");
            }
        }
    }
}
