/*
 * Form component contract exposing whether its text can be copied.
 */
using NorbeTix.UI.Forms;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ICopyTextSourceControl : IFormComponent
    {
        bool IsCopyable { get; }
    }
}
