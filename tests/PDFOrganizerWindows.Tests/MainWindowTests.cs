// The main window as the App builds it, driven by clicks and typing over a library with a Finance (with
// an Invoices and a Utilities folder), a Legal and a custom Projects folder.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.ViewModels;
using Xunit;

namespace PDFOrganizerWindows.Tests;

public class MainWindowTests
{
    private static string _library = "";

    /// <summary>
    /// Builds a fresh library folder with invoice.pdf in Finance, contract.pdf in Legal, and empty
    /// Projects, Finance/Invoices and Finance/Utilities folders. It then writes settings.json under
    /// the test HOME, with LibraryPath pointing at that folder, and starts the window with
    /// keepSavedLibrary set so the path is not blanked. The optional settings text is spliced in
    /// after the Language field, so it must begin with a comma.
    /// </summary>
    private static MainWindow Start(string settings = "")
    {
        _library = TestApp.NewFolder("lib");
        Pdfs.Write(Path.Combine(_library, "Finance", "invoice.pdf"), "Invoice No. 7. Payment due, bank transfer, tax.");
        Pdfs.Write(Path.Combine(_library, "Legal", "contract.pdf"), "Employment contract between the parties, governed by law.");
        Directory.CreateDirectory(Path.Combine(_library, "Projects"));
        Directory.CreateDirectory(Path.Combine(_library, "Finance", "Invoices"));
        Directory.CreateDirectory(Path.Combine(_library, "Finance", "Utilities"));
        Directory.CreateDirectory(Path.Combine(TestApp.Home, ".config", "PDFSort"));
        File.WriteAllText(Path.Combine(TestApp.Home, ".config", "PDFSort", "settings.json"),
            $"{{\"LibraryPath\":\"{_library}\",\"Language\":1{settings}}}");
        var window = TestApp.StartMainWindow(keepSavedLibrary: true);
        // Only the two PDFs become cards, because the folders are empty. Waiting here lets the
        // start-time load of the library finish before any test step runs.
        WaitFor(() => Cards(window).Count == 2);
        return window;
    }

    /// <summary>
    /// Card names in the order the window shows them. The cast fails if FileCards ever holds an
    /// item that is not a FileCardViewModel.
    /// </summary>
    private static List<string> Cards(MainWindow w) =>
        w.FindControl<ItemsControl>("FileCards")!.Items.Cast<FileCardViewModel>().Select(c => c.Name).ToList();

    /// <summary>
    /// Runs pending UI jobs and sleeps 20 ms, up to 250 rounds (about 5 s). The condition is then
    /// asserted once more, so a timeout fails the test instead of letting it go on.
    /// </summary>
    private static void WaitFor(Func<bool> done)
    {
        for (var i = 0; i < 250 && !done(); i++) { Dispatcher.UIThread.RunJobs(); Thread.Sleep(20); }
        Assert.True(done());
    }

    /// <summary>
    /// Layout is updated first so Bounds and TranslatePoint match the current arrangement. The
    /// press and release land at the control's centre in window coordinates, so the click goes
    /// through hit testing like a real one. TranslatePoint returns null, and .Value throws, if the
    /// control is not in the window's visual tree.
    /// </summary>
    private static void Click(MainWindow w, Control c)
    {
        w.UpdateLayout();
        var p = c.TranslatePoint(new Point(c.Bounds.Width / 2, c.Bounds.Height / 2), w)!.Value;
        w.MouseDown(p, MouseButton.Left);
        w.MouseUp(p, MouseButton.Left);
        Dispatcher.UIThread.RunJobs();
    }

    /// <summary>
    /// The first visual descendant in tree order that matches; First throws when nothing matches,
    /// which fails the test.
    /// </summary>
    private static T Find<T>(MainWindow w, Func<T, bool> match) where T : Control =>
        w.GetVisualDescendants().OfType<T>().First(match);

    [AvaloniaFact]
    public void Typing_in_search_narrows_cards_and_sort_by_name_flips_glyph_and_order()
    {
        var w = Start();
        // The sort glyph is the second child of the button's StackPanel content, so a change to
        // that layout breaks this cast.
        var glyph = (TextBlock)((StackPanel)w.FindControl<Button>("SortNameButton")!.Content!).Children[1];
        Assert.Equal(new[] { "contract.pdf", "invoice.pdf" }, Cards(w));
        Assert.Equal("↑", glyph.Text);

        // Names start ascending, with contract before invoice; one click switches to descending
        // and flips the glyph.
        Click(w, w.FindControl<Button>("SortNameButton")!);
        Assert.Equal("↓", glyph.Text);
        Assert.Equal(new[] { "invoice.pdf", "contract.pdf" }, Cards(w));

        // KeyTextInput goes to the focused control, so the search box must take focus first.
        w.FindControl<TextBox>("SearchBox")!.Focus();
        w.KeyTextInput("contr");
        WaitFor(() => Cards(w).SequenceEqual(new[] { "contract.pdf" }));
        w.Close();
    }

