// Stand-in for XLabs.Forms.Mvvm: ViewModel (SetProperty, Navigation, OnViewAppearing/Disappearing) and ViewFactory.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace XLabs.Forms.Mvvm
{
    public class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public INavigation Navigation { get; set; }

        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }

        public virtual void OnViewAppearing() { }

        public virtual void OnViewDisappearing() { }
    }

    public static class ViewFactory
    {
        static readonly Dictionary<Type, Type> views = new Dictionary<Type, Type>();

        public static void Register<TView, TViewModel>() where TView : class where TViewModel : class
        {
            lock (views) views[typeof(TViewModel)] = typeof(TView);
        }

        public static TPage CreatePage<TViewModel, TPage>() where TViewModel : class where TPage : class
        {
            Type viewType;
            lock (views)
                if (!views.TryGetValue(typeof(TViewModel), out viewType))
                    throw new InvalidOperationException("Unknown View for ViewModel " + typeof(TViewModel).Name);
            var page = Activator.CreateInstance(viewType);
            var viewModel = Activator.CreateInstance<TViewModel>();
            var p = page as Page;
            var vm = viewModel as ViewModel;
            if (p != null && vm != null)
            {
                vm.Navigation = p.Navigation;
                p.Appearing += (s, e) => vm.OnViewAppearing();
                p.Disappearing += (s, e) => vm.OnViewDisappearing();
            }
            if (page is BindableObject b) b.BindingContext = viewModel;
            return (TPage)page;
        }
    }
}
