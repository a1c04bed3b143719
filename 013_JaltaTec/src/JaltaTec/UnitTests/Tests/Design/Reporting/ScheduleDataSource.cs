/*
 * Supplies generated provider schedule records to the reporting engine and names its two date
 * fields for calendar use. The first GetObjectsForReport call fills a cached list through
 * SetupForSpecialtyAndLocation, which adds thirteen service records per location and role by way
 * of SetupData; later calls return the same records. SetupData draws provider names from
 * DataGenerator's arrays with the instance's Random and builds email and phone text. ScheduleData
 * then derives Specialty, StartTime, EndTime and ShiftLength from the values set on it.
 */
using TorveNor.Design.Report;
using TorveNor.Design.Report.Calendar;
using System;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Tests.Design.Reporting
{
	[AutoRegisterReportElement("Unit Tests Schedule Data Source", "Infrastructure")]
	public class ScheduleDataSource : ObjectCustomDataSource<ScheduleData>, ICalendarSource
	{
		/// <summary>
		/// The list is filled once, and its being empty is what triggers generation, so clearing it
		/// makes the next call rebuild it with new random providers.
		/// </summary>
		private List<ScheduleData> data = new List<ScheduleData>();
		private Random r = new Random();
		public override object[] GetObjectsForReport()
		{
			// There are 20 calls of 13 records each, giving 260 records. Admitting uses the role
			// default and covers only Twin Oaks South Building, while the other two roles also add
			// North Building, so Admitting has 6 calls and the others 7. DateTime.Now is read
			// separately for each call, so start times can differ slightly between groups.
			if (data.Count == 0)
			{
				//admitting
				SetupForSpecialtyAndLocation(data, DateTime.Now, "Twin Oaks", "South Building");
				SetupForSpecialtyAndLocation(data, DateTime.Now, "County General", "Hospital");
				SetupForSpecialtyAndLocation(data, DateTime.Now, "County General", "ER");
				SetupForSpecialtyAndLocation(data, DateTime.Now, "Northside", null);
				SetupForSpecialtyAndLocation(data, DateTime.Now, "Patient First", null);
				SetupForSpecialtyAndLocation(data, DateTime.Now, "Norfolk Free Clinic", null);

				//consulting
				SetupForSpecialtyAndLocation(data, DateTime.Now, "Twin Oaks", "North Building", "Consulting");
				SetupForSpecialtyAndLocation(data, DateTime.Now, "Twin Oaks", "South Building", "Consulting");
				SetupForSpecialtyAndLocation(data, DateTime.Now, "County General", "Hospital", "Consulting");
				SetupForSpecialtyAndLocation(data, DateTime.Now, "County General", "ER", "Consulting");
				SetupForSpecialtyAndLocation(data, DateTime.Now, "Northside", null, "Consulting");
				SetupForSpecialtyAndLocation(data, DateTime.Now, "Patient First", null, "Consulting");
				SetupForSpecialtyAndLocation(data, DateTime.Now, "Norfolk Free Clinic", null, "Consulting");

				//accepting
				SetupForSpecialtyAndLocation(data, DateTime.Now, "Twin Oaks", "North Building", "Accepting");
				SetupForSpecialtyAndLocation(data, DateTime.Now, "Twin Oaks", "South Building", "Accepting");
				SetupForSpecialtyAndLocation(data, DateTime.Now, "County General", "Hospital", "Accepting");
				SetupForSpecialtyAndLocation(data, DateTime.Now, "County General", "ER", "Accepting");
				SetupForSpecialtyAndLocation(data, DateTime.Now, "Northside", null, "Accepting");
				SetupForSpecialtyAndLocation(data, DateTime.Now, "Patient First", null, "Accepting");
				SetupForSpecialtyAndLocation(data, DateTime.Now, "Norfolk Free Clinic", null, "Accepting");
			}

			return data.ToArray();
		}

		/// <summary>
		/// Appends thirteen records, one per service, all sharing the given location, sub-location
		/// (null for sites without one), role and start date. Shift lengths are 360, 1440 or 2880
		/// minutes, that is 6, 24 or 48 hours.
		/// </summary>
		private void SetupForSpecialtyAndLocation(List<ScheduleData> data, DateTime startDate, string location, string subLocation, string role = "Admitting")
		{
			ScheduleData newData = SetupData(startDate, 1440);
			newData.Location = location;
			newData.SubLocation = subLocation;
			newData.Role = role;
			// Service is assigned on a fresh record whose Specialty is null, so Specialty takes
			// the same text.
			newData.Service = "Cardology";
			data.Add(newData);

			newData = SetupData(startDate, 360);
			newData.Location = location;
			newData.SubLocation = subLocation;
			newData.Role = role;
			// Every service name except the first ends in one or more U+200E characters, so none
			// of them equals the same word without those characters when compared or grouped.
			newData.Service = "Dermatology\u200E";
			data.Add(newData);

			newData = SetupData(startDate, 1440);
			newData.Location = location;
			newData.SubLocation = subLocation;
			newData.Role = role;
			newData.Service = "Neurology\u200E\u200E";
			data.Add(newData);

			newData = SetupData(startDate, 2880);
			newData.Location = location;
			newData.SubLocation = subLocation;
			newData.Role = role;
			newData.Service = "Surgery\u200E\u200E";
			data.Add(newData);

			newData = SetupData(startDate, 360);
			newData.Location = location;
			newData.SubLocation = subLocation;
			newData.Role = role;
			newData.Service = "Toxicology\u200E\u200E\u200E";
			data.Add(newData);

			newData = SetupData(startDate, 360);
			newData.Location = location;
			newData.SubLocation = subLocation;
			newData.Role = role;
			newData.Service = "Pediatrics\u200E\u200E\u200E";
			data.Add(newData);

			newData = SetupData(startDate, 360);
			newData.Location = location;
			newData.SubLocation = subLocation;
			newData.Role = role;
			newData.Service = "Podiatry\u200E\u200E\u200E";
			data.Add(newData);

			newData = SetupData(startDate, 2880);
			newData.Location = location;
			newData.SubLocation = subLocation;
			newData.Role = role;
			newData.Service = "Obstetrics\u200E\u200E\u200E";
			data.Add(newData);

			newData = SetupData(startDate, 360);
			newData.Location = location;
			newData.SubLocation = subLocation;
			newData.Role = role;
			newData.Service = "Geriatrics\u200E\u200E\u200E";
			data.Add(newData);

			newData = SetupData(startDate, 360);
			newData.Location = location;
			newData.SubLocation = subLocation;
			newData.Role = role;
			newData.Service = "Endocrinology\u200E\u200E\u200E";
			data.Add(newData);

			newData = SetupData(startDate, 360);
			newData.Location = location;
			newData.SubLocation = subLocation;
			newData.Role = role;
			newData.Service = "Radiology\u200E\u200E\u200E\u200E";
			data.Add(newData);

			newData = SetupData(startDate, 360);
			newData.Location = location;
			newData.SubLocation = subLocation;
			newData.Role = role;
			newData.Service = "Otolaryngology\u200E\u200E\u200E";
			data.Add(newData);

			newData = SetupData(startDate, 360);
			newData.Location = location;
			newData.SubLocation = subLocation;
			newData.Role = role;
			newData.Service = "Epileptologist\u200E\u200E\u200E";
			data.Add(newData);
		}
		public override bool FlattenRelatedObjects => false;

		/// <summary>
		/// Builds one record that ends shiftLength minutes after when. For when at 08:00 and a
		/// length of 360, the end is 14:00 the same day and ShiftLength reads back 360.
		/// </summary>
		public ScheduleData SetupData(DateTime when, int shiftLength)
		{
			ScheduleData data = new ScheduleData();
			data.ScheduleDate = when;
			data.ScheduleEndDate = when.AddMinutes(shiftLength);

			string lastName = DataGenerator.GetRandom(DataGenerator.agentLastNames, r);
			string firstName = DataGenerator.GetRandom(DataGenerator.agentFirstNames, r);

			// The first name comes before the last name in the address but after it in
			// ProviderName, for example "Smith, A".
			data.ProviderEmailAddress = firstName + "." + lastName + "@gmail.com";
			// Random.Next excludes its upper bound, so the three parts range over 200–998, 200–998
			// and 2000–9998, joined by dots.
			data.ProviderPhoneNumber = r.Next(200, 999) + "." + r.Next(200, 999) + "." + r.Next(2000, 9999);
			data.ProviderName = lastName + ", " + firstName;
			return data;
		}

		public ICalendarProvider[] GetCalendarProviders()
		{
			return new[]
			{
				new CalendarProvider
				{
					FieldName = nameof(ScheduleData.ScheduleDate),
				},
				new CalendarProvider
				{
					FieldName = nameof(ScheduleData.ScheduleEndDate),
				},
			};
		}
	}

	/// <summary>
	/// Holds one shift. The parameterised constructor writes the fields directly, so unlike the
	/// Service setter it does not copy service into a null specialty.
	/// </summary>
	public class ScheduleData
	{
		public ScheduleData()
		{
		}

		public ScheduleData(string providerName, string location, string subLocation, string service, string specialty, string role, DateTime scheduleDate, DateTime scheduleEndDate, string providerPhoneNumber, string providerEmailAddress)
		{
			this.providerName = providerName;
			this.location = location;
			this.subLocation = subLocation;
			this.service = service;
			this.specialty = specialty;
			this.role = role;
			this.scheduleDate = scheduleDate;
			this.scheduleEndDate = scheduleEndDate;
			this.providerPhoneNumber = providerPhoneNumber;
			this.providerEmailAddress = providerEmailAddress;
		}

		private string providerName;
		private string location;
		private string subLocation;
		private string service;
		private string specialty;
		private string role;
		private DateTime scheduleDate;
		private DateTime scheduleEndDate;
		private string providerPhoneNumber;
		private string providerEmailAddress;

		public string ProviderName { get => providerName; set => providerName = value; }
		public string Location { get => location; set => location = value; }
		public string SubLocation { get => subLocation; set => subLocation = value; }
		/// <summary>
		/// Setting Service fills Specialty only while Specialty is null. Once Specialty is set,
		/// later Service changes leave it unchanged, unless Specialty is reset to null first.
		/// </summary>
		public string Service
		{
			get => service;
			set
			{
				service = value;
				if (specialty == null) specialty = service;
			}
		}
		public string Specialty { get => specialty; set => specialty = value; }
		public string Role { get => role; set => role = value; }
		public DateTime ScheduleDate { get => scheduleDate; set => scheduleDate = value; }
		public DateTime ScheduleEndDate { get => scheduleEndDate; set => scheduleEndDate = value; }

		/// <summary>
		/// These are read-only aliases of the schedule dates. Their setters discard the value, so
		/// only ScheduleDate and ScheduleEndDate change them.
		/// </summary>
		public DateTime StartTime { get => scheduleDate; set { } }
		public DateTime EndTime { get => scheduleEndDate; set { } }
		/// <summary>
		/// Gives the whole minutes between start and end, truncated toward zero by the cast: 90.5
		/// minutes gives 90, and an end before the start gives a negative value.
		/// </summary>
		public int ShiftLength { get => (int)this.ScheduleEndDate.Subtract(this.ScheduleDate).TotalMinutes; set { } }

		public string ProviderPhoneNumber { get => providerPhoneNumber; set => providerPhoneNumber = value; }
		public string ProviderEmailAddress { get => providerEmailAddress; set => providerEmailAddress = value; }
	}

	class DataGenerator
	{
		static Random r = new Random();
		public static string[] diagnosis = new string[] { "Heart", "Accident", "Surgery", "Other" };
		private static string[] services = new string[] { "OB", "Med Surg", "General Med", "Internal", "Cardiology", "Pediactric", "Radiology" };
		public static string[] agentLastNames = new string[] { "Smith", "Jones", "Robertson", "Bell", "Carlson", "Allen", "Russel", "Jordon", "Gardner", "Hammond", "Davidson", "Emmonds", "Franks", "James", "Killington", "Osmond" };
		public static string[] agentFirstNames = new string[] { "A", "C", "L", "Z", "B", "M", "N", "O" };
		private static string[] transferTypeNames = new string[] { "Referral", "Emergency", "Other" };

		/// <summary>
		/// Picks a random element: Next(1, Length + 1) yields 1 to Length, and subtracting 1 maps
		/// that to a 0-based index, for example 0 to 7 for the eight first names. An empty array
		/// makes Next return 1, so the index is 0 and the lookup throws IndexOutOfRangeException.
		/// </summary>
		public static string GetRandom(string[] values, Random r)
		{
			int index = r.Next(1, values.Length + 1);
			int adjustedIndex = index - 1;
			string val = values[adjustedIndex];

			return val;
		}
	}
}
