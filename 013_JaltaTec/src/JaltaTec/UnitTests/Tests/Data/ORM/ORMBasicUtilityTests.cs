/*
 * Exercises the generic ORM against TestPerson and TestAlbum entities: storing, fetching,
 * updating, counting, raw SQL queries and batch insertion, each test checking results and then
 * deleting what it stored. Setup registers an ORMTesterUserContext with UserContextHolder and
 * TearDown unregisters it, so ORM calls made in between run under that context. Most tests collect
 * a failure text in errorMessage rather than asserting midway, so a single
 * FrameworkUnitTestAssertion.Assert call reports whatever went wrong, including exception
 * messages. CreateTestAlbum builds the five-track album for the relationship test, and
 * CheckTestAlbum compares the fetched album with it.
 */
using System;
using TorveNor.Data.ORMapper;
using System.Collections.Generic;
using System.Data;
using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;
using System.Linq;

namespace JaltaTec.UnitTests.Tests.Data.ORM
{
    public class ORMBasicUtilityTests : IUnitTest
    {
        /// <summary>
        /// Used only by TestORMUpdateObject to trace its steps and log caught exceptions.
        /// </summary>
        private Log log = new Log(typeof(ORMBasicUtilityTests));
        /// <summary>
        /// Kept so TearDown can unregister the same instance that Setup registered; it stays null
        /// if Setup never ran, and TearDown checks for that.
        /// </summary>
        ORMTesterUserContext context;

        [UnitTestSetupMethod]
        public void Setup()
        {
            context = new ORMTesterUserContext();
            UserContextHolder.Register(context);
        }
        
