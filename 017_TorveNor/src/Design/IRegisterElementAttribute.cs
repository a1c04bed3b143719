/*
 * Attribute contract that registers a given Type for a user context.
 */
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Design
{
    public interface IRegisterElementAttribute
    {
        void DoRegister(AbstractUserContext userContext, Type typeToRegister);
    }
}
