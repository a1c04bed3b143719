/*
 * Entity contract for design patterns: report the pattern id, check whether a pattern can apply,
 * apply one by id, unapply it, and react to changes.
 */
namespace TorveNor.Design.DesignPattern
{
    public interface IDesignPatternEntity
    {
        string GetDesignPatternId();
        bool CanApplyDesignPattern();
        void ApplyDesignPattern(string patternId);
        void UnApplyDesignPattern();
        void OnDesignPatternChanged();
    }
}
