/*
 * Editors check themselves against a dialog result and return message strings.
 */
using System;

namespace NorbeTix.UI.Dialogs
{
    public interface IValidableEditor
    {
        String[] Validate(bool? dialogResult);
    }
}
