/*
 * Declares callbacks for when a view is shown and when it is hidden.
 */
namespace Common.ViewModels
{
    public interface ILifeCycle
    {
        void Shown();

        void Hidden();
    }
}
