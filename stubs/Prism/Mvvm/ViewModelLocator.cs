// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
// Attached property AutoWireViewModel: sets a view's DataContext to the view model found by
// convention (X.Views.Name -> X.ViewModels.NameViewModel, same assembly) and resolved from the
// container that PrismApplication hands over through Resolver.
using System.ComponentModel;
using System.Windows;

namespace Prism.Mvvm;

public static class ViewModelLocator
{
    public static readonly DependencyProperty AutoWireViewModelProperty =
        DependencyProperty.RegisterAttached(
            "AutoWireViewModel",
            typeof(bool),
            typeof(ViewModelLocator),
            new PropertyMetadata(false, OnAutoWireViewModelChanged));

    public static bool GetAutoWireViewModel(DependencyObject obj)
    {
        return (bool)obj.GetValue(AutoWireViewModelProperty);
    }

    public static void SetAutoWireViewModel(DependencyObject obj, bool value)
    {
        obj.SetValue(AutoWireViewModelProperty, value);
    }

    /// <summary>Creates view models; set by PrismApplication before the shell is created.</summary>
    internal static Func<Type, object> Resolver { get; set; }

    private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is true && d is FrameworkElement view && !DesignerProperties.GetIsInDesignMode(view))
            Wire(view);
    }

    private static void Wire(FrameworkElement view)
    {
        // No resolver outside a running PrismApplication (e.g. a designer): nothing to wire with.
        if (Resolver == null)
            return;

        Type viewType = view.GetType();
        string viewModelName = viewType.FullName.Replace(".Views.", ".ViewModels.") + "ViewModel";
        Type viewModelType = viewType.Assembly.GetType(viewModelName);
        if (viewModelType == null)
            throw new InvalidOperationException(
                $"AutoWireViewModel is set on {viewType.FullName}, but its assembly has no type {viewModelName}.");

        view.DataContext = Resolver(viewModelType);
    }
}
