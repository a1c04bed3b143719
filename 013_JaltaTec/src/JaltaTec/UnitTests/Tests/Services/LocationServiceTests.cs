/*
 * Saves a location whose business hours are set per day, with a Monday start that differs from the
 * common start. It then reads the location back under a system user context to check that the
 * Monday hour and the per-day flag survived storage.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Location;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Services
{
    public class LocationServiceTests : IUnitTest
    {
        public void TestLoginWithNoPrefix()
        {
            Location l = new Location();
            l.IsBusinessTimeCommon = false;
            l.LocationName = "Test Saving Locations";
            l.CommonStartTime = new DateTime(2010, 1, 1, 7, 30, 10);
            l.StartTimeMonday = new DateTime(2010, 1, 1, 10, 15, 0);

            using (UserContextHolder.Register(new SystemUserContext()))
            {
                // The later lookup uses l.EntityId, so the test depends on Create having set that
                // id on the object it was given.
                string locName = LocationService.Instance.Create(UserContextHolder.GetCurrent(), "Unit Test Location Save", "Whatever", "LOCATIONS_SYSTEM_FOLDER", l);
                ORM<Location> locOrm = new ORM<Location>();
                // Clears the Location ORM cache so the lookup below reads the record again instead
                // of getting an object cached by the save.
                locOrm.ClearCache();

                //now verify that the start time was saved correctly on the record...
                Location saved = LocationService.Instance.GetLocationByID(UserContextHolder.GetCurrent(), l.EntityId);
                // Expects hour 10 from StartTimeMonday rather than hour 7 from CommonStartTime, so
                // a save that stored the common time would fail this check.
                FrameworkUnitTestAssertion.Assert(saved.StartTimeMonday.Hour == 10, "Expected 10am Monday start time.");
                FrameworkUnitTestAssertion.Assert(!saved.IsBusinessTimeCommon, "Expected individual start times.");
            }


        }
    }
}
