using System.Security.Cryptography;

namespace PDFOrganizerWindows.Helpers
{
}