        /// <summary>
        /// Stores a new person, confirms that it exists, and checks that a fresh Fetch returns the
        /// same name and age. When both fields differ, errorMessage ends up holding the age
        /// message, because the later check overwrites the earlier one.
        /// </summary>
        public void TestORMAddObject()
        {
            TestPerson person = new TestPerson();
            string errorMessage = null;
            var orm = new ORM<TestPerson>();

            try
            {
                person.Name = "John";
                person.Age = 33;
                // Everything after this reads person.Id, so the test depends on that Id
                // identifying the row that Store wrote.
                orm.Store(person);

                if (orm.Exists(person.Id))
                {
                    person = orm.Fetch(person.Id);
                    if (person.Name != "John")
                        errorMessage = "Data integrity test failed for 'name' field";
                    if (person.Age != 33)
                        errorMessage = "Data integrity test failed for 'age' field";
                }
                else
                {
                    errorMessage = "Exists test failed";
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
            finally
            {
                // The assertion sits in finally so that exceptions caught above are reported
                // through the same message. Cleanup checks Exists first, so a Store that failed
                // does not lead to deleting a missing row.
                FrameworkUnitTestAssertion.Assert(String.IsNullOrEmpty(errorMessage), "Fail. {0}", errorMessage);
                
                if (orm.Exists(person.Id))
                    orm.Delete(person);
            }
        }

        /// <summary>
        /// Stores a person, fetches it back, changes both fields and stores it again under the same
        /// Id. The final Fetch must return "Doe" and 40, which shows that the second Store replaced
        /// the first values instead of leaving them.
        /// </summary>
        public void TestORMUpdateObject()
        {
            string errorMessage = null;
            var orm = new ORM<TestPerson>();
            TestPerson person = new TestPerson();

            try
            {
                log.Debug("Adding new object");
                person.Name = "John";
                person.Age = 33;
                orm.Store(person);

                log.Debug("Updating object");
                // The second Store works on the object that Fetch returned for this Id, not on the
                // instance created above.
                person = orm.Fetch(person.Id);
                person.Name = "Doe";
                person.Age = 40;
                orm.Store(person);

                if (orm.Exists(person.Id))
                {
                    person = orm.Fetch(person.Id);
                    if (person.Name != "Doe")
                        errorMessage = "Data integrity test failed for 'name' field";
                    if (person.Age != 40)
                        errorMessage = "Data integrity test failed for 'age' field";
                }
                else
                {
                    errorMessage = "Exists test failed";
                }
            }
            catch (Exception e)
            {
                log.Error(e);
                errorMessage = e.Message;
            }
            finally
            {
                FrameworkUnitTestAssertion.Assert(String.IsNullOrEmpty(errorMessage), "Fail. {0}", errorMessage);
                
                if (orm.Exists(person.Id))
                    orm.Delete(person);
            }
        }

        /// <summary>
        /// Stores an album whose tracks refer to two persons, then checks that the fetched tracks
        /// match the originals by id, song name and author id. Any mismatch found by CheckTestAlbum
        /// arrives as an exception and lands in errorMessage.
        /// </summary>
        public void TestAddObjectWithRelationship()
        {
            string errorMessage = null;
            var orm = new ORM<TestAlbum>();
            TestAlbum album = CreateTestAlbum();

            try
            {
                orm.Store(album);
                if (orm.Exists(album.Id))
                {
                    // The in-memory album is kept as the reference before album is replaced by the
                    // fetched copy.
                    var original = album;
                    album = orm.Fetch(album.Id);
                    CheckTestAlbum(album, original);
                }
                else
                {
                    errorMessage = "Exists test failed";
                }
            }
            catch(Exception e)
            {
                errorMessage = e.Message;
            }
            finally
            {
                // Authors are deleted separately from the album. Three tracks share one person and
                // two share another, so the Exists check prevents repeat deletes: the five tracks
                // lead to at most two persons being removed.
                if (album.Tracks != null && album.Tracks.Length > 0)
                {
                    var personOrm = new ORM<TestPerson>();
                    foreach (var track in album.Tracks)
                        if (track.Author != null && !string.IsNullOrEmpty(track.Author.Id) && personOrm.Exists(track.Author.Id))
                            personOrm.Delete(track.Author.Id);
                }

                if (orm.Exists(album.Id))
                    orm.Delete(album);

                // Unlike the other tests, cleanup here runs before the assertion.
                FrameworkUnitTestAssertion.Assert(String.IsNullOrEmpty(errorMessage), "Fail. {0}", errorMessage);
            }
        }

        /// <summary>
        /// Stores a person and counts the rows whose name column equals its name. The two RunQuery
        /// tests use the same name, so count &gt; 0 only shows that at least one matching row
        /// exists, not that this particular row was counted.
        /// </summary>
        public void TestORMGetCount()
        {
            long count = 0;
            var orm = new ORM<TestPerson>();
            TestPerson person = new TestPerson();
            person.Name = "TestGetCount";
            person.Age = 49;
            try
            {
                orm.Store(person);                
                count = orm.GetCount(new WhereCondition[]
                                               { new FieldWhereCondition("name", QueryMatchType.Equals, person.Name) });                
                FrameworkUnitTestAssertion.Assert(count > 0 , "False. GetCount of ORM should return a value greater then 0. Received {0} " , count);
            }
            catch(Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "False. Following exception occured: {0} " , e.Message);
            }
            if (orm.Exists(person.Id))
                orm.Delete(person);
        }

        public void TestORMRunQuery()
        {
            var orm = new ORM<TestPerson>();
            TestPerson person = new TestPerson();
            person.Name = "TestGetCount";
            person.Age = 49;
            try
            {
                orm.Store(person);
                // Single quotes are doubled to escape them inside the SQL string literal, e.g. a'b
                // becomes 'a''b'. The name used here has no quotes, so its text is unchanged.
                string query = "select * from test_person where name='" + person.Name.Replace("'", "''") + "'";
                DataSet dataSet = orm.RunQuery(query);
                // Rows.Count is read from the first table of the returned DataSet, so the query
                // must yield at least one table before the count can be checked.
                FrameworkUnitTestAssertion.Assert(dataSet.Tables[0].Rows.Count > 0, "Fail. Dataset obtained by RunQuery method of orm is empty." +
                                               "Received dataSet.Tables[0].Rows.Count value is : {0}", dataSet.Tables[0].Rows.Count);
            }
            catch(Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. Followting exception has occured: {0}", e.Message);
            }
            if (orm.Exists(person.Id))
                orm.Delete(person);
        }

        public void TestORMRunQueryForCount()
        {
            var orm = new ORM<TestPerson>();
            TestPerson person = new TestPerson();
            person.Name = "TestGetCount";
            person.Age = 49;
            try
            {
                orm.Store(person);
                // Builds the same name filter as a statement object instead of SQL text: one AND
                // set holding one field condition against the test_person table.
                var selectStatement = new SimpleSelectStatement("test_person");
                selectStatement.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("name", QueryMatchType.Equals, person.Name)));
                long returnValue = orm.RunQueryForCount(selectStatement);
                FrameworkUnitTestAssertion.Assert(returnValue > 0, "Fail. RunQueryForCount value should be greater then zero." + 
                                                "Received value is : {0}", returnValue);
            }
            catch(Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. Followting exception has occured: {0}", e.Message);
            }
            if (orm.Exists(person.Id))
                orm.Delete(person);
        }

