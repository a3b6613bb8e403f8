/*
 * Resolves a view model of the requested type from the default SimpleIoc container.
 */
using GalaSoft.MvvmLight.Ioc;

namespace Common.ViewModels
{
    public static class Locate
    {
        public static TViewModel ViewModel<TViewModel>()
        {
            return SimpleIoc.Default.GetInstance<TViewModel>();
        }
    }
}
