/*
 * Exposes the data names a validation link refers to, as strings.
 */
using System;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormDataValidationLink
    {
        String[] GetDataNames();
    }
}
