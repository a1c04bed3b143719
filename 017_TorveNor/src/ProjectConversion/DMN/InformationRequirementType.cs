/*
 * Whether a DMN information requirement refers to a decision or an input.
 */
#nullable enable
namespace TorveNor.ProjectConversion.DMN
{
  public enum InformationRequirementType
  {
    Decision,
    Input
  }
  }
