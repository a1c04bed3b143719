using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Linq;
using TorveNor.Utilities;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{

    class CheckAndClearDuplicateElementRegistrations : IInitializable, IThreadJob
    {
        public void Initialize()
        {
            // Queued to run immediately when initialization happens, rather than at a later
            // scheduled time.
            ThreadJobService.AddToQueue(DateUtilities.Now(), this);
        }

        public string Id
        {
            get
            {
                return "Check_And_Clear_Duplicate_Elements";
            }
        }
        public void Run()
        {
            // Flow elements and rule steps are grouped in separate passes, so a flow element is
            // never compared against a rule step.
            Process(EntityCache<ElementRegistration>.GetCache().AllEntities.Where(e => e.ElementAttribute.Contains(ElementType.FlowElement)));
            Process(EntityCache<ElementRegistration>.GetCache().AllEntities.Where(e => e.ElementAttribute.Contains(ElementType.RuleStep)));
        }



        /// <summary>
        /// Method for determining which dupilcate element registrations to delete.
        /// </summary>
        /// <param name="elements">Collection of dupicate items</param>
        private static void Process(IEnumerable<ElementRegistration> elements)
        {
            // Only groups of two or more are kept. ToList fixes the groups before any Delete runs.
            foreach (var dupElements in elements
                .GroupBy(x => new { x.EntityFolderID, x.Name, x.ClassName })
                .Where(g => g.Count() > 1).ToList())
            {
                List<ElementRegistration> entitiesToRemove = new List<ElementRegistration>();

                //Cannot delete all items because if deleting the dupe element causes a reference re-write
                //the graph may get re-serialized and that will cause the graph to secretly re-save the duplicate element registration
                //and cause another update where the other registration may have a class name.
                foreach (ElementRegistration er in dupElements)
                {

                    // Registrations with an empty ClassName are picked first. The count check
                    // stops at n-1, so one always survives. For example, three duplicates all
                    // without a class name: the first two are removed and the third is kept.
                    if (string.IsNullOrEmpty(er.ClassName) && entitiesToRemove.Count + 1 != dupElements.Count())
                    {
                        entitiesToRemove.Add(er);
                    }
                }
                // If fewer than n-1 were picked, the rest are taken in enumeration order until
                // exactly one registration remains.
                if (entitiesToRemove.Count + 1 != dupElements.Count())
                {
                    //still need to delete one
                    foreach (ElementRegistration er in dupElements)
                    {
                        if (!entitiesToRemove.Contains(er) && entitiesToRemove.Count + 1 != dupElements.Count())
                        {
                            entitiesToRemove.Add(er);
                        }
                    }
                }




                Array.ForEach(entitiesToRemove.ToArray(), er =>
                {
                    er.Delete();
                });
            }
        }
    }
}