        public void TestORMRunUpdateQuery()
        {
            var orm = new ORM<TestPerson>();
            TestPerson person = new TestPerson();
            person.Name = "TEST_PERSONE_NAME";
            person.Age = 49;
            try
            {
                orm.Store(person);
                string expectedName = "UPDATE_TEST_PERSONE_NAME";
                // The WHERE clause matches by name, so any other row with this name is renamed
                // too. The Fetch below checks only this person's Id.
                string updateQuery = "UPDATE test_person SET name='" + expectedName.Replace("'", "''") + "' WHERE name='" + person.Name.Replace("'", "''") + "'";
                orm.RunUpdateQuery(updateQuery);
                // RunUpdateQuery changes the row outside the entity objects, so the cache is
                // cleared before Fetch; the fetched name must reflect the raw UPDATE and not any
                // cached TestPerson.
                orm.ClearCache(typeof(TestPerson));
                TestPerson updatedPerson = orm.Fetch(person.Id);
                FrameworkUnitTestAssertion.Assert(String.Equals(updatedPerson.Name, expectedName), "Fail. Expected value after RunUpdateQuery is: {0}, received: {1} : {2}", expectedName, updatedPerson.Name);
            }
            catch(Exception e)
            {
                FrameworkUnitTestAssertion.Assert(false, "Fail. Followting exception has occured: {0}", e.Message);
            }
            if (orm.Exists(person.Id))
                orm.Delete(person);
        }

        /// <summary>
        /// Builds 1000 persons with explicit GUID Ids, names made of "BulkPerson" plus that Id, and
        /// ages 0 to 999, then writes them all with one BatchInsert call. The Ids are assigned
        /// before the insert because the finally block uses them to delete each item, checking
        /// Exists first, so only rows that were actually written get removed.
        /// </summary>
        public void TestBulkInsertion()
        {
            List<TestPerson> items = new List<TestPerson>();
            var orm = new ORM<TestPerson>();
            try
            {
                for (int i = 0; i < 1000; i++)
                {
                    TestPerson person = new TestPerson();
                    person.Id = Guid.NewGuid().ToString();
                    person.Name = "BulkPerson" + person.Id;
                    person.Age = i;
                    items.Add(person);
                }

                orm.BatchInsert(items.ToArray());
            }
            catch(Exception e)
            {
                // AssertAlways turns any exception from building or inserting the batch into a
                // reported failure.
                FrameworkUnitTestAssertion.AssertAlways("Error : {0}", e.Message);
            }
            finally
            {
                foreach (TestPerson person in items)
                {
                    if (orm.Exists(person.Id))
                        orm.Delete(person);
                }
            }
        }

        [UnitTestTeardownMethod]
        public void TearDown()
        {
            // The null check keeps TearDown from passing null to UnRegister when Setup did not
            // run.
            if (context != null)
                UserContextHolder.UnRegister(context, true);
        }

        /// <summary>
        /// Throws on the first difference between the fetched and the original album, and the
        /// caller turns that message into the failure text. Tracks are matched by Id, not by
        /// position, so the fetched tracks may come back in any order.
        /// </summary>
        private void CheckTestAlbum(TestAlbum album, TestAlbum original)
        {
            if (album.Tracks.Length != original.Tracks.Length)
                throw new Exception("tracks count are not the same");

            // ToDictionary throws if two original tracks share an Id, and that also surfaces as a
            // test failure.
            Dictionary<string, TestTrack> hash = original.Tracks.ToDictionary(track => track.Id);

            foreach (var track in album.Tracks)
            {
                if (!hash.ContainsKey(track.Id))
                    throw new Exception("track id was not found. Track ID " + track.Id);

                var gold = hash[track.Id];
                if (track.SongName != gold.SongName)
                    throw new Exception("track song name is diferent. Track ID " + track.Id);
                // The XOR is true when exactly one side has an author. The next check compares
                // author Ids only when both sides have one.
                if ((track.Author == null) ^ (gold.Author == null))
                    throw new Exception("track author is diferent. Track ID " + track.Id);
                if ((gold.Author != null) && (track.Author != null) && (track.Author.Id != gold.Author.Id))
                    throw new Exception("track author is diferent. Track ID " + track.Id);
            }
        }

        /// <summary>
        /// Neither the album nor its persons are stored here. TestAddObjectWithRelationship stores
        /// the album, and afterwards deletes the authors itself.
        /// </summary>
        private TestAlbum CreateTestAlbum()
        {
            TestAlbum album = new TestAlbum();
            album.Title = "Billboard 2007";
            TestPerson person = new TestPerson();
            person.Name = "Justin Timberlake";
            person.Age = 26;
            TestPerson person2 = new TestPerson();
            person2.Name = "Akon";
            person2.Age = 25;

            album.Tracks = new TestTrack[] {
                        new TestTrack("What goes around... comes around", person),
                        new TestTrack("Summer Love", person),
                        new TestTrack("LoveStoned", person),
                        new TestTrack("Don't Matter", person2),
                        new TestTrack("Sorry, Blame It On Me", person2)
                    };
            return album;
        }
    }
}
