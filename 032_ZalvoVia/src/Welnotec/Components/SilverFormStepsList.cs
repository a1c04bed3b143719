using System.Collections.Generic;

namespace Welnotec.Components
{
    #region Classes
    /// <summary>
    /// Holds the list of step names and the name of the current step.
    /// </summary>
    public class SilverFormStepsList
    {
        public List<string> ItemsSource = new List<string>();
        public string CurrentStep { get; set; }
    }
    #endregion
}
