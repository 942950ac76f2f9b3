/*
 * Base class of the plugin view models: an observable object that raises property change notices.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace PDFOrganizerWindows.ViewModels;

public abstract class ViewModelBase : ObservableObject
{
}
