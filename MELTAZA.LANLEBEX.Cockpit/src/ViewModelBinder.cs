/*
 * Extension methods that give a Xamarin.Forms bindable object its view model. Binding registers
 * the view model type on first use, fetches the shared instance and sets it as the binding
 * context. Releasing unregisters the type, so a later bind registers it again.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;

using CommonServiceLocator;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.Cockpit
{
    public static class ViewModelBinder
    {
        public static TViewModel BindViewModel<TViewModel>(this BindableObject bindable) where TViewModel : ViewModelBase
        {
            if (!SimpleIoc.Default.IsRegistered<TViewModel>())
            {
                SimpleIoc.Default.Register<TViewModel>();
            }

            // Lookup goes through ServiceLocator.Current, which finds the registration above only
            // when that locator is backed by SimpleIoc.Default.
            TViewModel viewModel = ServiceLocator.Current.GetInstance<TViewModel>();
            bindable.BindingContext = viewModel;
            return viewModel;
        }

        public static void ReleaseViewModel<TViewModel>(this BindableObject bindable) where TViewModel : ViewModelBase
        {
            SimpleIoc.Default.Unregister<TViewModel>();
        }

        public static TViewModel GetViewModel<TViewModel>(this BindableObject bindable)
        {
            return ServiceLocator.Current.GetInstance<TViewModel>();
        }
    }
}
