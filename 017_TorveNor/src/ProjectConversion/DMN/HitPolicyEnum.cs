/*
 * DMN decision table hit policies, from Unique through OutputOrder.
 */
#nullable enable
namespace TorveNor.ProjectConversion.DMN
{
  public enum HitPolicyEnum
  {
    Unique,

    First,

    Priority,

    Any,

    Collect,

    RuleOrder,

    OutputOrder,
  }
}
