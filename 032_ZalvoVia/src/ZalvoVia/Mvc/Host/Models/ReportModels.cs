/*
 * Request models that patch a stored ReportViewConfiguration, plus a row-style renderer and the
 * binder that chooses which patch model to create. Each update model carries a ReportContextId and
 * a PageIndex, and overrides UpdateConfiguration to write its own fields into the configuration
 * passed in. The base class is bound through ReportConfigurationUpdateModelBinder, so a request
 * value named ModelType picks the concrete subclass before the default binder fills its
 * properties. ReportRowStyleGenrator renders a Razor partial with itself as the model and returns
 * the markup as text.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using TorveNor;
using TorveNor.Data.Reporting.Data;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Controllers;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor.Design.Report.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using Welnotec.Components.Page.ReportViewer;

namespace ZalvoVia.Mvc.Host.Models
{
    public class EditColumnInformationModel
    {
        public ContextProviderNodeModel ContextInformation { get; set; }

        /// <summary>
        /// ReportContext.InstanceId
        /// </summary>
        public string InstanceId { get; set; }

        /// <summary>
        /// configuration.InstanceId
        /// </summary>
        public string ContextId { get; set; }
        
        /// <summary>
        /// configuration.ReportContextId
        /// </summary>
        public string ReportContextId { get; set; }

    }

    /// <summary>
    /// Name is passed through PageController.GetActualFieldname before it is compared with a
    /// column's FieldName.
    /// </summary>
    public class ReportColumnWidthModel
    {
        public string Name { get; set; }
        public double Width { get; set; }
    }

    /// <summary>
    /// Binding a parameter of this type goes through ReportConfigurationUpdateModelBinder, so an
    /// action declared with the base type receives the subclass named in the request.
    /// </summary>
    [ModelBinder(typeof(ReportConfigurationUpdateModelBinder))]
    public class BaseReportConfigurationUpdateModel
    {
        public string ReportContextId { get; set; }
        public int PageIndex { get; set; }
        /// <summary>
        /// Does nothing by default, so a bare base model leaves the configuration unchanged.
        /// </summary>
        public virtual void UpdateConfiguration(ReportViewConfiguration configuration)
        { }
    }

    public class ReportConfigurationUpdateColumnWidthModel : BaseReportConfigurationUpdateModel
    {
        public ReportColumnWidthModel[] ColumnWidthModels { get; set; }

        public override void UpdateConfiguration(ReportViewConfiguration configuration)
        {
            // Returns without any change if either the columns or the width models are null.
            if (configuration.Columns == null || 
                ColumnWidthModels == null) return;
            foreach (ReportColumnInfo col in configuration.Columns)
            {
                // Each column takes the width of the first model whose resolved name matches its
                // FieldName; unmatched columns keep their width and models that match no column
                // are ignored. Example: models "Price" at 120 and "Price" at 80 set Price to 120.
                ReportColumnWidthModel cwModel =
                    ColumnWidthModels.FirstOrDefault(
                        s => PageController.GetActualFieldname(s.Name) == col.FieldName);
                if (cwModel != null)
                {
                    col.Width = cwModel.Width;
                }
            }
        }
    }

    public class ReportConfigurationUpdatePreviewHeightWidthModel : BaseReportConfigurationUpdateModel
    {
        public double? PreviewWidth { get; set; }
        public double? PreviewHeight { get; set; }

        public override void UpdateConfiguration(ReportViewConfiguration configuration)
        {
            // Both values are copied even when null, so leaving one out clears the stored size
            // instead of keeping it.
            configuration.PreviewHeight = PreviewHeight;
            configuration.PreviewWidth = PreviewWidth;
        }
    }

    public class ReportConfigurationUpdateActionHeightModel : BaseReportConfigurationUpdateModel
    {
        public double? ActionHeight { get; set; }

        public override void UpdateConfiguration(ReportViewConfiguration configuration)
        {
            // A null ActionHeight is written as well, clearing any stored height.
            configuration.ActionHeight = ActionHeight;
        }

    }

    public class ReportConfigurationUpdateUserChartsModel : BaseReportConfigurationUpdateModel
    {
        public ChartInfoModel[] ChartInfos { get; set; }
        public override void UpdateConfiguration(ReportViewConfiguration configuration)
        {
            // Replaces the whole user chart list; a null ChartInfos produces an empty array, not
            // null, so earlier user charts are cleared.
            List<ChartInfo> userCharts = new List<ChartInfo>();
            if (ChartInfos != null)
            {
                userCharts.AddRange(ChartInfos.Select(s=>s.ChartInfo));
            }
            configuration.UserCharts = userCharts.ToArray();
        }
    }

    public class ChartInfoModel
    {
        public string Title { get; set; }
        public ChartType ChartType { get; set; }
        public decimal[] Data { get; set; }
        public string[] Categories { get; set; }
        public string Color { get; set; }
        public TorveNor.Design.Report.SubcalcFields.SubCalcFieldDefinition[] FieldsDefinition { get; set; }
        public bool IsUserDefined { get; set; }


        /// <summary>
        /// Builds a new ChartInfo on each read, copying title, type, field definitions and the user
        /// flag; Data, Categories and Color are not copied, and the FieldsDefinition array is
        /// shared by reference.
        /// </summary>
        internal ChartInfo ChartInfo
        {
            get
            {
                return new ChartInfo()
                {
                    Title = Title,
                    ChartType = ChartType,
                    FieldsDefinition = FieldsDefinition,
                    IsUserDefined = IsUserDefined
                };
            }
        }

    }

    public class ReportRowStyleGenrator
    {
        private readonly ControllerContext controllerContext;
        public ReportColors ReportColors { get; set; }
        public string BaseClass { get; set; }
        public string SelectedClass { get; set; }

        public ReportRowStyleGenrator(ControllerContext controllerContext, ReportColors reportColors, string baseClass, string selectedClass)
        {
            this.controllerContext = controllerContext;
            ReportColors = reportColors;
            BaseClass = baseClass;
            SelectedClass = selectedClass;
        }

        // ====================================================================================

        public IHtmlString ToHtmlString()
        {
            // Wrapping the markup in HtmlString keeps Razor from encoding it again when it is
            // written into a page.
            return new HtmlString(ToHtml());
        }

        public override string ToString()
        {
            return ToHtml();
        }

        protected virtual string ToHtml()
        {
            // With no colors there is nothing to render, so the partial is skipped and an empty
            // string is returned.
            if (ReportColors == null) return string.Empty;
            return ViewToString("~/Areas/HtmlPage/Views/Page/_ReportRowStyleGenrator.cshtml");
        }

        protected string ViewToString(string viewName)
        {
            // Looks the view up with no master page through the registered view engines, using the
            // controller context captured in the constructor.
            ViewEngineResult result = ViewEngines.Engines.FindView(controllerContext, viewName, null);
            using (System.IO.StringWriter sw = new System.IO.StringWriter())
            {
                // A ViewDataDictionary built on this object makes the generator itself the
                // partial's model, next to the controller's TempData.
                var viewContext = new ViewContext(controllerContext, result.View,
                                             new ViewDataDictionary(this),
                                             controllerContext.Controller.TempData,
                                             sw);
                result.View.Render(viewContext, sw);
                // The view is released back to the engine that found it, after rendering and
                // before the output is read.
                result.ViewEngine.ReleaseView(controllerContext, result.View);
                return sw.ToString().Trim();
            }
        }
    }

    public class ReportConfigurationUpdateModelBinder : DefaultModelBinder
    {

        protected override object CreateModel(ControllerContext controllerContext, ModelBindingContext bindingContext, Type modelType)
        {
            // The discriminator is read from the request's value providers under the key
            // ModelType.
            ValueProviderResult typeValue = bindingContext.ValueProvider.GetValue("ModelType");


            // Without a ModelType value the default binder creates the declared type, and for the
            // base class that gives a model whose UpdateConfiguration does nothing.
            if (typeValue == null || typeValue.RawValue == null)
                return base.CreateModel(controllerContext, bindingContext, modelType);

            // Matches the simple type name, not the full name, among non-abstract types in the
            // base class's assembly that derive from the base and fit the declared type. Example:
            // ModelType=ReportConfigurationUpdateActionHeightModel picks that class, and
            // ActionHeight is then bound from the request.
            Type type =
                 System.Reflection.Assembly.GetAssembly(typeof(BaseReportConfigurationUpdateModel)).GetTypes()
                     .FirstOrDefault( t=> t.Name == (string)typeValue.ConvertTo(typeof(string)) &&
                                          !t.IsAbstract &&
                                          typeof(BaseReportConfigurationUpdateModel).IsAssignableFrom(t) &&
                                          modelType.IsAssignableFrom(t));

            var model = Activator.CreateInstance(type);

            // Replacing the metadata makes the default binder fill the properties of the created
            // subclass rather than only those of the declared type.
            bindingContext.ModelMetadata = ModelMetadataProviders.Current.GetMetadataForType(() => model,
                type);

            return model;
        }
    }
}
