/*
 * Property-grid editor for data definitions that opens the data designer and returns a page model
 * for it, built on the same driver.
 */
#region Imports

using Decisions.UnitTests.Web.Designers.InputDataDesigner;

using JaltaTec.UnitTests.Web;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors;

#endregion

namespace Decisions.UnitTests.Web.PageModels.PropertyGrid.Editors
   {
   public class DataDesignerEditor : DataDefinitionsPropertyEditor
      {
      #region Constructor

      public DataDesignerEditor(BasePropertyGrid propertyGrid) : base(propertyGrid) { }

      #endregion


      /// <summary>
      /// ShowEditor must run first so the designer is open before DataDesignerPage is built on it.
      /// </summary>
      public DataDesignerPage OpenDataDesigner()
         {
         ShowEditor();
         return new DataDesignerPage(_driver);
         }
      }
   }
