/*
 * Exposes an AssignFormStep to the designer as a set of validated, observable properties. The
 * step's own PropertyChanged events are re-raised with this facade as the sender. The assignment
 * name lives on the flow step as a constant input mapping named "Assignment Name", and account and
 * group lists are read and written directly on the step. AssignmentType and PickType, however,
 * live only in this facade's fields, and GetValidationIssues checks them against the step's lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
    [ValidationRules]
    public class AssignFormStepFacade : INotifyPropertyChanged, IValidationSource
    {
        private AssignFormStep step;
        private FormFacadeAssignmentType assignmentType;
        private FormFacadePickType pickType;

        /// <summary>
        /// A null step throws at once. If the step's swim lane already names an account, group or
        /// assignment role, the facade starts with AssignmentType Other. It is set inside the
        /// constructor, so no handler can be attached yet and no change event reaches anyone.
        /// </summary>
        public AssignFormStepFacade(AssignFormStep step)
        {
            if (step == null)
            {
                throw new ArgumentNullException("step");
            }

            this.step = step;
            this.step.PropertyChanged += this.OnStepPropertyChanged;

            if (step.FlowStep != null && step.FlowStep.GetSwimLane() != null)
            {
                if (!String.IsNullOrEmpty(step.FlowStep.GetSwimLane().AccountId)
                    || !String.IsNullOrEmpty(step.FlowStep.GetSwimLane().GroupId)
                    || !String.IsNullOrEmpty(step.FlowStep.GetSwimLane().AssignmentRoleId))
                {
                    this.AssignmentType = FormFacadeAssignmentType.Other;
                }
            }
        }

        /// <summary>
        /// Forwards the step's event args unchanged, so listeners see the step's property names,
        /// such as FormAssignmentType, with this facade as the sender.
        /// </summary>
        private void OnStepPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [PropertyClassification(5, "Name", "Assignment Setup")]
        [Focus]
        public String AssignmentName
        {
            // Only the first mapping named "Assignment Name" is checked, and a null InputMapping
            // counts as none. If that first match is not a ConstantInputMapping, or its Value is
            // not a string, the lookup falls through or gives null.
            get
            {
                if (step.FlowStep != null)
                {
                    ConstantInputMapping constantMapping =
                        (from m in
                             (step.FlowStep.InputMapping ?? new IInputMapping[0])
                         where m.InputDataName == "Assignment Name"
                         select m).FirstOrDefault() as ConstantInputMapping;

                    if (constantMapping != null)
                    {
                        return constantMapping.Value as string;
                    }
                }

                // Reading can write: with no constant mapping, the flow step's Name goes through
                // the setter. That adds a mapping, forces Assigned and raises AssignmentName. For
                // example, a step named "Review" with no mapping returns "Review" and stores it as
                // a constant.
                if (step.FlowStep != null)
                {
                    return this.AssignmentName = step.FlowStep.Name;
                }

                return String.Empty;
            }

            set
            {
                // FormAssignmentType is switched to Assigned before the flow step is checked, so
                // it stays changed even when the setter then throws.
                if (step.FormAssignmentType != FormAssignmentType.Assigned)
                {
                    step.FormAssignmentType = FormAssignmentType.Assigned;
                }

                if (step.FlowStep != null)
                {
                    step.FlowStep.AddInputMapping(
                        new ConstantInputMapping()
                        {
                            InputDataName = "Assignment Name",
                            Value = value
                        });
                }
                else
                {
                    throw new InvalidOperationException("Flow step not found.");
                }

                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("AssignmentName"));
                }
            }
        }

        [PropertyClassification(10, "Assign To", "Assignment Setup")]
        public FormFacadeAssignmentType AssignmentType
        {
            // This value is kept only in the facade and is never written back to the step. Each
            // new facade starts at the enum's default unless the swim lane check in the
            // constructor picks Other.
            get
            {
                return this.assignmentType;
            }
            set
            {
                // Returning on an unchanged value keeps listeners from getting an event that
                // changes nothing.
                if (this.assignmentType == value)
                {
                    return;
                }

                this.assignmentType = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("AssignmentType"));
                }
            }
        }

        [PropertyHiddenByValue("AssignmentType", FormFacadeAssignmentType.Account, false)]
        [PropertyClassification(20, "Accounts", "Assignment Setup")]
        [SelectAccountsEditor(ArrayEditorType.Links)]
        public String[] AssignToUser
        {
            get
            {
                return this.step.AssignToUser;
            }
            set
            {
                // The array is stored on the step whatever it holds. Only a non-empty array also
                // forces FormAssignmentType to Assigned; an empty one leaves it as it was.
                if (!(this.step.AssignToUser = value).IsEmpty())
                {
                    this.step.FormAssignmentType = FormAssignmentType.Assigned;
                }
            }
        }

        [PropertyHiddenByValue("AssignmentType", FormFacadeAssignmentType.Group, false)]
        [PropertyClassification(30, "Groups", "Assignment Setup")]
        [SelectGroupsEditor(ArrayEditorType.Links)]
        public String[] AssignToGroup
        {
            get
            {
                return this.step.AssignToGroup;
            }
            set
            {
                // Follows the same rule as AssignToUser: the groups are always stored, and only a
                // non-empty list forces Assigned.
                if (!(this.step.AssignToGroup = value).IsEmpty())
                {
                    this.step.FormAssignmentType = FormAssignmentType.Assigned;
                }
            }
        }

        [PropertyClassification(50, "Add Type", "Assignment Setup")]
        public FormFacadePickType PickType
        {
            get
            {
                return this.pickType;
            }
            set
            {
                if (this.pickType == value)
                {
                    return;
                }

                this.pickType = value;
                if (this.PropertyChanged != null)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs("PickType"));
                }
            }
        }

        /// <summary>
        /// Types other than Account and Group produce no issues. For example, AssignmentType
        /// Account with no users gives one Fatal issue tied to "AssignToUser". Account and Group
        /// are separate values, so at most one of the two checks can fire.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (this.AssignmentType == FormFacadeAssignmentType.Account
                && this.AssignToUser.IsEmpty())
            {
                issues.Add(new ValidationIssue(this, "You must assign it to at least one account.", String.Empty, BreakLevel.Fatal, "AssignToUser"));
            }

            if (this.AssignmentType == FormFacadeAssignmentType.Group
                && this.AssignToGroup.IsEmpty())
            {
                issues.Add(new ValidationIssue(this, "You must assign it to at least one group.", String.Empty, BreakLevel.Fatal, "AssignToGroup"));
            }

            return issues.ToArray();
        }
    }
}
