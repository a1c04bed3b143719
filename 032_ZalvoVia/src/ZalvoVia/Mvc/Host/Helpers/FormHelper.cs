/*
 * Reads typed form values from component models and builds data descriptions from form input
 * settings. GetDataFromModel looks a component's DataName up in the model's form data and converts
 * the found value to the component's data type, falling back to the component default.
 * GetDataDescription resolves a type id through the data structure service with the current user
 * context. It then wraps that type with the input's name, list and nullability flags.
 */
using ZalvoVia.Mvc.Host;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using ZalvoVia.Security;
using TorveNor.ServiceLayer.Services.Lock;
using TorveNor.ServiceLayer.Services.RuntimeFormHandling;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using Welnotec.Components;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using Welnotec.Components.Datasources;
using System;
using TorveNor.Data.DataTypes;
using System.Web.Mvc;
using TorveNor;
using Decisions.SerializationHelpers;
using TorveNor.Design.ObjectEditing.Mapping;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;
using ZalvoVia.Mvc.Host.Helpers;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public static class FormHelper
    {
        public static TD GetDataFromModel<T, TD>(this TypedSilverlightComponentModel<T> model, Func<bool> shouldReturnDefaultIf = null) where T : DataContentBase<object, TD>
        {
            // Form data is read only when the predicate is absent or returns true, the model is a
            // form and the component has a DataName. Otherwise, or when the name is missing from
            // FormData, the component's DefaultValue is returned rather than default(TD).
            if (((shouldReturnDefaultIf?.Invoke() == true ||  shouldReturnDefaultIf == null)) && model.IsForm && !string.IsNullOrEmpty(model.TypedComponent.DataName))
            {
                var value = default(TD);
                object outValue;
                if (model.FormData != null && model.FormData.TryGetValue(model.TypedComponent.DataName, out outValue))
                {
                    var retValue = outValue;
                    // IConvertible values go through Convert.ChangeType, targeting the inner type
                    // when TD counts as nullable: for TD int? and a stored string "42", the result
                    // is the int 42, which casts to int?. A string that cannot be parsed makes
                    // ChangeType throw, other values are cast as they are, and a stored null
                    // returns default(TD).
                    if (typeof(TD).IsNullable())
                    {
                        var innerType = typeof(TD).GetInnerType();
                        retValue = (outValue is IConvertible) ? Convert.ChangeType(outValue, innerType) : retValue;
                    }
                    else
                    {
                        retValue = (outValue is IConvertible) ? Convert.ChangeType(outValue, typeof(TD)) : outValue;
                    }
                    return retValue == null ? value : (TD)retValue;
                }
            }
            return model.TypedComponent.DefaultValue;
        }

        public static DecisionsType GetDecistiontype(string typeId)
        {
            TorveNor.Design.Flow.Mapping.DecisionsType decType = ServiceHolder.DataStructureService.GetDecisionsTypeByFullName(ContextHolder.GetCurrentUserContext(), typeId);
            return decType;
        }

        public static DataDescription GetDataDescription(FormInputDataDescription formInputDataDescription)
        {
            // A null input, or a type id the service returns no type for, gives an empty
            // DataDescription instead of throwing.
            if (formInputDataDescription == null) return new DataDescription();
            DecisionsType decType = GetDecistiontype(formInputDataDescription.TypeId);
            if (decType == null) return new DataDescription();
            return new DataDescription(decType, formInputDataDescription.Name, formInputDataDescription.IsList, formInputDataDescription.CanBeNull);
        }
    }
}
