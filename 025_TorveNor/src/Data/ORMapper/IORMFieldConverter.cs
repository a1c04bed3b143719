/*
 * IORMFieldConverter ties a field to its SQL type, parameter setup, condition operations and value
 * conversion; IRangingConverter exposes minimum and maximum values and tests a value via
 * IsValueRanging.
 */
using System.Data;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Data.ORMapper
{
	public interface IORMFieldConverter
	{
		void SetupParameterType(IDataParameter parameter);

		string GetSqlDataType();
		bool CanBeUsedInQuery();

		IFieldConditionOperations GetFieldOperations();
		object ConvertParameterValue(object currentValue);
	}

	public interface IRangingConverter
	{
		bool IsValueRanging(object value);

		object GetMaxValue();
		object GetMinValue();
	}
}
