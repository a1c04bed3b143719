/*
 * Adds a parameter list to a procedure description, with a parameter comparison layered on top of
 * the base name equality.
 */
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Utilities;

namespace TorveNor.Data.DataTypes
{
    [DataContract]
    public class DBFullProcedureInfo : DBProcedureInfo
    {
        public DBFullProcedureInfo() { }

        /// <summary>
        /// This constructor leaves SpecificName null; the five-argument constructor also sets it.
        /// </summary>
        public DBFullProcedureInfo(string databaseName, string schemaName, string procedureName, DBParameterInfo[] procParams)
            : base(databaseName, schemaName, procedureName)
        {
            Parameters = procParams;
        }
        
        public DBFullProcedureInfo(string databaseName, string schemaName, string procedureName, string specificName, DBParameterInfo[] procParams)
            : base(databaseName, schemaName, procedureName)
        {
            SpecificName = specificName;
            Parameters = procParams;
        }

        private DBParameterInfo[] parameters;

        [DataMember]
        public DBParameterInfo[] Parameters
        {
            get { return parameters; }
            set { parameters = value; }
        }

        /// <summary>
        /// Succeeds when every parameter of this instance is found in the other's array, stopping
        /// at the first one that is missing. Parameters that exist only on the other side are not
        /// looked for.
        /// </summary>
        protected bool Equals(DBFullProcedureInfo obj)
        {
            var paramsEq = true;
            foreach (var p in parameters)
            {
                if (!obj.Parameters.Contains(p))
                {
                    paramsEq = false;
                    break;
                }
            }
            return base.Equals(obj) && paramsEq;
        }

        public override int GetHashCode()
        {
            unchecked {
                var hashCode = base.GetHashCode();
                // The parameter array adds its default reference-based hash, not a hash built from
                // its items.
                hashCode = (hashCode*397) ^ (Parameters != null ? Parameters.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
    
}
