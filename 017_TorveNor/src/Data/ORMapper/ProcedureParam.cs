using System;
namespace TorveNor.Data.ORMapper
{
	using System.Data;
	using TorveNor;
	using TorveNor.Design.Flow.Mapping;
	using System.Runtime.Serialization;
    using TorveNor.Data.ORMapper.DatabaseDrivers;

    ///<summary>Represents a single database parameter attached to a proc call or dynamic sql call</summary>
	[DataContract]
	public class ProcedureParam : CommandParam 
	{
		/// <summary>
		/// Defaults to Input, so a parameter whose direction is never set behaves as a plain input
		/// parameter.
		/// </summary>
		private ParameterDirection direction = ParameterDirection.Input;
		
		public ProcedureParam(string name, object value):base(name,value)
		{
			
		}
		public ProcedureParam(string name, object value, Type type):base(name,value,type)
		{
		
		}
		public ProcedureParam(string name, object value, DecisionsType decType):base(name,value,decType)
		{
		
		}
		public ProcedureParam(string name, object value, IORMFieldConverter converter):base(name,value,converter)
		{
		
		}
		///<summary>Flags whether this parameter is used for input ot output or both</summary>
        [DataMember]
		public ParameterDirection Direction
		{
			get
			{
				return this.direction;
			}
			set
			{
				this.direction = value;
			}
		}
		
		/// <summary>
		/// The base call adds the parameter first; the direction can only be applied after it
		/// exists on the command.
		/// </summary>
		public override void AddToCommand(IDbCommand command, IORMDatabaseInterface driver)
		{
			base.AddToCommand(command,driver);
			//now we also have to set the direction
			foreach(IDataParameter p in command.Parameters)
			{
				// Matches on the driver's safe field name, compared case-insensitively, because
				// that is the name the parameter was added under rather than the raw Name.
				if(p.ParameterName.Equals(driver.GetSafeFieldName(this.Name,this.IsQuoted),StringComparison.OrdinalIgnoreCase))
				{
					p.Direction = this.Direction;
				}

			}

		}

	}	
}
