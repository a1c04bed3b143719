/*
 * Merges the toolbox answers of a list of child step factories into one factory. Category queries
 * return the union of the children's names, in the order the children were added, with repeats
 * dropped. Step-listing and search queries join the children's results end to end. CreateStep asks
 * each child in turn and keeps the first non-null step. Every method that returns toolbox entries
 * passes them through AddImage first, which fills in a missing image by building a step through
 * CreateStep. So child order decides both the order of merged entries and which child gets to
 * create a given step id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Design.Flow.ExternalForm;

namespace TorveNor.Design.Flow.Service.StepFactories
{
    public class CompositeStepFactory : BaseFlowEntityFactory
    {
        /// <summary>
        /// Shared logger, used here only to record failures while resolving a step image.
        /// </summary>
        private static readonly Log log = new Log(typeof(CompositeStepFactory));

        /// <summary>
        /// Child factories in the order they were added. This order is the order results are merged
        /// in and the order CreateStep tries them. Factories exposes this same list.
        /// </summary>
        private List<IFlowEntityFactory> factories;

        public CompositeStepFactory()
        {
            this.factories = new List<IFlowEntityFactory>();
        }

        /// <summary>
        /// Appends the child with no duplicate check. A factory added twice has its categories
        /// deduplicated, but its step entries appear twice in the concatenating methods.
        /// </summary>
        public void AddFactory(IFlowEntityFactory factory)
        {
            this.factories.Add(factory);
        }

        public override string[] GetRootCategories(string flowId, string folderId)
        {
            List<string> ret = new List<string>();

            foreach (IFlowEntityFactory factory in this.factories)
            {
                string[] roots = factory.GetRootCategories(flowId, folderId);
                // A child may return null or an empty array; either one simply adds nothing.
                if (roots != null && roots.Length > 0)
                {
                    foreach (string root in roots)
                    {
                        // The linear Contains keeps each name at its first position. If child A
                        // returns {"X","Y"} and child B returns {"Y","Z"}, the result is
                        // {"X","Y","Z"}.
                        if (!ret.Contains(root))
                        {
                            ret.Add(root);
                        }
                    }
                }
            }
            return ret.ToArray();
        }

        public override string[] GetSubCategories(string[] nodes, string flowId, string folderId)
        {
            // With no selected path the tree is at its top level, so the root categories are
            // returned instead of asking the children for sub-categories.
            if (nodes == null || nodes.Length == 0)
            {
                return this.GetRootCategories(flowId, folderId);
            }

            List<string> subs = new List<string>();
            foreach (IFlowEntityFactory factory in this.factories)
            {
                string[] factorySubs = factory.GetSubCategories(nodes, flowId, folderId);
                if (factorySubs != null && factorySubs.Length != 0)
                {
                    for (int i = 0; i < factorySubs.Length; i++)
                    {
                        string sub = factorySubs[i];
                        // Null and empty names are dropped, and a name already supplied by an
                        // earlier child is skipped, so each sub-category appears once.
                        if (!String.IsNullOrEmpty(sub) && !subs.Contains(sub) && !subs.Contains(sub))
                        {
                            subs.Add(sub);
                        }
                    }
                }
            }
            return subs.ToArray();
        }

        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            List<FlowStepToolboxInformation> steps = new List<FlowStepToolboxInformation>();
            foreach (IFlowEntityFactory factory in this.factories)
            {
                FlowStepToolboxInformation[] factorySteps = factory.GetStepsInformation(nodes, flowId, folderId);
                if (factorySteps != null && factorySteps.Length != 0)
                {
                    for (int i = 0; i < factorySteps.Length; i++)
                    {
                        FlowStepToolboxInformation step = factorySteps[i];
                        // Null entries inside a child's array are dropped here. Unlike categories,
                        // equal entries from different children are all kept.
                        if (step != null)
                        {
                            steps.Add(step);
                        }
                    }
                }
            }

            // Images are resolved after merging. The returned entries are the same objects the
            // children produced, now with Image set.
            AddImage(steps);
            return steps.ToArray();
        }

        /// <summary>
        /// Gives each entry that has no image one, tried in three tiers. First comes the default
        /// shape image of the step created for the entry. Next is the image id from
        /// ShapeImageAndColorProviderAttribute on the step's type. Last is the general fallback
        /// image id. Entries that already carry an image are left untouched.
        /// </summary>
        private void AddImage(IEnumerable<FlowStepToolboxInformation> steps)
        {
            foreach (FlowStepToolboxInformation step in steps)
            {
                if (step.Image == null)
                {
                    try
                    {
                        // The image is found by creating a real step instance. This goes through
                        // this class's own CreateStep, so the first child that accepts the entry's
                        // path, id and additional data builds it.
                        IFlowEntity newStep = CreateStep(step.StepNode, step.StepId, step.AdditionalData);
                        if (newStep is IStepWithDefaultShapeSettings sws)
                        {
                            step.Image = sws.DefaultShapeSettings?.Image;
                        }

                        if (step.Image == null)
                        {
                            // If CreateStep returned null, newStep.GetType() throws here, and the
                            // catch below assigns the fallback image.
                            ShapeImageAndColorProviderAttribute imageAttribute = (ShapeImageAndColorProviderAttribute)Attribute.GetCustomAttribute(newStep.GetType(), typeof(ShapeImageAndColorProviderAttribute));
                            if (imageAttribute != null && imageAttribute.Image != null)
                            {
                                step.Image = new ImageInfo { ImageType = ImageInfoType.StoredImage, ImageId = imageAttribute.Image.ImageId };
                            }

                            if (step.Image == null)
                            {
                                step.Image = new ImageInfo { ImageType = ImageInfoType.StoredImage, ImageId = "flow step images|general.svg" };
                            } 
                        }
                    }
                    catch (Exception e)
                    {
                        // Any failure during creation or attribute lookup is logged at info level
                        // and the entry still gets the fallback image. The loop then goes on with
                        // the remaining entries.
                        log.Info(e, $"Unable to Add Image for {step.StepId}");
                        step.Image = new ImageInfo { ImageType = ImageInfoType.StoredImage, ImageId = "flow step images|general.svg" };
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first non-null step in child order, or null when no child recognises the
        /// step id.
        /// </summary>
        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            foreach (IFlowEntityFactory factory in this.factories)
            {
                IFlowEntity step = factory.CreateStep(nodes, stepId, additionalInfo);
                if (step != null)
                {
                    return step;
                }
            }
            return null;
        }

        /// <summary>
        /// maxRecords is shared across the children, and each child is asked only for the records
        /// still missing. With maxRecords 10 and a first child returning 7, the second child is
        /// asked for 3.
        /// </summary>
        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, String searchString, int maxRecords)
        {
            var allSteps = new List<FlowStepToolboxInformation>();
            foreach (IFlowEntityFactory factory in this.factories)
            {
                var steps = factory.SearchSteps(flowId, folderId, searchString, maxRecords - allSteps.Count);
                // A null result from a child counts as zero records.
                allSteps.AddRange(steps ?? new FlowStepToolboxInformation[0]);
                // Once the limit is reached, the remaining children are not queried at all.
                if (allSteps.Count >= maxRecords)
                    break;
            }

            AddImage(allSteps);
            // Take trims the list if a child returned more than it was asked for. AddImage runs
            // before the trim, so any surplus entries are also given images.
            return allSteps.Take(maxRecords).ToArray();
        }

        public override FlowStepToolboxInformation[] GetStepsInformationForDataDescription(DataDescription dataDescription, string flowId, string folderId)
        {
            List<FlowStepToolboxInformation> steps = new List<FlowStepToolboxInformation>();
            foreach (IFlowEntityFactory factory in this.factories)
            {
                // Plain concatenation in child order, with no limit. Only a null array is skipped;
                // its entries are not checked one by one.
                FlowStepToolboxInformation[] factorySteps = factory.GetStepsInformationForDataDescription(dataDescription, flowId, folderId);
                if (factorySteps != null)
                {
                    steps.AddRange(factorySteps);
                }
            }

            AddImage(steps);
            return steps.ToArray();
        }
        
        public override FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId)
        {
            var allSteps = new List<FlowStepToolboxInformation>();
            foreach (IFlowEntityFactory factory in this.factories)
            {
                // A null answer from a child adds nothing, and the merged list gets images before
                // it is returned. The remaining search methods follow the same pattern.
                allSteps.AddRange(factory.GetFavoriteSteps(flowId, folderId) ?? new FlowStepToolboxInformation[0]);
            }

            AddImage(allSteps);
            return allSteps.ToArray();
        }

        public override FlowStepToolboxInformation[] SearchStepsInformationForDataDescription(DataDescription dataDescription, string flowId, string folderId, String searchString)
        {
            var allSteps = new List<FlowStepToolboxInformation>();
            foreach (IFlowEntityFactory factory in this.factories)
            {
                allSteps.AddRange(factory.SearchStepsInformationForDataDescription(dataDescription, flowId, folderId, searchString) ?? new FlowStepToolboxInformation[0]);
            }

            AddImage(allSteps);
            return allSteps.ToArray();
        }

        public override FlowStepToolboxInformation[] FindStepsByAnchorData(string flowSessionId, string stepId)
        {
            var allSteps = new List<FlowStepToolboxInformation>();
            foreach (IFlowEntityFactory factory in this.factories)
            {
                allSteps.AddRange(factory.FindStepsByAnchorData(flowSessionId, stepId) ?? new FlowStepToolboxInformation[0]);
            }
            
            AddImage(allSteps);
            return allSteps.ToArray();
        }

        public override FlowStepToolboxInformation[] SearchStepsByAnchorData(string flowSessionId, string stepId, string searchString)
        {
            var allSteps = new List<FlowStepToolboxInformation>();
            foreach (IFlowEntityFactory factory in this.factories)
            {
                allSteps.AddRange(factory.SearchStepsByAnchorData(flowSessionId, stepId, searchString) ?? new FlowStepToolboxInformation[0]);
            }
            
            AddImage(allSteps);
            return allSteps.ToArray();
        }

        /// <summary>
        /// Returns the live list, so adding or removing entries through it changes which children
        /// every later query consults.
        /// </summary>
        public List<IFlowEntityFactory> Factories
        {
            get
            {
                return factories;
            }
        }
    }
}
