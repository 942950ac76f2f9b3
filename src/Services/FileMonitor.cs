using Avalonia.Threading;
using PDFOrganizerWindows.Helpers;
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.Services
{
}
