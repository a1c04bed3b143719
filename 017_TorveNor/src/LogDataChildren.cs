/*
 * Plain container for one log entry's display data: message, category, level, location and
 * exception text, all kept as strings, plus an integer index. It has no logic of its own. Fields
 * stay null, and the index zero, until they are set.
 */
namespace TorveNor
{
    public class LogDataChildren
    {
        private string message;
        public string Message
        {
            get { return message; }
            set { message = value; }
        }

        private string category;
        public string Category
        {
            get { return category; }
            set { category = value; }
        }

        private string level;
        public string Level
        {
            get { return level; }
            set { level = value; }
        }

        private string location;
        public string Location
        {
            get { return location; }
            set { location = value; }
        }

        private string exception;
        public string Exception
        {
            get { return exception; }
            set { exception = value; }
        }

        private int index;
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
    }
}
