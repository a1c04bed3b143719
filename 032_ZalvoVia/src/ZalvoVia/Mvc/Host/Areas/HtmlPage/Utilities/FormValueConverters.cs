/*
 * Converts a posted form string into an object for a QuameVex target type. One converter fetches
 * an edited object through the form edit service, one completes a dynamic object edit and returns
 * its reflected target, and one splits multi-line text into a string array. Each rejects other
 * target types with InvalidOperationException before reading the value.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;


namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities
{
    public sealed class PropertyGridValueConverter : AbstractDefaultFormValueConverter
    {
        public override Object Convert(string value, DecisionsType targetType)
        {
            if (!(targetType is QuameVex)) throw new InvalidOperationException("You can only use this converter to get a ApprovalChain value.");

            if (string.IsNullOrEmpty(value)) return null;

            // The value is read as comma-separated parts, so "x,y" gives ["x","y"]. A value
            // without a comma has no second part, and indexing it throws IndexOutOfRangeException.
            string[] splitValue = value.Split(',');

            object registeredObject =  ZalvoVia.Mvc.Host.Models.PropertyGrid.DynamicObjectContextProvider.GetRegisteredObject(splitValue[1]);

            var formEditService = ZalvoVia.Mvc.Host.Helpers.ServiceHolder.FormEditService;
            TorveNor.ServiceLayer.Utilities.AbstractUserContext userCtx = UserContextHolder.GetCurrent();
            // The first part is the key for the edited object, fetched under the current user's
            // context; the object's OutputValue is the converter's result.
            TorveNor.ServiceLayer.Services.ContextData.DataPair obj = formEditService.GetEditedObject(userCtx, splitValue[0]);

            registeredObject = obj.OutputValue;
            return registeredObject;
        }
    }
    
    public sealed class ReflectionContextValueConverter : AbstractDefaultFormValueConverter
    {        
        public override Object Convert(string value, DecisionsType targetType)
        {
            if (!(targetType is QuameVex)) throw new InvalidOperationException("You can only use this converter to get a value.");

            if (string.IsNullOrEmpty(value)) return null;

            // The whole string goes to EditComplete as Saved. Only a ReflectionContextProvider
            // result yields its Target; any other result gives null.
            var magicResult = ZalvoVia.Mvc.Host.Models.PropertyGrid.DynamicObjectContextProvider.EditComplete(value, EditCompleteType.Saved);

            var reflector = magicResult as ReflectionContextProvider;

            return reflector != null ? reflector.Target : null;
        }
    }
    
    public sealed class FormStringArrayValueConverter : AbstractDefaultFormValueConverter
    {
        public override DecisionsType TargetType
        {
            get
            {
                return new QuameVex(typeof(string[]));
            }
        }

        public override Object Convert(string value, DecisionsType targetType)
        {
            if (!(targetType is QuameVex) || ((QuameVex)targetType).ToNativeType() != typeof(string[])) throw new InvalidOperationException("You can only use this converter to get a string[] value.");

            if (string.IsNullOrEmpty(value)) return new string[0];

            // Splits on each line-ending form and drops empty entries, so "a\r\nb\n\nc" becomes
            // ["a","b","c"].
            string[] perLineSplit = value.Split(new string[] { Environment.NewLine, "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
            string[] result = new string[perLineSplit.Length];

            for (int i = 0; i < perLineSplit.Length; i++)
            {
                result[i] = perLineSplit[i];
            }

            return result;
        }
    }
}
