/*
 * Builds the sidebar's category tree and keeps it in step with the library. BuildTree makes one
 * root per built-in category except Other, then one root per user category, each with subcategory
 * children and file counts taken from the library service's file list. Expand state lives in a set
 * that outlives each rebuild. Selecting a node marks it active and raises CategorySelected. Adding
 * or removing a user category goes through the category manager and then rebuilds the tree. The
 * view answers AddCategoryRequested and calls back into AddCustomCategory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;

namespace PDFOrganizerWindows.ViewModels
{
    public partial class SidebarViewModel : ObservableObject
    {
        private readonly IPdfLibraryService _pdfLibraryService;
        /// <summary>
        /// Loaded once in the constructor, so user categories come from its state as held in
        /// memory, not from a fresh load on each rebuild.
        /// </summary>
        private readonly CustomCategoryManager _customCategoryManager;
        private readonly LocalizationManager _localization;

        [ObservableProperty] private ObservableCollection<CategoryNode> _categoryTree = new();
        [ObservableProperty] private CategoryNode? _selectedCategory;
        /// <summary>
        /// Keyed by CategoryId and kept across rebuilds, so a rebuilt tree can reopen the nodes the
        /// user had expanded.
        /// </summary>
        [ObservableProperty] private HashSet<string> _expandedCategories = new();

        // Evento para solicitar selección de categoría
        public event Action<CategoryNode?>? CategorySelected;
        /// <summary>
        /// Raised by the AddCategory command. This class does not collect the name; the handler
        /// must supply it through AddCustomCategory.
        /// </summary>
        public event Action? AddCategoryRequested;

        public SidebarViewModel(IPdfLibraryService pdfLibraryService, LocalizationManager localization)
        {
            _pdfLibraryService = pdfLibraryService;
            _localization = localization;
            _customCategoryManager = CustomCategoryManager.Load();
            BuildTree();
        }

        /// <summary>
        /// Discards and recreates every node, so node objects from an earlier build, including
        /// SelectedCategory, are not part of the new tree.
        /// </summary>
        public void BuildTree()
        {
            CategoryTree.Clear();

            var allFiles = _pdfLibraryService.Files;

            // Construir nodos de categoría inteligente (usar idioma actual)
            var currentLang = LocalizationManager.Instance.CurrentLanguage;
            foreach (var cat in Enum.GetValues<PDFCategory>().Where(c => c != PDFCategory.Other))
            {
                var catNode = new CategoryNode(cat.FolderName(currentLang), cat.Emoji())
                {
                    IsBuiltIn = true,
                    CategoryId = cat.ToString()
                };

                // Añadir subcategorías
                foreach (var sub in cat.Subcategories())
                {
                    // Files with a CustomCategoryName are left out of built-in counts. A file with
                    // category X, subcategory Y and custom name "Work" counts only under Work.
                    int count = allFiles.Count(f => f.Category == cat && f.Subcategory == sub && f.CustomCategoryName == null);
                    var subNode = new CategoryNode(sub.FolderName(currentLang), "📄", count)
                    {
                        IsBuiltIn = true,
                        CategoryId = $"{cat}_{sub}"
                    };
                    catNode.AddChild(subNode);
                }

                // Contar total para categoría padre
                catNode.Count = allFiles.Count(f => f.Category == cat && f.CustomCategoryName == null);

                CategoryTree.Add(catNode);
            }

            // Añadir categorías personalizadas
            foreach (var customCat in _customCategoryManager.CustomCategories)
            {
                // Only the display name and CustomCategoryName are set here, not CategoryId.
                var catNode = new CategoryNode(customCat, "📁")
                {
                    IsBuiltIn = false,
                    CustomCategoryName = customCat
                };

                // Añadir subcategorías personalizadas
                foreach (var subName in _customCategoryManager.GetCustomSubcategories(customCat))
                {
                    // User-category matching ignores case, so a file tagged "work" counts under
                    // "Work".
                    int count = allFiles.Count(f =>
                        string.Equals(f.CustomCategoryName, customCat, StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(f.SubcategoryName, subName, StringComparison.OrdinalIgnoreCase));
                    var subNode = new CategoryNode(subName, "📄", count)
                    {
                        IsBuiltIn = false,
                        CustomCategoryName = customCat
                    };
                    catNode.AddChild(subNode);
                }

                // Contar total para categoría personalizada
                catNode.Count = allFiles.Count(f =>
                    string.Equals(f.CustomCategoryName, customCat, StringComparison.OrdinalIgnoreCase));

                CategoryTree.Add(catNode);
            }

            // Restaurar estado expandido
            foreach (var node in CategoryTree)
            {
                // State is applied before the handler is attached, so restoring expansion does not
                // feed back into the set. Only root nodes get the handler; children do not.
                node.ApplyExpandedState(ExpandedCategories);
                node.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(CategoryNode.IsExpanded) && s is CategoryNode cat)
                    {
                        if (cat.IsExpanded) ExpandedCategories.Add(cat.CategoryId);
                        else ExpandedCategories.Remove(cat.CategoryId);
                    }
                };
            }

            // Mantener selección
            if (SelectedCategory != null)
            {
                // Looks the old selection up by name through each root's FindChild. If nothing
                // matches, the selection is cleared; otherwise the matching node of the new tree
                // becomes the selected and active one.
                if (!ContainsNode(SelectedCategory.Name))
                    SelectedCategory = null;
                else
                {
                    SelectedCategory = CategoryTree.Select(n => n.FindChild(SelectedCategory.Name)).First(n => n != null);
                    SelectedCategory!.IsActive = true;
                }
            }
        }

        private bool ContainsNode(string name)
        {
            foreach (var node in CategoryTree)
            {
                if (node.FindChild(name) != null) return true;
            }
            return false;
        }

        /// <summary>
        /// A null node is ignored. Only roots and their direct children are deactivated, which
        /// covers the two-level tree that BuildTree makes.
        /// </summary>
        public void SelectCategory(CategoryNode? node)
        {
            if (node == null) return;
            // Desactivar todos
            foreach (var n in CategoryTree)
            {
                n.IsActive = false;
                foreach (var child in n.Children) child.IsActive = false;
            }
            node.IsActive = true;
            SelectedCategory = node;
            CategorySelected?.Invoke(node);
        }

        public void Refresh() => BuildTree();

        [RelayCommand]
        private void AddCategory()
        {
            AddCategoryRequested?.Invoke();
        }

        public void AddCustomCategory(string name)
        {
            // Folder creation and the rebuild happen only when the manager accepts the name.
            if (_customCategoryManager.AddCustomCategory(name))
            {
                // Crear carpeta física en la biblioteca
                try
                {
                    var libraryPath = _pdfLibraryService.LibraryPath;
                    if (!string.IsNullOrWhiteSpace(libraryPath))
                    {
                        // The category name is used as a folder name directly under the library
                        // path.
                        var folderPath = Path.Combine(libraryPath, name);
                        if (!Directory.Exists(folderPath))
                            Directory.CreateDirectory(folderPath);
                    }
                }
                catch { /* carpeta opcional */ }
                // The tree is rebuilt whether or not the folder could be created, because folder
                // errors are swallowed above.
                BuildTree();
            }
        }

        public void RemoveCustomCategory(string name)
        {
            // When the manager reports no removal, the tree is left as it is. No folder is deleted
            // here.
            if (_customCategoryManager.RemoveCustomCategory(name))
            {
                BuildTree();
            }
        }
    }
}
