using System;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    /// <summary>
    /// This class holds the type matching of a database structure to an actual C# type.
    /// Each database should have static list of these mathcing and it will map the ORM
    /// framework to how the type should be represented in the database.
    /// </summary>
    public class TypeMatching<T>: ITypeMatching
    {
        private Type objectType;
        private string dataBaseType;
        private Log log = new Log("ORM");

        private T dbType;

        /// <summary>
        /// Unlike the other constructors this one checks no argument and leaves DataBaseType null.
        /// </summary>
        public TypeMatching(Type objType, T sqlType)
        {
            this.dbType = sqlType;
            this.objectType = objType;
        }

        public TypeMatching(string dbType, Type objType)
        {
            if (String.IsNullOrEmpty(dbType))
                throw new ArgumentNullException("dbType");
            if (objType == null)
                throw new ArgumentNullException("objType");

            this.dataBaseType = dbType;
            this.objectType = objType;
        }
    
        /// <summary>
        /// Requires a non-null database type name and object type, via the chained constructor, and
        /// a non-null sqlType.
        /// </summary>
        public TypeMatching(string dbType, Type objectType, T sqlType) : this (dbType, objectType)
        {          
            if (sqlType == null)
                throw new ArgumentNullException("sqlType");

            this.dbType = sqlType;
        }

        public T DBType { get { return this.dbType; } }
        public string DataBaseType { get { return this.dataBaseType; } }
        public Type ObjectType { get { return this.objectType; } }
    }
}
