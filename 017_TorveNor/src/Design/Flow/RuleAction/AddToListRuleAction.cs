/*
 * Appends one item to a list held in rule data. When no sub-path is given, it offers only list
 * data descriptions as targets. It applies only to rules that have at least one list input. It
 * builds the new value by copying the old array into an array one slot longer and putting the new
 * item in the last slot. The value the user supplies is described by a type taken from the anchor
 * data's type through GetInnerType.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.RuleAction.Actions;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.RuleAction
{
    [Writable]
    public class AddToListRuleAction : BaseChangeMappingRuleAction
    {
        public override string Title
        {
            get { return "Add To List"; }
        }

        public override string GetName(IRule rule)
        {
            // Until anchor data is picked, a placeholder is shown in place of a name built from
            // the data path.
            if (this.AnchorData == null)
            {
                return "[pick data]";
            }

            return this.DataPath + " Add Item";
        }

        public override DataDescription[] GetDataDescriptionsToChange(IRule rule, string path)
        {
            // Only a top-level request (null or empty path) returns targets, and those are
            // filtered to lists. Any nested path returns none, so items are never added below the
            // top level.
            if (string.IsNullOrEmpty(path))
            {
                return base.GetDataDescriptionsToChange(rule, path)
                    .Where(dd => dd.IsList)
                    .ToArray();
            }

            return new DataDescription[0];
        }

        public override bool Applies(IRule rule)
        {
            DataDescription[] all = rule.GetAllInputData();
            if (all == null)
            {
                return false;
            }

            // Null entries are skipped, and a single list input is enough for the action to apply.
            return all.Any(i => i != null && i.IsList);
        }

        public override object ProcessValue(object oldValue, object newValue)
        {
            // oldValue must be a non-null array. For example, an old array of 3 elements gives a
            // new array of length 4: indexes 0 to 2 are copied and newValue is stored at index 3.
            var array = (Array) oldValue;
            var newArray = Array.CreateInstance(this.ValueData.Type.GetNativeType(), array.Length + 1);
            Array.Copy(array, newArray, array.Length);
            newArray.SetValue(newValue, newArray.Length - 1);

            return newArray;
        }

        public override DataDescription CreateValueDataDescription()
        {
            // The item's type comes from GetInnerType applied to the anchor data's native type.
            return new DataDescription(AnchorData.Type.GetNativeType().GetInnerType(), "New Item");
        }
    }
}
