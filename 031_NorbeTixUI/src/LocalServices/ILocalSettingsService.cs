/*
 * Settings are saved by type or by name, as objects or raw bytes; loads return the requested type.
 */
using System;

namespace NorbeTix.UI.LocalServices
{
    public interface ILocalSettingsService
    {
        T LoadSettings<T>();
        T LoadSettings<T>(String name);
        void SaveSettings(object instance);
        void SaveSettings(String name, object instance);
        void SaveSettings(String name, byte[] buffer);
        void RemoveSettings<T>();
        void RemoveSettings(String name);
    }
}
