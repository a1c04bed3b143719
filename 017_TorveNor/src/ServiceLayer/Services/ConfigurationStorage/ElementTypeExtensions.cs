/*
 * Maps each ElementType to facts about it: whether its enum field carries
 * BasicElementTypeAttribute, its default designer behavior type, and the icon and description
 * taken from that behavior. GetIcon and GetDescription both start from GetDefaultBehaviorType.
 * When it yields an IDesignerBehavior type, they ask the behavior. Otherwise Page gets its own
 * fixed icon and text, and any other type falls back to a default image or an empty string. The
 * marker attribute holds no data; only its presence on an enum field counts.
 */
namespace TorveNor.ServiceLayer.Services.ConfigurationStorage;

using System;
using Design.Flow;
using Design.Form;
using Design.Form.ComponentData.Composite.Behaviour;
using ServiceLayer.Services.Image;
using ServiceLayer.Utilities;
using TorveNor.ComponentData;
using TorveNor.Design.Flow.DiagramTile;
using TorveNor.Design.Flow.RuleChaining;
using TorveNor.Design.Flow.RuleTable;
using TorveNor.Design.Report;
using TorveNor.Design.Text;
using TorveNor.ServiceLayer.Agent;

#region BasicElementType Attribute
/// <summary>
/// Restricted to fields so it can mark ElementType enum members, which IsBasicElementType reads by
/// reflection.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class BasicElementTypeAttribute : Attribute
{
}

public static class ElementTypeExtensions
{
    public static bool IsBasicElementType(this ElementType elType)
    {
        try
        {
            // Looks up the enum member by its name and checks for the attribute without
            // inheritance. A value with no named member, such as a cast integer, makes GetMember
            // return an empty array, so indexing it throws and the catch returns false.
            return typeof(ElementType).GetMember(elType.ToString())[0].GetCustomAttributes(typeof(BasicElementTypeAttribute), false).Length > 0;
        }
        catch (Exception ex)
        {
            // The failure is logged at Info level and not rethrown, so callers only see false.
            new Log(typeof(ElementTypeExtensions)).Info(ex, "In 'IsBasicElementType'");
            return false;
        }
    }

    /// <summary>
    /// Returns null for every type not listed, including Page; GetIcon and GetDescription rely on
    /// that null to reach their fallbacks.
    /// </summary>
    public static Type GetDefaultBehaviorType(this ElementType elementType)
    {
        switch (elementType)
        {
            case ElementType.Flow:
                return typeof(DefaultFlowBehavior);
            case ElementType.AgentFlow:
                return typeof(AgentFlowBehavior);
            case ElementType.DiagramTile:
                return typeof(DiagramTileFlowBehavior);
            case ElementType.Rule:
                return typeof(DefaultRuleBehavior);
            case ElementType.TruthTable:
                return typeof(DefaultTruthTableBehaviour);
            case ElementType.RuleTable:
                return typeof(RuleTableBehavior);
            case ElementType.Form:
                return typeof(ComponentData.DefaultFormBehavior);
            case ElementType.EndForm:
                return typeof(EndFormBehavior);
            case ElementType.FormBackground:
                return typeof(FormBackgroundBehavior);
            case ElementType.UserControl:
                return typeof(UserDefinedFormBehavior);
            case ElementType.UserControlRepeater:
                return typeof(DataRepeaterFormBehavior);
            case ElementType.SimpleForm:
                return typeof(CompositeControlsFormBehavior);
            case ElementType.MatrixRule:
                return typeof(DefaultMatrixRuleBehavior);
            case ElementType.SimpleFlow:
                return typeof(SimpleFlow);
            case ElementType.TextMerge:
                return typeof(DefaultTextMergeBehavior);
            case ElementType.RuleChain:
                return typeof(RuleChainingFlowBehavior);
            case ElementType.Report:
                return typeof(DefaultReportBehavior);
            case ElementType.SimpleFormRepeater:
                return typeof(CompositeFormRepeaterFormBehaviour);
            default:
                return null;
        }
    }

    public static ImageInfo GetIcon(this ElementType elementType)
    {
        Type underlyingBehaviorType = elementType.GetDefaultBehaviorType();
        // A type that does not implement IDesignerBehavior is treated like an unmapped one and
        // falls through to the Page check and then the default image.
        if (underlyingBehaviorType != null && typeof(IDesignerBehavior).IsAssignableFrom(underlyingBehaviorType))
        {
            return ElementRegistrationUtils.GetBehaviorIcon(underlyingBehaviorType);
        }
        if (elementType == ElementType.Page)
        {
            return PlatformEntityImageProvision.GetEntityIcon("form-page");
        }
        return PlatformEntityImageProvision.GetDefaultEntityImage();
    }

    public static string GetDescription(this ElementType elementType)
    {
        Type underlyingBehaviorType = elementType.GetDefaultBehaviorType();
        if (underlyingBehaviorType != null && typeof(IDesignerBehavior).IsAssignableFrom(underlyingBehaviorType))
        {
            // Builds a fresh instance with the parameterless constructor on each call just to read
            // its description; an exception from Activator is not caught here.
            var behaviorInstance = (IDesignerBehavior)Activator.CreateInstance(underlyingBehaviorType);
            return behaviorInstance.GetDescription();
        }
        if (elementType == ElementType.Page)
        {
            return "Create data rich visualizations that your users can analyze data and action on.";
        }
        // Unmapped types other than Page get an empty string, not null.
        return "";
    }
}
#endregion