    [AvaloniaFact]
    public void Tree_node_filters_cards_and_all_files_entry_brings_them_back_checked()
    {
        var w = Start();
        // The first nav-item toggle in visual order is taken as the All files entry.
        var allFiles = Find<ToggleButton>(w, t => t.Classes.Contains("nav-item"));
        Assert.True(allFiles.IsChecked);

        // The Tag tells the category-selecting button apart from other buttons bound to the same
        // node. Only invoice.pdf remains, since Finance's subfolders are empty.
        Click(w, Find<Button>(w, b => b.DataContext is CategoryNode { Name: "Finance" } && (string?)b.Tag == "category"));
        Assert.Equal(new[] { "invoice.pdf" }, Cards(w));
        Assert.False(allFiles.IsChecked);

        Click(w, allFiles);
        Click(w, allFiles); // a second click on the active entry must not uncheck it
        Assert.Equal(2, Cards(w).Count);
        Assert.True(allFiles.IsChecked);
        w.Close();
    }

    [AvaloniaFact]
    public void Move_menu_moves_the_selected_card_to_built_in_and_custom_targets_whatever_category_is_viewed()
    {
        var w = Start();
        var move = w.FindControl<Button>("MoveSelectedButton")!;
        Assert.False(move.IsVisible);

        // Selects the invoice card by clicking its view, then opens the Move flyout. It picks the
        // one item whose header ends with the target, raises its Click event directly, and waits
        // for the file to appear under the given folders. Single fails if no header, or more than
        // one, matches.
        void MoveTo(string target, params string[] folders)
        {
            Click(w, Find<Controls.FileCardView>(w, c => ((FileCardViewModel)c.DataContext!).Name == "invoice.pdf"));
            Assert.True(move.IsVisible);
            Click(w, move);
            var menu = (MenuFlyout)FlyoutBase.GetAttachedFlyout(move)!;
            Assert.True(menu.IsOpen);
            var item = menu.Items.Cast<MenuItem>().Single(m => ((string)m.Header!).EndsWith(target));
            item.RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            menu.Hide();
            WaitFor(() => File.Exists(Path.Combine([_library, .. folders, "invoice.pdf"])));
        }

        // Each move starts from wherever the previous one left the file: Legal, Finance/Invoices,
        // Projects, then Finance/Utilities.
        MoveTo(" Legal", "Legal");
        MoveTo("Finance / Invoices", "Finance", "Invoices");
        MoveTo("Projects", "Projects");
        // The Projects view now holds the card, so MoveTo can still find and select it there.
        Click(w, Find<Button>(w, b => b.DataContext is CategoryNode { Name: "Projects" } && (string?)b.Tag == "category"));
        MoveTo("Finance / Utilities", "Finance", "Utilities"); // a subcategory Projects does not hold
        w.Close();
    }

    [AvaloniaFact]
    public void Theme_toggle_switches_the_window_to_the_light_palette()
    {
        var w = Start();
        var root = w.FindControl<Panel>("ThemeRoot")!;
        Assert.Equal(ThemeVariant.Dark, w.ActualThemeVariant);

        // The theme button is found by its glyph; after the switch, the sun glyph replaces the
        // moon.
        Click(w, Find<Button>(w, b => b.Content as string == "🌙"));
        // The light class may be applied after a dispatcher round, hence the wait.
        WaitFor(() => root.Classes.Contains("light"));
        Assert.Equal(ThemeVariant.Light, w.ActualThemeVariant);
        Assert.NotNull(Find<Button>(w, b => b.Content as string == "☀️"));
        w.Close();
    }

    [AvaloniaFact]
    public void Scan_target_radios_are_one_group_and_the_ai_indicator_shows_the_provider()
    {
        // Provider 1 with an OpenAI key set, which the indicator is expected to name.
        var w = Start(",\"ActiveProvider\":1,\"OpenAiKeyEncrypted\":\"sk-test\"");
        var radios = w.GetVisualDescendants().OfType<RadioButton>().ToList();
        Assert.Equal(new bool?[] { true, false, false }, radios.Select(r => r.IsChecked));

        // Checking the third radio unchecks the first, which shows the three share one group.
        Click(w, radios[2]);
        Assert.Equal(new bool?[] { false, false, true }, radios.Select(r => r.IsChecked));
        // IsEffectivelyVisible also needs every ancestor to be visible, not just the text block.
        Assert.True(Find<TextBlock>(w, t => t.Text?.Contains("OpenAI") == true).IsEffectivelyVisible);
        w.Close();
    }
}
