/*
 * Lists the supported interface languages, with Russian as value zero.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.Services;

public enum AppLanguage
{
    Russian = 0,
    English = 1,
    German = 2,
    Spanish = 3
}
