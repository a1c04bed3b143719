using TorveNor.Design.Flow;
using UTTypes;

namespace UTDataTypes2
{
    /// <summary>
    /// This contains all of the unit test steps for test project #2.
    /// </summary>
    /// <remarks>
    /// This type is decorated with the AutoRegisterMethodsOnClass to tell
    /// Decisions that the public methods should be automatically 
    /// added to Decisions.  The parameter within this attribute causes the
    /// methods to be added to the folder specified psth as an array of strings.
    /// Below, we are putting all of the test project #2 steps within a folder
    /// called UnitTests in a subfolder called Two.
    /// </remarks>
    [AutoRegisterMethodsOnClass(true, "UnitTests", "Two")]
    public class DTSteps
    {
        /// <summary>
        /// Create and instance of the Person type and return it.
        /// </summary>
        /// <returns>
        /// A UTTypes.Person instance.
        /// </returns>
        public Person GetPerson2()
        {
            // Age and Name are left unset, so the serialized person carries Age 0 and a null Name;
            // State is likewise null on this address while City and Zip are filled.
            return new Person()
            {
                Address = new Address()
                {
                    City = "a",
                    Zip = "b"
                },
                Children = new Child[]
                {
                    new Child()
                    {
                        // Each child gets its own empty Address rather than a shared one or null,
                        // so consumers can read child address fields without a null check; all
                        // four children are identical.
                        Address = new Address(),
                        Name="aa"
                    },
                    new Child()
                    {
                        Address = new Address(),
                        Name="aa"
                    },
                    new Child()
                    {
                        Address = new Address(),
                        Name="aa"
                    },
                    new Child()
                    {
                        Address = new Address(),
                        Name="aa"
                    }
                }
            };
        }

        /// <summary>
        /// This accepts a Person instance and doesn't return a value.
        /// </summary>
        /// <param name="person">An instance of Person</param>
        /// <returns>
        /// Nothing.
        /// </returns>
        public void KillPerson2(Person person)
        {
        }

        /// <summary>
        /// Return a new Family2.
        /// </summary>
        /// <returns>
        /// UTTypes.Family2 instance.
        /// </returns>
        public Family2 GetFamily()
        {
            // The head of family is built fresh by GetPerson2 on every call, so two families
            // returned from separate calls never share a Person instance.
            Family2 newFamily = new Family2()
            {
                HeadOfFamily = GetPerson2()
            };

            // The returned family always has a non-null head with four children.
            return newFamily;
        }
    }
}
