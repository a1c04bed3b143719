using System;
using System.Collections;
using TorveNor.Utilities.Data;

namespace Welnotec.Components
{
    /// <summary>
    /// Two items of an image picker are the same when they give the same label and the same
    /// image through the picker's label and image fields.
    /// </summary>
    public class SilverImagePickerComparer : IEqualityComparer
    {
        private readonly SilverImagePicker picker;

        public SilverImagePickerComparer(SilverImagePicker picker)
        {
            this.picker = picker;
        }

        public bool Equals(object x, object y)
        {
            if (x == null || y == null)
            {
                return x == null && y == null;
            }
            return string.Equals(GetLabel(x), GetLabel(y), StringComparison.Ordinal)
                && string.Equals(GetImage(x), GetImage(y), StringComparison.Ordinal);
        }

        public int GetHashCode(object obj)
        {
            return obj == null ? 0 : (GetLabel(obj) ?? string.Empty).GetHashCode();
        }

        private string GetLabel(object item)
        {
            return string.IsNullOrWhiteSpace(picker.DisplayLabelField) ? item.ToString() : DataUtilities.GetValue(item, picker.DisplayLabelField, false, true)?.ToString();
        }

        private string GetImage(object item)
        {
            return string.IsNullOrWhiteSpace(picker.ImageDataField) ? null : DataUtilities.GetValue(item, picker.ImageDataField, false, true)?.ToString();
        }
    }
}
