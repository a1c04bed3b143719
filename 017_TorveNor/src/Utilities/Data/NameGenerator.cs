/*
 * Draws names at random from three fixed lists of thirty entries each. Each thread uses its own
 * Random, created the first time that thread asks for it, so concurrent callers never share one
 * generator.
 */
using System;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Picks random first names and surnames, e.g. for test or sample data. Every call draws
    /// anew, so two calls may return the same name.
    /// </summary>
    public static class NameGenerator
    {
        private static readonly string[] maleFirstNames =
        {
            "James", "John", "Robert", "Michael", "William", "David", "Richard", "Joseph", "Thomas", "Charles",
            "Christopher", "Daniel", "Matthew", "Anthony", "Mark", "Donald", "Steven", "Paul", "Andrew", "Joshua",
            "Kenneth", "Kevin", "Brian", "George", "Edward", "Ronald", "Timothy", "Jason", "Jeffrey", "Ryan"
        };

        private static readonly string[] femaleFirstNames =
        {
            "Mary", "Patricia", "Jennifer", "Linda", "Elizabeth", "Barbara", "Susan", "Jessica", "Sarah", "Karen",
            "Nancy", "Lisa", "Betty", "Margaret", "Sandra", "Ashley", "Kimberly", "Emily", "Donna", "Michelle",
            "Dorothy", "Carol", "Amanda", "Melissa", "Deborah", "Stephanie", "Rebecca", "Laura", "Sharon", "Cynthia"
        };

        private static readonly string[] surnames =
        {
            "Smith", "Johnson", "Williams", "Brown", "Jones", "Garcia", "Miller", "Davis", "Rodriguez", "Martinez",
            "Hernandez", "Lopez", "Gonzalez", "Wilson", "Anderson", "Thomas", "Taylor", "Moore", "Jackson", "Martin",
            "Lee", "Perez", "Thompson", "White", "Harris", "Sanchez", "Clark", "Ramirez", "Lewis", "Robinson"
        };

        /// <summary>
        /// ThreadStatic gives each thread its own copy of the field, and that copy starts as null
        /// on every thread. For that reason the getter below creates the Random lazily instead of
        /// using a field initializer.
        /// </summary>
        [ThreadStatic]
        private static Random random;

        private static Random Random
        {
            get
            {
                if (random == null)
                {
                    // Seeded from the hash of a new Guid, so each thread gets its own sequence.
                    random = new Random(Guid.NewGuid().GetHashCode());
                }
                return random;
            }
        }

        private static string Pick(string[] names)
        {
            // Next(n) returns a value from 0 to n-1, so any entry can be picked. With 30 names,
            // each has a 1 in 30 chance.
            return names[Random.Next(names.Length)];
        }

        /// <summary>
        /// A male or female first name, each half of the time.
        /// </summary>
        public static string GetFirstName()
        {
            // Next(2) returns 0 or 1, and 0 picks the male list.
            return Pick(Random.Next(2) == 0 ? maleFirstNames : femaleFirstNames);
        }

        public static string GetMaleFirstName()
        {
            return Pick(maleFirstNames);
        }

        public static string GetFemaleFirstName()
        {
            return Pick(femaleFirstNames);
        }

        public static string GetSurname()
        {
            return Pick(surnames);
        }
    }
}
