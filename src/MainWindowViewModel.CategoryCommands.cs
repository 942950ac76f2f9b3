/*
 * Builds the sidebar category tree and handles the commands that change categories.
 * RefreshCategoryTree assembles a fresh list of nodes with file counts from the library service
 * and the category manager. SyncCategoryTree and SyncCategoryChildren then merge that list into
 * the bound CategoryTree by key, so node objects, expansion and selection carry over between
 * refreshes. HookCategoryNode mirrors each node's expansion into ExpandedCategories, which the
 * sync reads back. The add, rename, delete and icon commands ask the user through a dialog on the
 * main window, update the category manager, create, rename or recycle folders under the library
 * root, and then rebuild the tree.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using CommunityToolkit.Mvvm.Input;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;

namespace PDFOrganizerWindows;

public partial class MainWindowViewModel
{
    /// <summary>
    /// Rebuilds the category tree from the visible built-in categories, their subcategories and the
    /// custom categories, with file counts for each node, and reconciles it with the live tree.
    /// </summary>
    private void RefreshCategoryTree()
    {
        // The list is built in two passes: built-in categories first in enum order, then custom
        // categories in the manager's order. That order becomes the sidebar order after the sync.
        var manager = CategoryManager;
        var desired = new List<CategoryNode>();

        // Other never gets a node of its own.
        var builtInCategories = Enum.GetValues<PDFCategory>().Where(c => c != PDFCategory.Other);
        foreach (var cat in builtInCategories)
        {
            // A hidden built-in category is skipped together with all its children, though its
            // files stay in the library.
            if (manager.IsBuiltInCategoryHidden(cat.ToString()))
                continue;
            
            var emoji = cat.Emoji();
            // The icon is looked up under the enum name, the same key ChangeCategoryIconAsync
            // writes for built-ins, and falls back to the enum's own emoji.
            var catIcon = manager.GetCategoryIcon(cat.ToString(), emoji);
            // The folder name is the current language's, so the displayed name follows the
            // language setting.
            var catName = cat.FolderName();

            // Count starts at 0 and is filled in only after all the children are added.
            var catNode = new CategoryNode(catName, catIcon, 0, false)
            {
                IsBuiltIn = true,
                CategoryId = cat.ToString()
            };
            
            var subcategories = cat.Subcategories();
            foreach (var sub in subcategories)
            {
                if (manager.IsBuiltInSubcategoryHidden(sub.ToString(), cat.ToString()))
                    continue;
                
                // Files assigned to a custom category are left out of every built-in count, even
                // when their Category field matches.
                var subCount = _pdfLibraryService.Files.Count(f => f.Category == cat && f.Subcategory == sub && f.CustomCategoryName == null);
                var subName = sub.FolderName();
                catNode.AddChild(new CategoryNode(subName, "📄", subCount, false) 
                { 
                    IsBuiltIn = true,
                    CategoryId = $"{cat}_{sub}"
                });
            }

            // User-added subcategories of a built-in category come after the built-in ones and are
            // matched to files by name, not by enum value.
            foreach (var subName in manager.GetBuiltInCustomSubcategories(cat))
            {
                // Only files with no enum subcategory count here, and the name match ignores case,
                // so a file with SubcategoryName "receipts" counts under a node named "Receipts".
                var subCount = _pdfLibraryService.Files.Count(f => f.Category == cat && f.CustomCategoryName == null && f.Subcategory == PDFSubcategory.None && string.Equals(f.SubcategoryName, subName, StringComparison.OrdinalIgnoreCase));
                // ParentCategoryId records the owning built-in category, since the id itself holds
                // only the prefix and the subcategory name.
                catNode.AddChild(new CategoryNode(subName, "📄", subCount, false)
                {
                    IsBuiltIn = true,
                    CategoryId = CategoryNode.CustomSubcategoryIdPrefix + subName,
                    ParentCategoryId = cat.ToString()
                });
            }
            
            // The total counts every file of the category outside custom categories, including
            // files in hidden subcategories or with no subcategory, so it can be larger than the
            // sum of its children.
            catNode.Count = _pdfLibraryService.Files.Count(f => f.Category == cat && f.CustomCategoryName == null);
            desired.Add(catNode);
        }
        
        foreach (var customCat in manager.CustomCategories)
        {
            // Custom categories default to a folder icon and carry a prefixed CategoryId, so the
            // sync gives them "B:" keys just like built-ins.
            var catNode = new CategoryNode(customCat, manager.GetCategoryIcon(customCat, "📁"), 0, false) 
            { 
                IsBuiltIn = false,
                CustomCategoryName = customCat,
                CategoryId = CategoryNode.CustomCategoryIdPrefix + customCat
            };
            
            // Custom subcategory nodes get no CategoryId, so the sync keys them by parent and name
            // instead.
            foreach (var subName in manager.GetCustomSubcategories(customCat))
            {
                // Both names are compared without case, so files whose names differ only in letter
                // case count toward the same node.
                var subCount = _pdfLibraryService.Files.Count(f => 
                    string.Equals(f.CustomCategoryName, customCat, StringComparison.OrdinalIgnoreCase) && 
                    string.Equals(f.SubcategoryName, subName, StringComparison.OrdinalIgnoreCase));
                catNode.AddChild(new CategoryNode(subName, "📄", subCount, false) 
                { 
                    IsBuiltIn = false,
                    CustomCategoryName = customCat
                });
            }
            
            catNode.Count = _pdfLibraryService.Files.Count(f => 
                string.Equals(f.CustomCategoryName, customCat, StringComparison.OrdinalIgnoreCase));
            desired.Add(catNode);
        }

        SyncCategoryTree(desired);
    }

    /// <summary>
    /// Reconciles the live tree with a freshly built one, mutating observable nodes in place so that
    /// expanded rows and the selection survive while the counts are updated.
    /// </summary>
    private void SyncCategoryTree(IReadOnlyList<CategoryNode> desired)
    {
        // Drop top-level nodes that no longer exist, preserving source order for the rest.
        var keep = new HashSet<string>(desired.Select(TopLevelTreeKey), StringComparer.Ordinal);
        // Walking backwards keeps the remaining indices valid while items are removed.
        for (int i = CategoryTree.Count - 1; i >= 0; i--)
        {
            if (!keep.Contains(TopLevelTreeKey(CategoryTree[i])))
            {
                CategoryTree.RemoveAt(i);
            }
        }

        // After the removals every live node has a match in desired, so placing each incoming key
        // at its index leaves the tree in desired order. Example: live [A,B,C] and desired [C,A]:
        // B is removed, giving [A,C]; C moves from 1 to 0, giving [C,A]; A is already at 1.
        int index = 0;
        foreach (var incoming in desired)
        {
            // Matching by key rather than by reference lets a freshly built node find the live
            // node it stands for.
            var existing = CategoryTree.FirstOrDefault(n => TopLevelTreeKey(n) == TopLevelTreeKey(incoming));
            if (existing == null)
            {
                // A new node is inserted as built, children included, and hooked so its expansion
                // is tracked.
                CategoryTree.Insert(index, incoming);
                HookCategoryNode(incoming);
            }
            else
            {
                // The existing object keeps its place in the UI, and only its fields and children
                // are updated.
                ApplyNodeContent(existing, incoming);
                SyncCategoryChildren(existing, incoming);
                int currentIndex = CategoryTree.IndexOf(existing);
                if (currentIndex != index)
                {
                    CategoryTree.RemoveAt(currentIndex);
                    CategoryTree.Insert(index, existing);
                }
            }

            index++;
        }

        // Expansion is reapplied from ExpandedCategories after reordering, so new and moved nodes
        // open as recorded.
        foreach (var node in CategoryTree)
        {
            node.ApplyExpandedState(ExpandedCategories);
        }

        // Selection is updated last, once the tree has its final shape.
        UpdateCategorySelection();
    }

    /// <summary>
    /// Applies the same remove, update, insert and reorder pass to one level of children, keyed by
    /// ChildTreeKey; grandchildren are not walked.
    /// </summary>
    private void SyncCategoryChildren(CategoryNode parent, CategoryNode replacement)
    {
        var children = parent.Children;
        var keep = new HashSet<string>(replacement.Children.Select(c => ChildTreeKey(parent, c)), StringComparer.Ordinal);

        for (int i = children.Count - 1; i >= 0; i--)
        {
            if (!keep.Contains(ChildTreeKey(parent, children[i])))
            {
                children.RemoveAt(i);
            }
        }

        int index = 0;
        foreach (var incomingChild in replacement.Children)
        {
            var existing = children.FirstOrDefault(c => ChildTreeKey(parent, c) == ChildTreeKey(parent, incomingChild));
            if (existing == null)
            {
                children.Insert(index, incomingChild);
                HookCategoryNode(incomingChild);
            }
            else
            {
                // A matched child only has its fields copied; its own children are left as they
                // are.
                ApplyNodeContent(existing, incomingChild);
                int currentIndex = children.IndexOf(existing);
                if (currentIndex != index)
                {
                    children.RemoveAt(currentIndex);
                    children.Insert(index, existing);
                }
            }

            index++;
        }
    }

    /// <summary>
    /// Copies display and identity fields only. Children and IsExpanded stay with the target, which
    /// is how expansion and selection survive a refresh.
    /// </summary>
    private static void ApplyNodeContent(CategoryNode target, CategoryNode incoming)
    {
        target.Name = incoming.Name;
        target.Emoji = incoming.Emoji;
        target.Count = incoming.Count;
        target.IsBuiltIn = incoming.IsBuiltIn;
        target.CategoryId = incoming.CategoryId;
        target.CustomCategoryName = incoming.CustomCategoryName;
        target.ParentCategoryId = incoming.ParentCategoryId;
    }

    /// <summary>
    /// Nodes with a CategoryId are keyed by it exactly, and the rest by the lower-cased custom name
    /// or display name. Example: CategoryId "X" gives "B:X", while a node with no id and
    /// CustomCategoryName "Taxes" gives "C:taxes". The prefixes keep the two kinds from colliding.
    /// </summary>
    private static string TopLevelTreeKey(CategoryNode node) =>
        !string.IsNullOrWhiteSpace(node.CategoryId)
            ? "B:" + node.CategoryId
            : "C:" + (node.CustomCategoryName ?? node.Name).ToLowerInvariant();

    /// <summary>
    /// Children without an id are keyed by their parent and their own lower-cased name, so equal
    /// subcategory names under different parents stay distinct. Example: a child "Receipts" under
    /// custom category "Taxes" gives "C:taxes/receipts".
    /// </summary>
    private static string ChildTreeKey(CategoryNode parent, CategoryNode child)
    {
        if (!string.IsNullOrWhiteSpace(child.CategoryId))
        {
            return "B:" + child.CategoryId;
        }

        var owner = (parent.CustomCategoryName ?? parent.CategoryId ?? parent.Name).ToLowerInvariant();
        return "C:" + owner + "/" + child.Name.ToLowerInvariant();
    }

    /// <summary>
    /// Attaches the expansion handler once per node object. Add returning false means the node was
    /// hooked before.
    /// </summary>
    private void HookCategoryNode(CategoryNode node)
    {
        if (!_categoryTreeHooked.Add(node))
        {
            return;
        }

        // The handler writes expansion into ExpandedCategories, which SyncCategoryTree reads back
        // on the next refresh.
        node.PropertyChanged += (s, e) =>
        {
            if (e.PropertyName == nameof(CategoryNode.IsExpanded)
                && s is CategoryNode changedNode)
            {
                if (changedNode.IsExpanded)
                {
                    ExpandedCategories.Add(changedNode.CategoryId);
                }
                else
                {
                    ExpandedCategories.Remove(changedNode.CategoryId);
                }
            }
        };
    }

    /// <summary>
    /// Opens a node and records it so the next sync keeps it open. A null node, as when the lookup
    /// found no match, is ignored.
    /// </summary>
    private void ExpandCategoryNode(CategoryNode? node)
    {
        if (node is null)
        {
            return;
        }

        node.IsExpanded = true;
        // Nodes without an id are opened but not recorded.
        if (!string.IsNullOrWhiteSpace(node.CategoryId))
        {
            ExpandedCategories.Add(node.CategoryId);
        }
    }

    [RelayCommand]
    private async Task AddCategoryAsync()
    {
        // Every command needs the desktop main window to own its dialog and does nothing without
        // one.
        var window = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        if (window == null) return;
        
        var dialog = new Dialogs.InputDialog(
            LocalizationManager.Instance.T("addCategory"),
            LocalizationManager.Instance.T("enterName"),
            "",
            "",
            LocalizationManager.Instance.T("save"),
            LocalizationManager.Instance.T("cancel"));
        
        var name = await dialog.ShowDialogAsync(window);
        // Cancel, an empty entry or spaces alone end the command without changes.
        if (string.IsNullOrWhiteSpace(name))
            return;
        
        name = name.Trim();
        
        // A name the manager already holds is reported as an existing category, and nothing else
        // happens; the library service adds the new one, so its names and status follow.
        if (!CategoryManager.CustomCategories.Contains(name))
        {
            // The manager, the library service, the name lists, the tree and the file list are all
            // refreshed before the folder is made, so a folder error only changes the status
            // message and the category stays added.
            _pdfLibraryService.AddCategory(name);
            RefreshCategoryNames();
            RefreshCategoryTree();
            RefreshFiles();
            StatusMessage = _pdfLibraryService.StatusMessage;

            // Create the category folder on disk right away so it is an actual target for drag
            // and drop even before any file has been assigned to it.
            var libraryRoot = ResolveLibraryRoot();
            if (!string.IsNullOrWhiteSpace(libraryRoot))
            {
                try
                {
                    // CreateDirectory does nothing if the folder already exists.
                    Directory.CreateDirectory(Path.Combine(libraryRoot, name));
                }
                catch (Exception ex)
                {
                    StatusMessage = LocalizationManager.Instance.T("errorCreatingFolder", ex.Message);
                }
            }
        }
        else
        {
            StatusMessage = LocalizationManager.Instance.T("categoryExists", name);
        }
    }

    [RelayCommand]
    private async Task RenameCategoryAsync(string? categoryName)
    {
        if (string.IsNullOrWhiteSpace(categoryName))
            return;
        
        var window = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        if (window == null) return;
        
        var dialog = new Dialogs.InputDialog(
            LocalizedRename,
            LocalizedRename,
            "",
            categoryName,
            LocalizedSave,
            LocalizedCancel);
        
        var newName = await dialog.ShowDialogAsync(window);
        // The check uses the trimmed new name and ignores case, so a change of letter case alone
        // counts as no change.
        if (string.IsNullOrWhiteSpace(newName) || string.Equals(newName.Trim(), categoryName, StringComparison.OrdinalIgnoreCase))
            return;

        // Custom categories are the only ones that can be renamed.
        var manager = CategoryManager;
        // From here on the stored spelling is used, since categoryName may differ from it in case.
        var existingName = manager.CustomCategories.FirstOrDefault(name => string.Equals(name, categoryName, StringComparison.OrdinalIgnoreCase));
        if (existingName == null)
        {
            StatusMessage = LocalizationManager.Instance.T("cannotRenameSystemCategory");
            return;
        }

        newName = newName.Trim();
        // A name the manager would refuse as a duplicate stops here, before any folder is moved.
        if (manager.CustomCategories.Contains(newName))
        {
            StatusMessage = LocalizationManager.Instance.T("categoryExists", newName);
            return;
        }

        // Physically rename the folder first so files stay where the category points them.
        var libraryRoot = ResolveLibraryRoot();
        // Without a library root only the manager entry is renamed.
        if (!string.IsNullOrWhiteSpace(libraryRoot))
        {
            try
            {
                var sourceFolder = Path.Combine(libraryRoot, existingName);
                var destinationFolder = Path.Combine(libraryRoot, newName);
                // RenameDirectory fills moves with old and new path pairs, which MigratePathStores
                // then applies to stored paths.
                var moves = new List<(string, string)>();
                RenameDirectory(sourceFolder, destinationFolder, moves);
                MigratePathStores(moves);
                RefreshFiles();
            }
            catch (Exception ex)
            {
                // On a folder error the command stops before the manager is touched, so the
                // category keeps its old name.
                StatusMessage = LocalizationManager.Instance.T("errorRenamingFolder", ex.Message);
                return;
            }
        }

        if (manager.RenameCustomCategory(existingName, newName))
        {
            RefreshCategoryNames();
            RefreshCategoryTree();
            SetSelectedCategory("All Files");
            StatusMessage = LocalizationManager.Instance.T("categoryRenamed", newName);
        }
    }

    [RelayCommand]
    private async Task AddSubcategoryAsync(string? categoryName)
    {
        if (string.IsNullOrWhiteSpace(categoryName))
            return;
        
        var window = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        if (window == null) return;
        
        var dialog = new Dialogs.InputDialog(
            LocalizationManager.Instance.T("addSubcategory"),
            LocalizationManager.Instance.T("enterName"),
            "",
            "",
            LocalizationManager.Instance.T("save"),
            LocalizationManager.Instance.T("cancel"));
        
        var name = await dialog.ShowDialogAsync(window);
        if (string.IsNullOrWhiteSpace(name))
            return;
        name = name.Trim();
        
        var manager = CategoryManager;
        var libraryRoot = ResolveLibraryRoot();
        
        // The target is resolved in order: an existing custom category, then a name that matches
        // no built-in folder, which is registered as a new custom category, then a built-in
        // category.
        var actualCategory = manager.CustomCategories.FirstOrDefault(cat => string.Equals(cat, categoryName, StringComparison.OrdinalIgnoreCase));
        if (actualCategory == null && !string.IsNullOrWhiteSpace(categoryName) && categoryName.FromFolderName() == PDFCategory.Other)
        {
            manager.AddCustomCategory(categoryName);
            actualCategory = categoryName;
        }
        
        if (actualCategory != null)
        {
            if (manager.AddCustomSubcategory(name, actualCategory))
            {
                if (!string.IsNullOrWhiteSpace(libraryRoot))
                {
                    try
                    {
                        // The category folder is created as well, since a category registered just
                        // above may not have one yet.
                        Directory.CreateDirectory(Path.Combine(libraryRoot, actualCategory));
                        Directory.CreateDirectory(Path.Combine(libraryRoot, actualCategory, name));
                    }
                    catch (Exception ex)
                    {
                        StatusMessage = LocalizationManager.Instance.T("errorCreatingSubfolder", ex.Message);
                    }
                }
                
                RefreshCategoryTree();
                // The tree was rebuilt, so the parent is looked up again in the new tree before it
                // is expanded.
                ExpandCategoryNode(CategoryTree.FirstOrDefault(n => string.Equals(n.CustomCategoryName, actualCategory, StringComparison.OrdinalIgnoreCase)));
                StatusMessage = LocalizationManager.Instance.T("subcategoryAdded", name);
            }
            else
            {
                StatusMessage = LocalizationManager.Instance.T("subcategoryExists");
            }
            return;
        }
        
        var builtInCategory = categoryName.FromFolderName();
        if (builtInCategory == PDFCategory.Other)
            return;
        // A name that matches a built-in subcategory folder is rejected before the manager is
        // asked.
        if (builtInCategory.Subcategories().Any(sub => sub.MatchesFolder(name)))
        {
            StatusMessage = LocalizationManager.Instance.T("subcategoryExists");
            return;
        }
        
        if (manager.AddBuiltInCustomSubcategory(builtInCategory, name))
        {
            if (!string.IsNullOrWhiteSpace(libraryRoot))
            {
                try
                {
                    // The subfolder goes under the built-in category's folder name for the current
                    // language.
                    var categoryFolder = Path.Combine(libraryRoot, builtInCategory.FolderName());
                    Directory.CreateDirectory(Path.Combine(categoryFolder, name));
                }
                catch (Exception ex)
                {
                    StatusMessage = LocalizationManager.Instance.T("errorCreatingSubfolder", ex.Message);
                }
            }
            
            RefreshCategoryTree();
            // Built-in parents are found by their enum name in CategoryId.
            ExpandCategoryNode(CategoryTree.FirstOrDefault(n => n.CategoryId == builtInCategory.ToString()));
            StatusMessage = LocalizationManager.Instance.T("subcategoryAdded", name);
        }
        else
        {
            StatusMessage = LocalizationManager.Instance.T("subcategoryExists");
        }
    }

    [RelayCommand]
    private async Task DeleteCategoryAsync(string? categoryName)
    {
        if (string.IsNullOrWhiteSpace(categoryName))
            return;
        
        var manager = CategoryManager;
        // Only custom categories can be deleted, and the check ignores case.
        if (!manager.CustomCategories.Contains(categoryName, StringComparer.OrdinalIgnoreCase))
        {
            StatusMessage = LocalizationManager.Instance.T("cannotDeleteSystemCategory");
            return;
        }
        
        var window = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        if (window == null) return;
        
        var confirmed = await new Dialogs.ConfirmationDialog(
            LocalizedDeleteCategory,
            LocalizationManager.Instance.T("deleteCategoryConfirm", categoryName)).ShowDialogAsync(window);
        if (!confirmed) return;
        
        // The stored spelling is used for the manager, the message and the folder path.
        var actualName = manager.CustomCategories.First(name => string.Equals(name, categoryName, StringComparison.OrdinalIgnoreCase));
        manager.RemoveCustomCategory(actualName);
        
        RefreshCategoryNames();
        RefreshCategoryTree();
        SetSelectedCategory("All Files");
        StatusMessage = LocalizationManager.Instance.T("categoryDeleted", actualName);

        // Move the category's folder to the Recycle Bin as well, so removing a category also
        // disposes of its folder contents instead of leaving an orphaned folder behind.
        var libraryRoot = ResolveLibraryRoot();
        // The folder is recycled only when a library root is set and the folder exists; otherwise
        // only the category entry is removed.
        if (!string.IsNullOrWhiteSpace(libraryRoot))
        {
            var categoryFolder = Path.Combine(libraryRoot, actualName);
            if (Directory.Exists(categoryFolder))
            {
                FileOperationsService.DeleteToRecycleBin(categoryFolder);
            }
        }
    }

    [RelayCommand]
    private async Task ChangeCategoryIconAsync(string? categoryName)
    {
        if (string.IsNullOrWhiteSpace(categoryName))
            return;
        
        var window = (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
        if (window == null) return;
        
        var manager = CategoryManager;
        var existingName = manager.CustomCategories.FirstOrDefault(cat => string.Equals(cat, categoryName, StringComparison.OrdinalIgnoreCase));
        // The icon key is the stored custom name, else the enum name of a matching built-in, else
        // the name as given. These are the same keys RefreshCategoryTree reads.
        string storageKey;
        if (existingName != null)
        {
            storageKey = existingName;
        }
        else
        {
            var builtIn = categoryName.FromFolderName();
            storageKey = builtIn != PDFCategory.Other ? builtIn.ToString() : categoryName;
        }
        
        var dialog = new Dialogs.EmojiDialog(
            LocalizedChangeIcon,
            LocalizedEnterEmoji,
            LocalizedSave,
            LocalizedCancel,
            manager.GetCategoryIcon(storageKey, "📁"));
        
        var emoji = await dialog.ShowDialogAsync(window);
        if (string.IsNullOrWhiteSpace(emoji))
            return;
        
        // The category is looked up again after the dialog, so the icon is written against the
        // list as it stands when the dialog closes.
        manager = CategoryManager;
        existingName = manager.CustomCategories.FirstOrDefault(cat => string.Equals(cat, categoryName, StringComparison.OrdinalIgnoreCase));
        if (existingName != null)
        {
            if (manager.SetCategoryIcon(existingName, emoji))
            {
                RefreshCategoryTree();
                StatusMessage = LocalizationManager.Instance.T("categoryIconChanged", categoryName);
            }
            return;
        }
        
        var builtInCategory = categoryName.FromFolderName();
        var setKey = builtInCategory != PDFCategory.Other ? builtInCategory.ToString() : categoryName;
        if (manager.SetCategoryIcon(setKey, emoji))
        {
            // When the icon went to an enum key, any icon saved under the display name is dropped
            // so only one key holds it. Example: display name "X" that maps to enum Y sets the
            // icon on "Y" and removes it from "X".
            if (!string.Equals(setKey, categoryName, StringComparison.Ordinal))
            {
                manager.RemoveCategoryIcon(categoryName);
            }
            RefreshCategoryTree();
            StatusMessage = LocalizationManager.Instance.T("categoryIconChanged", categoryName);
        }
    }
}
