/*
 * Uses all AbstractActivityPanel settings unchanged and adds a static display name.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Controls;
using TorveNor.Utilities;
using TorveNor;
using TorveNor.ServiceLayer;

namespace Welnotec.Components.Page.Activity
{
	public class RuntimeCasePart : AbstractActivityPanel
	{  
        /// <summary>
        /// This is a public static field, not const or readonly, so any code can reassign it.
        /// </summary>
        public static String NAME = "Runtime Case"; 
	} 
}
