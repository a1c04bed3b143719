/*
 * Defines an edit action that collects a name, class name and method name and creates a
 * method-invoke step in a fixed folder. The base EditObjectAction is wired through two delegates:
 * getValue supplies a blank MethodInvokeStepCreateInfo for the user to fill in, and setValue
 * passes the edited object to CreateStep, which calls ConfigurationStorageService to create the
 * step.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [DataContract]
    public class RegisterMethodInvokeStepAction : EditObjectAction
    {
        /// <summary>
        /// Target folder for every step this action creates, captured at construction.
        /// </summary>
        private string folderId;

        public RegisterMethodInvokeStepAction(string folderId, string name, string description, string category, string title)
            : base(name, description, category, title)
        {
            this.folderId = folderId;
            this.getValue = () =>
                {
                    return new MethodInvokeStepCreateInfo();
                };
            this.setValue = CreateStep;
        }

        private void CreateStep(AbstractUserContext userContext, object invokeStepInfo)
        {
            if (invokeStepInfo == null)
            {
                throw new ArgumentNullException("invokeStepInfo");
            }

            // The cast throws if setValue receives anything other than a
            // MethodInvokeStepCreateInfo.
            var createInfo = (MethodInvokeStepCreateInfo)invokeStepInfo;

            // Service-layer create method
            ConfigurationStorageService.Instance.CreateInvokeMethodStep(
                userContext, 
                createInfo.Name, 
                createInfo.ClassName, 
                createInfo.MethodName, 
                false, 
                this.folderId,
                false
            );
        }

        [ValidationRules]
        public class MethodInvokeStepCreateInfo
        {
            /// <summary>
            /// Each field carries EmptyStringRule, and the classifications place all three under
            /// one group, ordered 0 to 2, with class and method in a Method subgroup.
            /// </summary>
            [EmptyStringRule]
            [PropertyClassification(new string[] { "New Invoke Step" }, "Step Name", 0)]
            public string Name { get; set; }

            [EmptyStringRule]
            [PropertyClassification(new string[] { "New Invoke Step", "Method" }, "Class Name", 1)]
            public string ClassName { get; set; }

            [EmptyStringRule]
            [PropertyClassification(new string[] { "New Invoke Step", "Method" }, "Method Name", 2)]
            public string MethodName { get; set; }
        }
    }    
}
