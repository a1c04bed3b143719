using System;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Shows a custom permission under the label configured for it in CustomPermissionsSetting,
    /// or under its property name when it has none.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class CustomPermissionPropertyClassificationAttribute : PropertyClassificationAttribute
    {
        public CustomPermissionPropertyClassificationAttribute(string[] node, string customPermissionPropertyName, int order)
            : base(node, customPermissionPropertyName, order)
        {
        }

        public override string OverridePropertyName
        {
            get { return CustomPermissionsSetting.GetSettingByPropertyName(base.OverridePropertyName, base.OverridePropertyName); }
        }
    }
}
