/*
 * Finds the public types for BaseActionType and fails if any lacks a DataContract attribute,
 * listing those types one per line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace Decisions.UnitTests.Tests.Services
{
    public class PortalActionTests : IUnitTest
    {
        public void AllActionsAreDataContracts()
        {
            // Offenders are collected before asserting, so one run reports all of them instead of
            // stopping at the first.
            var typesWithoutDataContract = new List<Type>();
            foreach (var type in TypeUtilities.FindAllPublicTypes(typeof(BaseActionType)))
            {
                if (type.GetCustomAttribute(typeof(DataContractAttribute)) == null)
                {
                    typesWithoutDataContract.Add(type);
                }
            }
            FrameworkUnitTestAssertion.AssertIsEmpty(typesWithoutDataContract.ToArray(),
                $"The following actions are not marked by DataContract attribute: {String.Join("," + Environment.NewLine, typesWithoutDataContract)}");
        }
    }
}
