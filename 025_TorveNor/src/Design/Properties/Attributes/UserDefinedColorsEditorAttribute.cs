/*
 * Lets a DataPair[] of named colors be edited as an array of UserDefinedColorsEditorFacade rows
 * through the link-array editor. TypeOverride, UseOverridenType and the TypeName entry from
 * GetEditorData point the editor at the facade type. Convert translates values between the stored
 * pair array and the facade array in either direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class UserDefinedColorsEditorAttribute : LinkArrayEditorAttribute, IRuntimeSelectablePropertyEditor, TorveNor.Design.Properties.Attributes.Internal.IUseOverridenType
    {
        private Log log = new Log(typeof(UserDefinedColorsEditorAttribute));
        public override Type TypeOverride
        {
            get
            {
                return typeof(UserDefinedColorsEditorFacade);
            }
        }

        public bool UseOverridenType
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Chooses the direction by the value's exact runtime type; null and any other type,
        /// including arrays of a derived element type, are returned unchanged.
        /// </summary>
        public override object Convert(Type targetType, object value)
        {
            if (value != null)
            {
                if (value.GetType().Equals(typeof(DataPair[])))
                {
                    DataPair[] dataPairs = value as DataPair[];
                    // Name is copied and OutputValue is cast to DesignerColor, so a pair whose
                    // OutputValue is a non-null object of another type makes the conversion throw.
                    IEnumerable<UserDefinedColorsEditorFacade> userDefinedColors = dataPairs.Select
                        (
                            (DataPair s) => 
                            new UserDefinedColorsEditorFacade() {Name = s.Name, Color = (DesignerColor)s.OutputValue }
                        );
                    return userDefinedColors.ToArray();
                }
                else if (value.GetType().Equals(typeof(UserDefinedColorsEditorFacade[])))
                {
                    UserDefinedColorsEditorFacade[] udColors = value as UserDefinedColorsEditorFacade[];

                    // The reverse map stores Color as OutputValue, so a pair converted out and
                    // back keeps its name and color.
                    IEnumerable<DataPair> dataPairs = udColors.Select
                        (
                        (UserDefinedColorsEditorFacade s) =>
                        new DataPair() { Name = s.Name, OutputValue = s.Color }
                        );

                    return dataPairs.ToArray();
                }
            }

            return value;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> returnValue = base.GetEditorData(target, member);
            try
            {
                // TypeName is set only when member and its MemberType are present; exceptions are
                // logged and the base data is still returned.
                if (member != null && member.MemberType != null)
                {
                    returnValue["TypeName"] = typeof(UserDefinedColorsEditorFacade).FullName;
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }
            return returnValue;
        }

        public Type[] GetForTypes()
        {
            return new Type[] { typeof(DataPair[]) };
        }
    }
}
