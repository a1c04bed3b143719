/*
 * Single Load method taking a name and a Stream, returning a bool.
 */
using System.Windows;
using System.IO;

namespace TorveNor.SL
{
    public interface ILocalStorage
    {
        bool Load(string name, Stream stream);
    }
}
