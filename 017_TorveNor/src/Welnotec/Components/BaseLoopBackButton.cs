/*
 * Defines the shared base for loop-back buttons: a generic content component that reports exactly
 * one outcome path, named by LOOP_BACK_PATH, to whatever reads the form's outcome paths.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Core;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Components
{
    public abstract class BaseLoopBackButton<T> : ContentBase<T>, ISilverFormOutcomePathProvider, IDefaultOutcomeProvider
    {
        public const string LOOP_BACK_PATH = "Loop Back to Form";

        [ClientOption]
        public string[] PossibleOutcomeNames
        {
            get
            {
                // A new one-element array is built on each read, so a caller that changes it
                // affects no other reader.
                return new string[] { LOOP_BACK_PATH };
            }
        }
    }
}
