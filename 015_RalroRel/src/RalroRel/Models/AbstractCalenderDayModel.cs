/*
 * Base for calendar day models that gives each day a letter from a repeating cycle of seven, based
 * on its sequence number.
 */
namespace RalroRel.Models
{
    public abstract class AbstractCalenderDayModel
    {
        protected AbstractCalenderDayModel(int sequenceNo)
        {
            this.BlockCharacter = GetBlockChar(sequenceNo);
        }

        public string BlockCharacter { get; private set; }

        public static string GetBlockChar(int sequenceNo)
        {
            // The modulo wraps the sequence into 0 to 6: 9 % 7 is 2, giving "c". In C# a negative
            // number keeps its sign, so -1 % 7 is -1, which falls to default and returns null.
            sequenceNo = sequenceNo % 7;
            switch (sequenceNo)
            {
                case 0:
                    return "a";

                case 1:
                    return "b";

                case 2:
                    return "c";

                case 3:
                    return "d";

                case 4:
                    return "e";

                case 5:
                    return "f";

                case 6:
                    return "g";

                default:
                    return null;
            }
        }
    }
}
