/*
 * Serializable match kinds; all but Exists, DoesNotExist and EqualsToOtherField have a builder on
 * IFieldConditionOperations.
 */
using System;

namespace TorveNor.Data.ORMapper
{
	[Serializable]
	public enum QueryMatchType
	{
		Equals,
		EqualsWithoutCase,
		Contains,
		ContainsWithoutCase,
		DoesNotEqual,
		GreaterThanOrEqualTo,
		LessThanOrEqualTo,
		GreaterThan,
		LessThan,
		Exists,
		DoesNotExist,
		IsNotNull,
		IsNull,
		EqualsToOtherField,
		StartsWith,
		EndsWith,
		DoesNotContain,
		DoesNotEndWith,
		DoesNotStartWith,
	}
}
