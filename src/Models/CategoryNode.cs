/*
 * Models one node of the sidebar's category tree on the CommunityToolkit observable base. Each
 * node owns its Children collection, and the recursive methods walk that tree depth-first:
 * UpdateCount rolls document counts up from the leaves, FindChild and FindById search it,
 * SetActiveRecursive clears highlight below a node, and ApplyExpandedState and CollectExpandedIds
 * restore and gather which nodes are open. Name, emoji, count and state changes notify bindings,
 * while the identity properties are plain auto-properties and raise nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PDFOrganizerWindows.Models;

public class CategoryNode : ObservableObject
{
    // ── Префиксы твёрдых идентификаторов ──────────────────
    public static readonly string CustomSubcategoryIdPrefix = "CustomSub:";
    public static readonly string CustomCategoryIdPrefix    = "CustomCat:";

    // ── Встроенные категории: True, пользовательские: False ──
    public bool IsBuiltIn { get; set; } = true;

    // ── Пользовательское имя категории ────────────────────
    public string? CustomCategoryName { get; set; }

    // ── Стабильный идентификатор ─────────────────────────
    public string CategoryId { get; set; } = string.Empty;

    public CategoryNode(string name, string emoji = "📁", int count = 0, bool isActive = false)
    {
        _name      = name;
        _emoji     = emoji;
        _count     = count;
        _isActive  = isActive;
        _children  = new ObservableCollection<CategoryNode>();
        // The tree adds and removes children in place; the expander bound to HasChildren follows.
        _children.CollectionChanged += (_, _) => OnPropertyChanged(nameof(HasChildren));
    }

    public string Name
    {
        get => _name;
        set => SetProperty(ref _name, value);
    }
    private string _name;

    public string Emoji
    {
        get => _emoji;
        set => SetProperty(ref _emoji, value);
    }
    private string _emoji;

    public int Count
    {
        get => _count;
        set => SetProperty(ref _count, value);
    }
    private int _count;

    /// <summary>For sub-categories: the Id of the parent category.</summary>
    public string? ParentCategoryId { get; set; }

    /// <summary>
    /// Any non-null ParentCategoryId marks the node as a subcategory; the value itself is not
    /// checked.
    /// </summary>
    public bool IsSubcategory => ParentCategoryId != null;

    public bool IsActive
    {
        get => _isActive;
        set
        {
            // The dependent brushes are announced only when SetProperty reports a real change, so
            // setting the same value twice raises nothing.
            if (SetProperty(ref _isActive, value))
            {
                OnPropertyChanged(nameof(Background));
                OnPropertyChanged(nameof(TextForeground));
            }
        }
    }
    private bool _isActive;

    public bool IsExpanded
    {
        get => _isExpanded;
        set => SetProperty(ref _isExpanded, value);
    }
    private bool _isExpanded;

    public ObservableCollection<CategoryNode> Children
    {
        get => _children;
        set => SetProperty(ref _children, value);
    }
    private ObservableCollection<CategoryNode> _children;

    public bool HasChildren => Children.Count > 0;

    // Colors for dark sidebar selected state
    public IBrush? Background =>
        IsActive
            ? new SolidColorBrush(Color.Parse("#151517"), 1)
            : Brushes.Transparent;

    public IBrush? TextForeground =>
        IsActive
            ? Brushes.White
            : new SolidColorBrush(Color.Parse("#CFCFD6"), 1);

    public void UpdateCount(Func<CategoryNode, int> countFunction)
    {
        // Children are updated first so that each child's Count already covers its whole subtree
        // before it is summed here. Example: countFunction returns 3 for this node and the
        // children end with 2 and 5, so Count becomes 10.
        foreach (var child in Children)
        {
            child.UpdateCount(countFunction);
        }

        int selfCount = countFunction(this);
        int childrenCount = Children.Sum(c => c.Count);
        Count = selfCount + childrenCount;
    }

    public void AddChild(CategoryNode child)
    {
        Children.Add(child);
    }

    public bool RemoveChild(CategoryNode child)
    {
        return Children.Remove(child);
    }

    public CategoryNode? FindChild(string name, StringComparison comparison = StringComparison.OrdinalIgnoreCase)
    {
        // Preorder search that includes this node itself and returns the first match; names
        // compare ignoring case unless another comparison is passed.
        if (string.Equals(Name, name, comparison))
            return this;

        foreach (var child in Children)
        {
            var result = child.FindChild(name, comparison);
            if (result != null)
                return result;
        }

        return null;
    }

    public CategoryNode? FindById(string categoryId)
    {
        // Exact, case-sensitive match; the node itself is tested before its children, depth-first.
        if (this.CategoryId == categoryId)
            return this;
        foreach (var child in Children)
        {
            var found = child.FindById(categoryId);
            if (found != null)
                return found;
        }
        return null;
    }

    public void SetActiveRecursive(string targetName, bool active)
    {
        // Descendants are always visited with false, so this clears every node below; only the
        // node it is called on can be set active. If its name does not match and active is true,
        // its own IsActive is left as it was.
        foreach (var child in Children)
        {
            child.SetActiveRecursive(targetName, false);
        }

        if (string.Equals(Name, targetName, StringComparison.OrdinalIgnoreCase))
        {
            IsActive = active;
        }
        else if (!active)
        {
            IsActive = false;
        }
    }

    /// <summary>Applies saved expanded state by CategoryId, with fallback to Name for built-in categories.</summary>
    public void ApplyExpandedState(HashSet<string> expandedIds)
    {
        // Fallback to Name for saved states that stored Name rather than CategoryId.
        IsExpanded = expandedIds.Contains(CategoryId) || expandedIds.Contains(Name);
        foreach (var child in Children)
            child.ApplyExpandedState(expandedIds);
    }

    public void CollectExpandedIds(HashSet<string> result)
    {
        // Nodes without a CategoryId are skipped, so their open state is not collected even though
        // ApplyExpandedState can still match them by Name.
        if (IsExpanded && !string.IsNullOrEmpty(CategoryId))
            result.Add(CategoryId);
        foreach (var child in Children)
            child.CollectExpandedIds(result);
    }
}
