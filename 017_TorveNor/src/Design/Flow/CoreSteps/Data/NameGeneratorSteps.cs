/*
 * Exposes name-generation calls as flow steps in the Data/Generator category, each delegating to
 * NameGenerator. The full-name step makes two separate calls, one for a first name and one for a
 * surname, and joins them with one space.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.CoreSteps.Data
{
    [AutoRegisterMethodsOnClass(true, "Data", "Generator"), 
    ShapeImageAndColorProvider(null, "flow step images|string.svg")]
    public class NameGeneratorSteps
    {
        public string GenerateRandomFirstName()
        {
            return NameGenerator.GetFirstName();
        }
        
        public string GenerateRandomMaleFirstName()
        {
            return NameGenerator.GetMaleFirstName();
        }

        public string GenerateRandomFemaleFirstName()
        {
            return NameGenerator.GetFemaleFirstName();
        }

        public string GenerateRandomSurnameName()
        {
            return NameGenerator.GetSurname();
        }

        public string GenerateRandomFullName()
        {
            return $"{NameGenerator.GetFirstName()} {NameGenerator.GetSurname()}";
        }
    }
}
