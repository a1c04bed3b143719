/*
 * Aggregations for a DMN collect hit policy: list, sum, min, max and count.
 */
using System.Collections.Generic;

#nullable enable
namespace TorveNor.ProjectConversion.DMN
{
  public enum CollectHitPolicyAggregationEnum
  {
    List,

    Sum,

    Min,

    Max,

    Count,
  }
  }
