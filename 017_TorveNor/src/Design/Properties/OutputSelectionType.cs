/*
 * Single or multiple selection choice; SingleSelect is the zero value.
 */
using System;

namespace TorveNor.Design.Properties
{
    public enum OutputSelectionType
    {
        SingleSelect,
        MultipleSelect
    }
}
