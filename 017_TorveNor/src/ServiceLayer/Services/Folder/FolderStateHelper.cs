/*
 * Works out which workflow steps in a folder belong to a state by checking the ValidInStates lists
 * of flow element registrations and of shared action and transition registrations. A missing or
 * empty list means a step applies to every state. GetStateSteps gathers the steps for one state,
 * and RenameStateForSteps uses it to swap a state name in those lists and store each step.
 * GetStepWithNotExistedStates reports steps whose listed states all lack a matching
 * ExpectedFolderState in the folder.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.EntityActions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Folder
{
    public static class FolderStateHelper
    {
        public static bool IsStepValidForState(ElementRegistration element, string stateName)
        {
            // Only registrations with an ActionClassificationExtension carry a state list; any
            // other registration is never valid for a state.
            var ext = element.ExtensionData as ActionClassificationExtension;

            // No list or an empty list means the step runs in every state; otherwise the name must
            // match exactly.
            return ext != null && (ext.ValidInStates == null
                || !ext.ValidInStates.Any()
                || ext.ValidInStates.Any(s => s == stateName));
        }

        public static bool IsStep(AbstractFolderEntity entity)
        {
            // Shared transition and action registrations count as steps without further checks.
            if (entity is RegisterSharedTransitionFlow)
            {
                return true;
            }

            if (entity is RegisterSharedActionFlow)
            {
                return true;
            }

            var el = entity as ElementRegistration;

            // Flow elements count unless their behavior type is one of the three shared-flow
            // behavior types named below.
            if (el != null &&
                    el.ElementAttribute.Contains(ElementType.Flow))
            {
                if (el?.BehaviorType != typeof(SharedFolderUserActionFlow).FullName
                       && el?.BehaviorType != typeof(SharedFolderStateTransitionFlow).FullName
                       && el?.BehaviorType != typeof(EditSharedFlowBehavior).FullName)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsExistsState(string folderId, string stateName)
        {
            var folder = new ORM<Folder>().Fetch(folderId);
            // A state exists when some ExpectedFolderState in the folder has exactly this
            // StateName; the comparison is case-sensitive.
            var states = Folder.GetEntitiesInFolder<ExpectedFolderState>(folderId);
            return states.Any(state => state.StateName == stateName);
        }

        public static IEnumerable<AbstractFolderEntity> GetStateSteps(string folderId, string stateName)
        {
            // Element registrations are filtered here, while shared registrations use their own
            // IsValidForState; the result lists element steps first, then shared actions, then
            // shared transitions.
            IList steps = Folder.GetEntitiesInFolder<ElementRegistration>(folderId)
                .Where(er => IsStep(er) && IsStepValidForState(er, stateName))
                .ToList();

            var folder = new ORM<Folder>().Fetch(folderId);
            var sharedTransitions = folder.GetEntitiesOfType<RegisterSharedTransitionFlow>()
                .Where(r => r.IsValidForState(stateName));
            var sharedActions = folder.GetEntitiesOfType<RegisterSharedActionFlow>()
                .Where(r => r.IsValidForState(stateName));

            return steps
                .Cast<AbstractFolderEntity>()
                .Concat(sharedActions)
                .Concat(sharedTransitions);
        }

        /// <summary>
        /// Finds steps whose every listed state is missing from the folder; a step with no state
        /// list or an empty state list is excluded.
        /// </summary>
        public static IEnumerable<AbstractFolderEntity> GetStepWithNotExistedStates(string folderId)
        {
            IList steps = Folder.GetEntitiesInFolder<ElementRegistration>(folderId)
                .Where(er => IsStep(er))
                .Where(step =>
                {
                    var ext = step.ExtensionData as ActionClassificationExtension;
                    // Each state-name check calls IsExistsState, which loads the folder's expected
                    // states again for every name.
                    return ext != null && AllStatesIsNotExists(ext, folderId);
                })
                .ToList();

            var folder = new ORM<Folder>().Fetch(folderId);
            var sharedTransitions = folder.GetEntitiesOfType<RegisterSharedTransitionFlow>()
                .Where(r => AllStatesIsNotExists(r, folderId));
            var sharedActions = folder.GetEntitiesOfType<RegisterSharedActionFlow>()
                .Where(r => AllStatesIsNotExists(r, folderId));

            return steps
                .Cast<AbstractFolderEntity>()
                .Concat(sharedActions)
                .Concat(sharedTransitions);
        }

        public static void RenameStateForSteps(string stateFolderId, string oldStateName, string newStateName)
        {
            // Only steps valid for the old name are visited. Steps with no state list are
            // included, and RenameStateForStep leaves them unchanged, but each one is still
            // stored.
            foreach (AbstractFolderEntity step in GetStateSteps(stateFolderId, oldStateName))
            {
                if (step is ElementRegistration)
                {
                    var ext = step.ExtensionData as ActionClassificationExtension;
                    if (ext != null)
                    {
                        RenameStateForStep(ext, oldStateName, newStateName);
                    }
                }
                else if (step is AbstractRegisterSharedFlow)
                {
                    RenameStateForStep(step as AbstractRegisterSharedFlow, oldStateName, newStateName);
                }
                step.Store();
            }
        }

        private static void RenameStateForStep(IValidInStates elReg, string oldStateName, string newStateName)
        {
            // An empty list already means every state, so there is nothing to rename.
            if (elReg.ValidInStates == null || !elReg.ValidInStates.Any())
                return;

            var states = elReg.ValidInStates.ToList();
            if (states.Contains(oldStateName))
            {
                // Every copy of the old name is removed and the new name is added once at the end:
                // ["A","Old","B","Old"] becomes ["A","B","New"].
                states.RemoveAll(name => name == oldStateName);
                states.Add(newStateName);
                elReg.ValidInStates = states.ToArray();
            }
        }

        private static bool AllStatesIsNotExists(IValidInStates entity, string folderId)
        {
            // A missing or empty list yields false, so such steps are never reported; ["X","Y"]
            // yields true only when neither X nor Y exists.
            return entity.ValidInStates != null && entity.ValidInStates.Any()
                && entity.ValidInStates.All(stateName => !IsExistsState(folderId, stateName));
        }
    }
}
