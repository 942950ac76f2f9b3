using Avalonia.Input.Platform;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;
using PDFOrganizerWindows.ViewModels;
using UglyToad.PdfPig;

namespace PDFOrganizerWindows
{
    public partial class MainWindowViewModel
    {
    }
}
