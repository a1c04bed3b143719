/*
 * Designer header contracts: initialized with a worker and element registration and asking for a
 * minimum height; extensions add a dock side, a change event and a save step.
 */
using System;
using NorbeTix.UI.Workers;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace NorbeTix.UI.Core
{
    public interface IDesignerHeader
    {
        void Initialize(IBackgroundWorker worker, ElementRegistration registration);

        int RequestedMinHeight { get; }
    }

    public interface IDesignerHeaderEx : IDesignerHeader
    {
        DesignerHeaderDock DockSide { get; }
    }

    public interface IDirtyDesignerHeader : IDesignerHeader
    {
        event Action<IDesignerHeader> SomethingChanged;
    }

    public interface ISaveAwareDesignerHeader : IDesignerHeader
    {
        bool BeforeSave();
        void Save();
    }
}
