/*
 * Code-behind for the main window that wires drag-and-drop, right-click menus and the theme class
 * to the MainWindowViewModel held in DataContext. Files dropped anywhere on the window are
 * imported through HandleDroppedFilesAsync. PDFs dropped on a category tree node or an AI stats
 * item are moved there instead. Drags that started inside the app are recognised by a custom data
 * format or the view model's HasInternalDrag flag. Those drags are never imported. Every handler
 * reads the view model from DataContext when it runs and does nothing if it is missing.
 */
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using CommunityToolkit.Mvvm.Input;
using PDFOrganizerWindows.Controls;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.ViewModels;

namespace PDFOrganizerWindows;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        SetWindowIcon();

        // The code-built item templates and panels of the tree, the AI tiles and the file cards.
        CategoryTreeControl.ItemTemplate = new FuncDataTemplate<object>((_, _) => CategoryItemTemplate.Build(null));
        AiStatsControl.ItemsPanel = HorizontalWrapPanelTemplate;
        AiStatsControl.ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildCategoryTile());
        FileCards.ItemsPanel = new FuncTemplate<Panel?>(BuildFilesPanel);
        FileCards.ItemTemplate = new FuncDataTemplate<object>((_, _) => BuildFileCard());

        // Direct|Bubble lets the window see drag events that bubble up from its children. These
        // are added without handledEventsToo, so they skip events a child handler already marked
        // handled.
        AddHandler(DragDrop.DragOverEvent, MainWindow_DragOver, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        AddHandler(DragDrop.DropEvent,    MainWindow_Drop,      RoutingStrategies.Direct | RoutingStrategies.Bubble);
        AddHandler(DragDrop.DragLeaveEvent, MainWindow_DragLeave, RoutingStrategies.Direct | RoutingStrategies.Bubble);

        ConnectThemeBinding();
        MoveSelectedButton.Click += MoveSelectedButton_Click;

        if (CategoryTreeControl is not null)
        {
            // The tree and AI panel handlers always mark DragOver handled, so the window's overlay
            // logic does not run while the pointer is over them. A drop they accept is handled
            // before the window sees it.
            CategoryTreeControl.AddHandler(DragDrop.DragOverEvent, CategoryTree_DragOver, RoutingStrategies.Direct | RoutingStrategies.Bubble);
            CategoryTreeControl.AddHandler(DragDrop.DropEvent, CategoryTree_Drop, RoutingStrategies.Direct | RoutingStrategies.Bubble);
            CategoryTreeControl.AddHandler(InputElement.PointerPressedEvent, CategoryTree_PointerPressed, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        }

        if (AiStatsControl is not null)
        {
            AiStatsControl.AddHandler(DragDrop.DragOverEvent, AiPanel_DragOver, RoutingStrategies.Direct | RoutingStrategies.Bubble);
            AiStatsControl.AddHandler(DragDrop.DropEvent, AiPanel_Drop, RoutingStrategies.Direct | RoutingStrategies.Bubble);
        }

        // Each time the window gains focus, the view model is notified, but only if it is already
        // the DataContext.
        Activated += (_, _) =>
        {
            if (DataContext is MainWindowViewModel vm)
            {
                vm.OnWindowActivated();
            }
        };
    }

    private void SetWindowIcon()
    {
        try
        {
            // A missing or unreadable icon asset is logged and the window keeps its default icon,
            // so construction never fails here.
            using var stream = Avalonia.Platform.AssetLoader.Open(new System.Uri("avares://PDFOrganizerWindows/Assets/AppIcon.ico"));
            Icon = new Avalonia.Controls.WindowIcon(stream);
        }
        catch (System.Exception ex)
        {
            PDFOrganizerWindows.Services.AppLogger.Error("MainWindow.Icon", ex);
        }
    }

    private void ConnectThemeBinding()
    {
        // This is queued on the UI thread, so it runs after the constructor returns, when
        // DataContext may already be set. If it still is not a MainWindowViewModel then, no theme
        // subscription is ever made.
        Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
        {
            if (DataContext is not MainWindowViewModel viewModel) return;
            
            // Removing before the conditional add keeps at most one "light" class on ThemeRoot.
            ThemeRoot.Classes.Remove("light"); 
            if (viewModel.IsLightTheme) ThemeRoot.Classes.Add("light");

            viewModel.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName == nameof(MainWindowViewModel.IsLightTheme))
                {
                    // The change notification may arrive off the UI thread, so the class update is
                    // marshalled back before it touches ThemeRoot.
                    Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        ThemeRoot.Classes.Remove("light");
                        if (viewModel.IsLightTheme) ThemeRoot.Classes.Add("light");
                    });
                }
            }; 
        });
    }
    protected override void OnClosed(System.EventArgs e)
    {
        (DataContext as MainWindowViewModel)?.Dispose();
        base.OnClosed(e);
    }

    private async void MainWindow_Drop(object? sender, DragEventArgs e)
    {
        // The overlay is hidden first, so it disappears even when the drop is ignored below.
        UpdateDropOverlay(false);

        var viewModel = DataContext as MainWindowViewModel;
        // Documents dragged out of the app's own lists must not be re-imported as new files.
        if (e.Data.Contains(FileCardView.CustomDragFormat) ||
            (viewModel?.HasInternalDrag == true))
        {
            return;
        }

        if (viewModel is null) return;

        var paths = ReadDroppedPaths(e);
        if (paths is null) return;

        await viewModel.HandleDroppedFilesAsync(paths);
        e.Handled = true;
    }

    private void MainWindow_DragOver(object? sender, DragEventArgs e)
    {
        var isInternalDrag = e.Data.Contains(FileCardView.CustomDragFormat) ||
                             (DataContext is MainWindowViewModel vm && vm.HasInternalDrag);

        // Example: an internal drag gives Move, Explorer files give Copy, and plain text gives
        // None.
        e.DragEffects = isInternalDrag
            ? DragDropEffects.Move
            : (HasExternalFiles(e) ? DragDropEffects.Copy : DragDropEffects.None);
        e.Handled = true;

        var showOverlay = !isInternalDrag && HasExternalFiles(e);
        UpdateDropOverlay(showOverlay);
    }

    private void MainWindow_DragLeave(object? sender, DragEventArgs e)
    {
        UpdateDropOverlay(false);
        e.Handled = true;
    }

    private void UpdateDropOverlay(bool show)
    {
        // DragOver fires repeatedly, so the property is written only when visibility actually
        // changes.
        if (DropOverlay is not null && DropOverlay.IsVisible != show)
        {
            DropOverlay.IsVisible = show;
        }
    }

    private void CategoryTree_PointerPressed(object? sender, PointerPressedEventArgs e)
    {
        if (e.GetCurrentPoint(this).Properties.PointerUpdateKind != PointerUpdateKind.RightButtonPressed ||
            DataContext is not MainWindowViewModel viewModel)
            return;

        // The press usually lands on an inner element such as a TextBlock, so the search walks up
        // to the enclosing Button. That button's Tag and DataContext identify the node.
        var button = FindCategoryTreeButton(e.Source);
        if (button?.Tag is not string tag || button.DataContext is not CategoryNode node)
            return;

        // Only the exact tag "subcategory" gives the subcategory menu. Any other string tag gives
        // the full category menu.
        bool isSubcategory = string.Equals(tag, "subcategory", System.StringComparison.Ordinal);

        var menu = BuildCategoryContextMenu(viewModel, node, isSubcategory);
        menu.Open(button);
        e.Handled = true;
    }

    private static Button? FindCategoryTreeButton(object? source)
    {
        var visual = source as StyledElement;
        while (visual is not null)
        {
            if (visual is Button b)
                return b;
            
            // This stops at the first Button ancestor, whatever kind it is. The caller's Tag and
            // DataContext checks reject unrelated buttons.
            visual = (visual as Visual)?.Parent;
        }

        return null;
    }

    private static ContextMenu BuildCategoryContextMenu(
        MainWindowViewModel viewModel,
        CategoryNode node,
        bool isSubcategory)
    {
        var loc = PDFOrganizerWindows.Services.LocalizationManager.Instance;
        var menu = new ContextMenu();

        if (isSubcategory)
        {
            menu.ItemsSource = new object[]
            {
                CreateMenuItem(loc.T("rename"),          viewModel.RenameSubcategoryCommand,  node.Name),
                CreateMenuItem(loc.T("deleteSubcategory"),   viewModel.DeleteSubcategoryCommand,  node.Name)
            };
        }
        else
        {
            menu.ItemsSource = new object[]
            {
                CreateMenuItem(loc.T("rename"),   viewModel.RenameCategoryCommand,  node.Name),
                CreateMenuItem(loc.T("addSubcategory"),    viewModel.AddSubcategoryCommand,  node.CustomCategoryName ?? node.Name),
                CreateMenuItem(loc.T("changeIcon"),   viewModel.ChangeCategoryIconCommand, node.Name),
                new Avalonia.Controls.Separator(),
                CreateMenuItem(loc.T("deleteCategory"),    viewModel.DeleteCategoryCommand, node.Name)
            };
        }

        return menu;
    }

    /// <summary>
    /// The move targets: custom categories and the subcategories the user added (under a custom
    /// category, or prefixed under a built-in one) by name through the string commands; built-in
    /// categories and their "Category_Subcategory" children through MoveSelectedAsync.
    /// </summary>
    private void MoveSelectedButton_Click(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not MainWindowViewModel viewModel)
            return;

        var flyout = new MenuFlyout();
        foreach (var node in viewModel.CategoryTree)
        {
            if (!node.IsBuiltIn)
                flyout.Items.Add(CreateMenuItem($"{node.Emoji} {node.Name}", viewModel.MoveSelectedToCustomCategoryCommand, node.Name));
            else if (Enum.TryParse<PDFCategory>(node.CategoryId, out var category))
                flyout.Items.Add(CreateMenuItem($"{node.Emoji} {node.Name}", new AsyncRelayCommand(() => viewModel.MoveSelectedAsync(category)), node.Name));
            foreach (var child in node.Children)
            {
                if (!node.IsBuiltIn || child.CategoryId.StartsWith(CategoryNode.CustomSubcategoryIdPrefix))
                    flyout.Items.Add(CreateMenuItem($"{node.Emoji} {node.Name} / {child.Name}", viewModel.MoveSelectedToCustomSubcategoryCommand, child.Name));
                else if (Enum.TryParse<PDFSubcategory>(child.CategoryId[(child.CategoryId.IndexOf('_') + 1)..], out var subcategory))
                    flyout.Items.Add(CreateMenuItem($"{node.Emoji} {node.Name} / {child.Name}", new AsyncRelayCommand(() => viewModel.MoveSelectedAsync(subcategory)), child.Name));
            }
        }

        // Attached rather than the button's own Flyout, so the menu is built before it opens.
        Avalonia.Controls.Primitives.FlyoutBase.SetAttachedFlyout(MoveSelectedButton, flyout);
        Avalonia.Controls.Primitives.FlyoutBase.ShowAttachedFlyout(MoveSelectedButton);
    }

    private static MenuItem CreateMenuItem(
        string header,
        System.Windows.Input.ICommand command,
        string parameter) =>
        new()
        {
            Header         = header,
            Command        = command,
            CommandParameter = parameter
        };

    private static bool HasExternalFiles(DragEventArgs e) =>
        e.Data.Contains(Avalonia.Input.DataFormats.Files) ||
        e.Data.Contains(Avalonia.Input.DataFormats.FileNames);

    /// <summary>
    /// Both formats are read, each in its own try, so a failure reading one does not discard paths
    /// from the other. Paths are not filtered by extension here. Null means nothing usable was
    /// dropped.
    /// </summary>
    private static List<string>? ReadDroppedPaths(DragEventArgs e)
    {
        if (!HasExternalFiles(e))
            return null;

        var collected = new List<string>();

        try
        {
            if (e.Data.Contains(Avalonia.Input.DataFormats.Files))
            {
                var files = e.Data.GetFiles();
                if (files is not null)
                    collected.AddRange(files.Select(f => f.Path.LocalPath));
            }
        }
        catch (System.Exception ex)
        {
            PDFOrganizerWindows.Services.AppLogger.Error("MainWindow.ReadDroppedPaths.GetFiles", ex);
        }

        try
        {
            if (e.Data.Contains(Avalonia.Input.DataFormats.FileNames))
            {
                var names = e.Data.GetFileNames();
                if (names is not null)
                    collected.AddRange(names);
            }
        }
        catch (System.Exception ex)
        {
            PDFOrganizerWindows.Services.AppLogger.Error("MainWindow.ReadDroppedPaths.GetFileNames", ex);
        }

        // This removes duplicates case-insensitively and keeps the first spelling. Example:
        // "C:\A.pdf" then "c:\a.pdf" yields only "C:\A.pdf". Blank entries are skipped.
        var unique = new List<string>(collected.Count);
        foreach (var path in collected)
        {
            if (!string.IsNullOrWhiteSpace(path) &&
                !unique.Any(existing => string.Equals(existing, path,
                                 System.StringComparison.OrdinalIgnoreCase)))
            {
                unique.Add(path);
            }
        }

        return unique.Count > 0 ? unique : null;
    }

    private static bool TryGetDroppedPdfPaths(DragEventArgs e, out List<string> paths)
    {
        // paths is always non-null on return, even when false is returned.
        paths = new List<string>();
        if (!e.Data.Contains(Avalonia.Input.DataFormats.Files) &&
            !e.Data.Contains(Avalonia.Input.DataFormats.FileNames))
        {
            return false;
        }

        // Only the FileNames format is read. If the data offers only Files, this can be null and
        // the method returns false.
        var items = e.Data.GetFileNames();
        if (items is null) return false;

        // Example: "scan.PDF" is kept, while "scan.pdf.bak" and "notes.txt" are dropped.
        paths.AddRange(items.Where(path =>
            !string.IsNullOrWhiteSpace(path) &&
            path.EndsWith(".pdf", System.StringComparison.OrdinalIgnoreCase)));

        return paths.Count > 0;
    }

    private static List<string>? ResolveDroppedPdfPaths(MainWindowViewModel viewModel, DragEventArgs e)
    {
        // Paths from an in-app drag take priority. If none of them end in .pdf, the data object is
        // tried instead.
        if (viewModel.HasInternalDrag)
        {
            var internalPaths = viewModel.InternalDragPaths
                                         .Where(path => path.EndsWith(".pdf", System.StringComparison.OrdinalIgnoreCase))
                                         .ToList();
            if (internalPaths.Count > 0)
                return internalPaths;
        }

        return TryGetDroppedPdfPaths(e, out var paths) ? paths : null;
    }

    private static T? FindDroppableTarget<T>(DragEventArgs e) where T : class
    {
        // The walk starts at the element under the pointer and returns the first DataContext of
        // type T. Empty space whose ancestors carry only the window view model yields null, and
        // the drop is left unhandled.
        for (var node = e.Source as StyledElement; node is not null; node = node.Parent)
        {
            if (node.DataContext is T target)
                return target;
        }

        return null;
    }

    private static void SetMoveDragEffect(
        MainWindowViewModel? viewModel,
        DragEventArgs e)
    {
        var isInternal = e.Data.Contains(FileCardView.CustomDragFormat) || (viewModel?.HasInternalDrag == true);

        // External drags that offer only FileNames get None here, even though the window handler
        // would show Copy.
        e.DragEffects = isInternal || e.Data.Contains(Avalonia.Input.DataFormats.Files)
            ? DragDropEffects.Move
            : DragDropEffects.None;

        e.Handled = true;
    }

    private void CategoryTree_DragOver(object? sender, DragEventArgs e)
    {
        SetMoveDragEffect(DataContext as MainWindowViewModel, e);
    }

    private async void CategoryTree_Drop(object? sender, DragEventArgs e)
    {
        if (DataContext is not MainWindowViewModel viewModel)
            return;

        var paths = ResolveDroppedPdfPaths(viewModel, e);
        if (paths is null)
            return;

        var node = FindDroppableTarget<CategoryNode>(e);
        if (node is null)
            return;

        // Handled is set before the first await, so it takes effect while the event is still
        // routing. The window's import handler does not also run.
        e.Handled = true;
        try
        {
            await viewModel.MoveDroppedFilesToCategoryAsync(paths, node);
        }
        catch (System.Exception ex)
        {
            PDFOrganizerWindows.Services.AppLogger.Error("MainWindow.CategoryTree_Drop", ex);
        }
    }

    private void AiPanel_DragOver(object? sender, DragEventArgs e)
    {
        SetMoveDragEffect(DataContext as MainWindowViewModel, e);
    }

    private async void AiPanel_Drop(object? sender, DragEventArgs e)
    {
        if (DataContext is not MainWindowViewModel viewModel)
            return;

        var paths = ResolveDroppedPdfPaths(viewModel, e);
        if (paths is null)
            return;

        // Drops are accepted only over an element whose DataContext is a CategoryStatItem. The
        // panel background is rejected.
        var target = FindDroppableTarget<CategoryStatItem>(e);
        if (target is null)
            return;

        // As in the tree drop, this stops the window from also importing the same files.
        e.Handled = true;
        try
        {
            await viewModel.MoveDroppedFilesToAiCategoryAsync(paths, target);
        }
        catch (System.Exception ex)
        {
            PDFOrganizerWindows.Services.AppLogger.Error("MainWindow.AiPanel_Drop", ex);
        }
    }
}
