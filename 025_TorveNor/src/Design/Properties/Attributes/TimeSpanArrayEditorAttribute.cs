/*
 * Lets a TimeSpan[] property be edited as an array of TimeSpanArrayEditorFacade objects through
 * the link-array editor. TypeOverride, UseOverridenType and the TypeName entry in GetEditorData
 * all point the editor at the facade type, while Convert maps values in both directions between
 * the two array types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Properties.Attributes
{
    public class TimeSpanArrayEditorAttribute : LinkArrayEditorAttribute, IRuntimeSelectablePropertyEditor, TorveNor.Design.Properties.Attributes.Internal.IUseOverridenType
    {
        private Log log = new Log(typeof(TimeSpanArrayEditorAttribute));
        public override Type TypeOverride
        {
            get
            {

                return typeof(TimeSpanArrayEditorFacade);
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
        /// The direction is picked by the value's exact runtime type: TimeSpan[] becomes facades, a
        /// facade array becomes TimeSpan[], and null or any other type is returned unchanged. For
        /// example, [00:05:00, 01:00:00] gives two facades holding those spans in the same order.
        /// </summary>
        public override object Convert(Type targetType, object value)
        {

            if(value != null)
            {
                if (value.GetType().Equals(typeof(TimeSpan[])))
                {

                    TimeSpan[] timeSpans = value as TimeSpan[];

                    IEnumerable<TimeSpanArrayEditorFacade> timeSpanEditorFacade = timeSpans.Select(t => new TimeSpanArrayEditorFacade {TimeSpanValue = t});

                    return timeSpanEditorFacade.ToArray();

                }
                else if(value.GetType().Equals(typeof(TimeSpanArrayEditorFacade[])))
                {

                    TimeSpanArrayEditorFacade[] timeSpanArrayEditorFacade = value as TimeSpanArrayEditorFacade[];

                    IEnumerable<TimeSpan> timeSpans = timeSpanArrayEditorFacade.Select(t => t.TimeSpanValue);

                    return timeSpans.ToArray();

                }
            }

            return value;

        }



        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> returnValue = base.GetEditorData(target, member);

            try
            {

                // TypeName is added only when member and its MemberType are set; any exception is
                // logged and the base data is returned as built so far.
                if (member != null && member.MemberType != null)
                {
                    returnValue["TypeName"] = typeof(TimeSpanArrayEditorFacade).FullName;
                }
            
            }
            catch(Exception e)
            {
                log.Error(e);
            }

            return returnValue;
        }

        public Type[] GetForTypes()
        {
            return new Type[] { typeof(TimeSpan[]) };
        }
    }
}
