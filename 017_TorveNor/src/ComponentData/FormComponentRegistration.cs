/*
 * Maps a form component to its registration name through one shared instance. A lookup tries the
 * fixed table first, then the component's own DefaultComponentName, and finally the short name of
 * its runtime class.
 */
using System;
using System.Collections.Generic;
using Welnotec.Components;
using NorbeTix.UI.Forms;

namespace TorveNor.ComponentData
{
    public class FormComponentRegistration
    {		
        private static FormComponentRegistration instance;
	
	    /// <summary>
	    /// Keys are Type.Name values, which are short class names with no namespace.
	    /// </summary>
	    private Dictionary<string, string> registration = new Dictionary<string, string>();
        
        private FormComponentRegistration()
	    {
	        registration.Add(typeof(SilverButton).Name, "Button");
            registration.Add(typeof(SilverTextBox).Name, "TextBox");
            registration.Add(typeof(SilverLabel).Name, "Label");
        }

        public static FormComponentRegistration Instance
        {
            get
            {
                if (FormComponentRegistration.instance == null)
                {
                    FormComponentRegistration.instance = new FormComponentRegistration();
                }
                return instance;
            }
        }

        /// <summary>
        /// For example, a SilverButton gives "Button". An unregistered component with an empty
        /// DefaultComponentName gives its class name. A null component gives null.
        /// </summary>
        public string GetComponentRegistratonName(IFormComponent component)
        {
            if (component == null)
            {
                return null;
            }
            string type = component.GetType().Name;
            if (registration.ContainsKey(type))
                return registration[type];

            if (!String.IsNullOrEmpty(component.DefaultComponentName))
                return component.DefaultComponentName;
            
            return type;
        }
    }
}
