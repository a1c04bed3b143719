/*
 * Runs a test action against a temporary DeclaredInterface stored under a fixed folder id, using a
 * fresh GUID as its id and in its name. The finally block deletes it by that id even when the
 * action throws.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;

namespace Decisions.UnitTests.Tests.Design.DesignPattern {
    static class DesignPatternAssert {
        internal static void CreateDesignPattern(Action<DeclaredInterface> action) {
            ORM<DeclaredInterface> orm = new ORM<DeclaredInterface>();
            var id = Guid.NewGuid().ToString();
            try {
                DeclaredInterface declaredInterface = new DeclaredInterface {
                    Id = id,
                    EntityFolderID = "99f95bbf-3ffe-11e4-bee4-902b3460db21",
                    EntityName = "DataDesigner_" + id
                };
                orm.Store(declaredInterface);
                action(declaredInterface);
            }
            finally {
                orm.Delete(id);
            }
        }
       
    }
}
