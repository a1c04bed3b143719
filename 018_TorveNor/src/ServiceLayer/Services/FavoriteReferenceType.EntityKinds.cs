/*
 * Kinds of item a favorite can reference, from folders and actions to reports; values follow
 * declaration order.
 */
using System;

namespace TorveNor.ServiceLayer.Services
{
    public enum FavoriteReferenceType
    {
        Folder,
        Action,
        DataSource,
        Step,
        RuleStep,
        FormControl,
        PageControl,
        Entity,
        Report,
    }
}
