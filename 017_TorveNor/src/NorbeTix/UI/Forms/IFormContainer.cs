/*
 * Component that holds child components as an array and is also a ClientOptionProvider.
 */
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using Welnotec.Components;

namespace NorbeTix.UI.Forms
{
    [ClientOptionProvider]
    public interface IFormContainer : IFormComponent
    {
        IFormComponent[] Children { get; }        
    }
}
