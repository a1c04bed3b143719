/*
 * Adapts FormControlData to one part of a control that exposes parts through ISupportParts. The
 * base type is given the component name up to its first underscore, which locates the owning
 * control, while the full name is kept to address the part. Visibility, enabling and
 * disable-and-hide requests change the part and push a matching client event; other names fall
 * back to the base behavior.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Forms;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.ClientEvents;
using Welnotec.Designers.Forms.Containers;

namespace TorveNor.ComponentData
{
    public class SupportPartsControlData : FormControlData
    {
        private string orignalComponentName;

        public SupportPartsControlData() : base() { }
        /// <summary>
        /// For componentName Grid_Header the base gets Grid and orignalComponentName keeps
        /// Grid_Header; a name without an underscore is passed whole.
        /// </summary>
        public SupportPartsControlData(IFormSessionSurface surface, string formSessionInfoId, string componentName, string formRuleId) : base(surface, formSessionInfoId, componentName.Split('_')[0], formRuleId)
        {
            this.orignalComponentName = componentName;
        }

        public override void SetValue(string name, object value)
        {
            SilverFormComponentBase control = this.GetControlFromSession();
            ISupportParts supportPartsControl = control as ISupportParts;

            List<DecisionsFormInfoServerEvent> events = new List<DecisionsFormInfoServerEvent>();

            // Set only when the surface is a child form surface with a provider; otherwise null.
            string parentId = ((surface as IChildFormSessionSurface)?.Provider?.ComponentId);
            string surfaceID = surface.Id;
            string partId = supportPartsControl.GetPartIdByName(orignalComponentName);
            // Client id of the part: for example, control C7 and part id 3 give C7_3.
            string id = control.ComponentId + "_" + partId;
            bool visible;
            switch (name)
            {
                case CONTROL_IS_VISIBLE_KEY:
                    visible = Convert.ToBoolean(value);
                    supportPartsControl.SetPartVisible(orignalComponentName, visible);
                    events.Add(new VisibiltyEvent()
                    {
                        ComponentID = id,
                        IsVisible = visible,
                        SurfaceId = surfaceID,
                        ParentComponentId = parentId
                    });
                    break;
                case CONTROL_IS_ENABLE_KEY:
                    visible = Convert.ToBoolean(value);
                    supportPartsControl.SetPartEnable(orignalComponentName, visible);
                    events.Add(new EnabledEvent()
                    {
                        ComponentID = id,
                        IsEnabled = visible,
                        SurfaceId = surfaceID,
                        ParentComponentId = parentId
                    });
                    break;
                // Always disables the part; the value only sets HideControlValue on the event.
                case CONTROL_IS_DISABLE_AND_HIDE_VALUE_KEY:
                    supportPartsControl.SetPartEnable(orignalComponentName, false);
                    events.Add(new EnabledEvent()
                    {
                        HideControlValue = Convert.ToBoolean(value),
                        ComponentID = id,
                        IsEnabled = false,
                        SurfaceId = surfaceID,
                        ParentComponentId = parentId
                    });
                    break;
                // Returns early, so no parts event is sent for names the base handles.
                default:
                    base.SetValue(name, value);
                    return;
            }
            // Sends all events collected above in one holder for this form session.
            ClientEventsService.SendEvent(this.FormSessionInfoId, new DranoFenControlEventsHolder(this.FormSessionInfoId, events.ToArray()));
        }

        /// <summary>
        /// Visible and enable reads come from the part; every other name, including the
        /// disable-and-hide key, is read by the base.
        /// </summary>
        public override object GetValue(string name)
        {
            ISupportParts partsControl = GetControlFromSession() as ISupportParts;
            switch (name)
            {
                case CONTROL_IS_VISIBLE_KEY:
                    return partsControl.GetPartVisible(orignalComponentName);
                case CONTROL_IS_ENABLE_KEY:
                    return partsControl.GetPartEnable(orignalComponentName);
                default:
                    return base.GetValue(name);
            }
        }
    }
}
