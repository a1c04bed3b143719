/*
 * Decides equality of custom rule inputs by type and name, so hashed collections can group them.
 * Two inputs match only if their input types are equal; constants then compare by data name, and
 * other types by input name.
 */
using NorbeTix.UI.Forms;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Utilities.Data;
using System.Collections.Generic;
using System.Web.Mvc;
using System.Collections;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers
{
    internal sealed class FormCustomRuleInputDataComparer : IEqualityComparer<FormCustomRuleInput>
    {
        public bool Equals(FormCustomRuleInput x, FormCustomRuleInput y)
        {
            // Two nulls are equal; exactly one null is unequal.
            if (x == null && y == null) return true;
            else if (x == null || y == null) return false;

            if (x.InputType != y.InputType)
                return false;

            if (x.InputType == FormCustomRuleInputType.Constant)
                return x.FormDataName == y.FormDataName;

            return x.FormInputName == y.FormInputName;
        }

        public int GetHashCode(FormCustomRuleInput obj)
        {
            // Null hashes to 0, which matches Equals treating two nulls as equal.
            if (obj == null)
                return 0;

            // Hash the same name that Equals compares; a null name hashes the same as an empty one.
            string name = obj.InputType == FormCustomRuleInputType.Constant ? obj.FormDataName : obj.FormInputName;
            return (name ?? string.Empty).GetHashCode();
        }
    }
}
