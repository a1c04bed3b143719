/*
 * A form component that holds an array of GotoFolder entries and a CSS class, and raises a change
 * notice each time either is set. As an IElementLinkProvider it merges the element usages of all
 * its folders into one flat array, so links made inside any folder are reported for the bar as a
 * whole.
 */
using System.Collections.Generic;
using NorbeTix.UI.Forms;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace Welnotec.Components.Page
{
    public class FoldersBar : SilverFormComponentBase, IElementLinkProvider
    {
        private GotoFolder[] folders;
        private string cssClass;

        [WritableValue]
        [PropertyClassification(30, "Folders", "Display Info")]
        public GotoFolder[] Folders {
            get => this.folders;
            set {
                this.folders = value;
                this.OnPropertyChanged("Folders");
            }
        }

        [WritableValue]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string CssClass {
            get => this.cssClass;
            set {
                this.cssClass = value;
                this.OnPropertyChanged("CssClass");
            }
        }
         
        #region IElementLinkProvider Members

        /// <summary>
        /// Nulls are skipped at each level: a null Folders array, a null folder or a folder
        /// returning null adds nothing. Folders {A, null, B}, where A gives two usages and B gives
        /// one, yield three usages in folder order.
        /// </summary>
        public ElementUsageData[] GetElementUsages() {
            List<ElementUsageData> toReturn = new List<ElementUsageData>();
            foreach (var folder in this.Folders ?? new GotoFolder[0]) {
                if(folder != null) { 
                    toReturn.AddRange(folder.GetElementUsages() ?? new ElementUsageData[0]);
                }
            }
            return toReturn.ToArray();
        }

        #endregion
    }
}
