/*
 * Holds the message and the plugin configurations shown by the plugin picker dialog, both set once
 * in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFOrganizerWindows.Services;

namespace PDFOrganizerWindows.ViewModels;

public partial class PluginPickerDialogViewModel : ViewModelBase
{
    [ObservableProperty]
    private string? message;

    public IReadOnlyList<PluginConfiguration> Configurations { get; }

    public bool HasConfigurations => Configurations.Count > 0;

    public PluginPickerDialogViewModel(string? message, IEnumerable<PluginConfiguration> configurations)
    {
        Message = message;
        // A null sequence becomes an empty list, so HasConfigurations is false instead of
        // throwing.
        Configurations = configurations?.ToList() ?? new List<PluginConfiguration>();
    }
}
