/*
 * Picks a button's display type from an optional "linkType" configuration entry and fixes the
 * height of action-style buttons; without that key, nothing changes.
 */
using NorbeTix.UI.Core;
using Welnotec.Components.Page.Components;
using System;
using System.Collections.Generic;
using TorveNor;
using TorveNor.Design.Properties;

namespace Welnotec.Components.Page.ActionButtons
{
    public abstract class ActionButtonBase : ConfigurableButton, IConfigurableComponent
    {
        protected ActionButtonBase()
        {
        }

        public virtual void Configure(Dictionary<string, object> data)
        {
            if (data.ContainsKey("linkType"))
            {
                // A non-string value makes this cast throw.
                var linkType = (String)data["linkType"];
                // Only exact "image" and "link" match; any other value, e.g. "button" or null,
                // yields PrimaryActionButton with height 30.
                SelectedButtonType = linkType == "image" ? ButtonType.ImageButton : linkType == "link" ? ButtonType.LinkButton : ButtonType.PrimaryActionButton;
                if (SelectedButtonType == ButtonType.PrimaryActionButton || SelectedButtonType == ButtonType.SecondaryActionButton) RequestedHeight = 30; //set default not dependent on var
            }
        }
    }
}
