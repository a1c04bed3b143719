/*
 * Hooks or unhooks all event handlers on a target of type T.
 */
namespace TorveNor.Design.Flow.Service;

public interface IDesignerEditService<T>
{
    void UnhookAllEvents(T target);

    void HookAllEvents(T target);
}
