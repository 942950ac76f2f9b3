/*
 * Keeps the user's category settings and loads them from, and writes them to, a JSON file in a
 * subfolder of the roaming application-data folder. Every public get/set property is part of that
 * file, since System.Text.Json serializes the whole object. Load builds an instance, moving old
 * icon keys to their current form first, and each method that changes state calls Save straight
 * away, so callers never save themselves. Built-in categories are keyed by PDFCategory.ToString(),
 * user-made ones by their display name, and PDFCategory.Other is never given subcategories.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace PDFOrganizerWindows.Models;

public class CustomCategoryManager
{
    private static readonly string SaveDirectory = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PDFSort");
    private const string FileName = "custom_categories.json";

    public List<string> CustomCategories { get; set; } = new();
    /// <summary>
    /// Maps a custom category name to its subcategory names; RemoveCustomCategory and
    /// RenameCustomCategory keep these keys in step with CustomCategories.
    /// </summary>
    public Dictionary<string, List<string>> CustomSubcategories { get; set; } = new();

    /// <summary>
    /// Подкатегории для встроенных категорий: ключ — имя встроенной категории
    /// (PDFCategory.ToString()), значение — список пользовательских имён
    /// подкатегорий.
    /// </summary>
    public Dictionary<string, List<string>> BuiltInCustomSubcategories { get; set; } = new();

    /// <summary>
    /// Переопределения эмодзи для категорий — как встроенных (по ключу
    /// PDFCategory.ToString()), так и пользовательских (по отображаемому имени).
    /// </summary>
    public Dictionary<string, string> CategoryIcons { get; set; } = new();

    // ── Встроенные категории, скрытые пользователем ─
    public List<string> HiddenBuiltInCategories { get; set; } = new();
    /// <summary>
    /// Keyed by the parent category id; a key is dropped once its list becomes empty.
    /// </summary>
    public Dictionary<string, List<string>> HiddenBuiltInSubcategories { get; set; } = new();

    // Set when the settings file exists but could not be read, so Save does not write over it.
    private bool _unreadable;

    public static CustomCategoryManager Load()
    {
        try
        {
            Directory.CreateDirectory(SaveDirectory);
            string filePath = Path.Combine(SaveDirectory, FileName);
            // A missing file skips straight to a fresh, empty manager.
            if (File.Exists(filePath))
            {
                string json = File.ReadAllText(filePath);
                // A JSON null document also yields an empty manager; if migration changed any icon
                // keys, the file is rewritten at once so the move happens only once.
                var manager = JsonSerializer.Deserialize<CustomCategoryManager>(json) ?? new CustomCategoryManager();
                if (manager.MigrateLegacyIconKeys())
                    manager.Save();
                return manager;
            }
        }
        catch
        {
            // A read or parse failure gives empty settings marked unreadable, so the file on disk
            // is left alone and no Save writes the empty state over it.
            return new CustomCategoryManager { _unreadable = true };
        }
        return new CustomCategoryManager();
    }

    /// <summary>
    /// Переносит записи CategoryIcons, ключ которых — название папки встроенной
    /// категории, на ключ PDFCategory.ToString().
    /// </summary>
    private bool MigrateLegacyIconKeys()
    {
        // Custom names compare ignoring case here, so a custom category spelled like a built-in
        // folder name keeps its icon key.
        var customSet = new HashSet<string>(CustomCategories, StringComparer.OrdinalIgnoreCase);
        bool changed = false;
        // ToList takes a snapshot because entries are removed and added while looping.
        foreach (var kv in CategoryIcons.ToList())
        {
            // Пользовательская категория с тем же именем, что и встроенная, сохраняется.
            if (customSet.Contains(kv.Key))
                continue;
            var category = PdfCategoryExtensions.FromFolderName(kv.Key);
            // A key that maps to Other is left as it is.
            if (category == PDFCategory.Other)
                continue;
            var canonical = category.ToString();
            if (string.Equals(canonical, kv.Key, StringComparison.Ordinal))
                continue;

            CategoryIcons.Remove(kv.Key);
            // If the canonical key already has an icon, that one wins and the old entry is simply
            // dropped; changed is still set so the file is rewritten.
            if (!CategoryIcons.ContainsKey(canonical))
                CategoryIcons[canonical] = kv.Value;
            changed = true;
        }
        return changed;
    }

    public void Save()
    {
        if (_unreadable) return;
        try
        {
            Directory.CreateDirectory(SaveDirectory);
            string filePath = Path.Combine(SaveDirectory, FileName);
            // Writes the whole object with indentation; a failed write is swallowed, so callers
            // get no sign that the change was not stored.
            var json = JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(filePath, json);
        }
        catch { }
    }

    // ── Пользовательские категории ────────────────────────

    public bool AddCustomCategory(string name)
    {
        // The duplicate test is case-sensitive, so "Tax" and "tax" can both exist; the list is
        // re-sorted with the default string comparer after each add.
        if (string.IsNullOrWhiteSpace(name) || CustomCategories.Contains(name))
            return false;
        CustomCategories.Add(name);
        CustomCategories.Sort();
        Save();
        return true;
    }

    public bool RemoveCustomCategory(string name)
    {
        if (!CustomCategories.Remove(name))
            return false;
        // Its subcategory list and icon are removed along with it.
        CustomSubcategories.Remove(name);
        CategoryIcons.Remove(name);
        Save();
        return true;
    }

    public bool RenameCustomCategory(string oldName, string newName)
    {
        if (string.IsNullOrWhiteSpace(oldName) || string.IsNullOrWhiteSpace(newName) || oldName == newName)
            return false;
        // All checks run before any change, so a refused rename leaves the state as it was. This
        // duplicate test is case-sensitive, so a case-only rename such as "tax" to "Tax" goes
        // through.
        if (CustomCategories.Contains(newName))
            return false; // Дубликат

        int index = CustomCategories.IndexOf(oldName);
        if (index < 0) return false;

        CustomCategories[index] = newName;
        CustomCategories.Sort();

        // Переносим подкатегории
        if (CustomSubcategories.TryGetValue(oldName, out var subs))
        {
            CustomSubcategories.Remove(oldName);
            CustomSubcategories[newName] = subs;
        }

        // Переносим персональный эмодзи, чтобы иконка не сбросилась после переименования.
        if (CategoryIcons.TryGetValue(oldName, out var icon))
        {
            CategoryIcons.Remove(oldName);
            CategoryIcons[newName] = icon;
        }

        Save();
        return true;
    }

    public string GetCategoryIcon(string category, string fallback = "📁")
    {
        // Для встроенных категорий category — это PDFCategory.ToString(),
        // для пользовательских — их настоящее имя.
        return CategoryIcons.TryGetValue(category, out var icon) && !string.IsNullOrWhiteSpace(icon)
            ? icon
            : fallback;
    }

    public bool SetCategoryIcon(string category, string icon)
    {
        if (string.IsNullOrWhiteSpace(category) || string.IsNullOrWhiteSpace(icon))
            return false;
        // The icon is trimmed but the key is stored exactly as given.
        CategoryIcons[category] = icon.Trim();
        Save();
        return true;
    }

    public bool RemoveCategoryIcon(string category)
    {
        if (string.IsNullOrWhiteSpace(category) || !CategoryIcons.Remove(category))
            return false;
        Save();
        return true;
    }

    // ── Подкатегории пользовательских категорий ───────────

    public List<string> GetCustomSubcategories(string category)
    {
        // Returns the stored list itself when present, so a caller's edits change this manager's
        // state without being saved; for an unknown category a new empty list is returned each
        // time.
        return CustomSubcategories.TryGetValue(category, out var subs) ? subs : new List<string>();
    }

    public bool AddCustomSubcategory(string name, string parent)
    {
        if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(parent))
            return false;
        // Subcategories can hang only under an existing custom category, matched case-sensitively;
        // names within one parent are unique ignoring case.
        if (!CustomCategories.Contains(parent))
            return false;
        if (!CustomSubcategories.TryGetValue(parent, out var list))
        {
            list = new List<string>();
            CustomSubcategories[parent] = list;
        }
        if (list.Any(sub => string.Equals(sub, name, StringComparison.OrdinalIgnoreCase)))
            return false; // Дубликат
        list.Add(name);
        list.Sort();
        Save();
        return true;
    }

    public bool RemoveCustomSubcategory(string name, string parent)
    {
        if (string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(parent))
            return false;
        if (!CustomSubcategories.TryGetValue(parent, out var list))
            return false;
        int index = list.FindIndex(sub => string.Equals(sub, name, StringComparison.OrdinalIgnoreCase));
        if (index < 0)
            return false;
        list.RemoveAt(index);
        // An emptied list is removed so the file keeps no empty entries.
        if (list.Count == 0)
            CustomSubcategories.Remove(parent);
        Save();
        return true;
    }

    public bool RenameCustomSubcategory(string oldName, string newName, string parent)
    {
        if (string.IsNullOrWhiteSpace(oldName) || string.IsNullOrWhiteSpace(newName) ||
            oldName == newName || string.IsNullOrWhiteSpace(parent))
            return false;
        if (!CustomSubcategories.TryGetValue(parent, out var list))
            return false;
        int index = list.FindIndex(sub => string.Equals(sub, oldName, StringComparison.OrdinalIgnoreCase));
        if (index < 0)
            return false;
        // This check ignores case while the earlier oldName == newName test does not, so a
        // case-only rename such as "tax" to "Tax" finds the old entry as a duplicate and returns
        // false.
        if (list.Any(sub => string.Equals(sub, newName, StringComparison.OrdinalIgnoreCase)))
            return false; // Дубликат
        list[index] = newName;
        list.Sort();
        Save();
        return true;
    }

    // ── Подкатегории встроенных категорий ─────────────────

    /// <summary>
    /// Возвращает (не модифицирует) список пользовательских подкатегорий для
    /// встроенной категории. Возвращает пустой список, если для неё ничего не
    /// добавлено.
    /// </summary>
    public List<string> GetBuiltInCustomSubcategories(PDFCategory category)
    {
        // Other always gets a new empty list; for other categories the stored list itself is
        // returned.
        if (category == PDFCategory.Other)
            return new List<string>();
        return BuiltInCustomSubcategories.TryGetValue(category.ToString(), out var list)
            ? list
            : new List<string>();
    }

    public bool AddBuiltInCustomSubcategory(PDFCategory category, string name)
    {
        if (category == PDFCategory.Other || string.IsNullOrWhiteSpace(name))
            return false;

        // The list for a category is created on first use under its ToString() key.
        if (!BuiltInCustomSubcategories.TryGetValue(category.ToString(), out var list))
        {
            list = new List<string>();
            BuiltInCustomSubcategories[category.ToString()] = list;
        }

        if (list.Any(sub => string.Equals(sub, name, StringComparison.OrdinalIgnoreCase)))
            return false; // Дубликат

        list.Add(name);
        list.Sort();
        Save();
        return true;
    }

    public bool RemoveBuiltInCustomSubcategory(PDFCategory category, string name)
    {
        if (category == PDFCategory.Other || string.IsNullOrWhiteSpace(name))
            return false;
        if (!BuiltInCustomSubcategories.TryGetValue(category.ToString(), out var list))
            return false;

        int index = list.FindIndex(sub => string.Equals(sub, name, StringComparison.OrdinalIgnoreCase));
        if (index < 0)
            return false;

        list.RemoveAt(index);
        // As with custom subcategories, the emptied key is dropped before saving.
        if (list.Count == 0)
            BuiltInCustomSubcategories.Remove(category.ToString());
        Save();
        return true;
    }

    public bool RenameBuiltInCustomSubcategory(PDFCategory category, string oldName, string newName)
    {
        if (category == PDFCategory.Other || string.IsNullOrWhiteSpace(oldName) ||
            string.IsNullOrWhiteSpace(newName) || oldName == newName)
            return false;
        if (!BuiltInCustomSubcategories.TryGetValue(category.ToString(), out var list))
            return false;

        int index = list.FindIndex(sub => string.Equals(sub, oldName, StringComparison.OrdinalIgnoreCase));
        if (index < 0)
            return false;
        // Case-insensitive, so here too a case-only rename is refused.
        if (list.Any(sub => string.Equals(sub, newName, StringComparison.OrdinalIgnoreCase)))
            return false;

        list[index] = newName;
        list.Sort();
        Save();
        return true;
    }

    // ── Скрытие/показ встроенных категорий ────────────────

    public void HideBuiltInCategory(string id)
    {
        // Saves only when the id was not already hidden, so repeated calls do not rewrite the
        // file.
        if (!HiddenBuiltInCategories.Contains(id))
        {
            HiddenBuiltInCategories.Add(id);
            Save();
        }
    }

    public void UnhideBuiltInCategory(string id)
    {
        // Remove returns false for an id that was not hidden, and then nothing is saved.
        if (HiddenBuiltInCategories.Remove(id))
            Save();
    }

    public bool IsBuiltInCategoryHidden(string id)
    {
        return HiddenBuiltInCategories.Contains(id);
    }

    public void HideBuiltInSubcategory(string id, string categoryId)
    {
        if (!HiddenBuiltInSubcategories.TryGetValue(categoryId, out var list))
        {
            list = new List<string>();
            HiddenBuiltInSubcategories[categoryId] = list;
        }
        if (!list.Contains(id))
        {
            list.Add(id);
            Save();
        }
    }

    public void UnhideBuiltInSubcategory(string id, string categoryId)
    {
        if (HiddenBuiltInSubcategories.TryGetValue(categoryId, out var list))
        {
            if (list.Remove(id))
            {
                // The category's key is dropped once its last hidden id is shown again.
                if (list.Count == 0)
                    HiddenBuiltInSubcategories.Remove(categoryId);
                Save();
            }
        }
    }

    public bool IsBuiltInSubcategoryHidden(string id, string categoryId)
    {
        // Pure lookup with no side effects; an unknown category id counts as nothing hidden.
        return HiddenBuiltInSubcategories.TryGetValue(categoryId, out var list) && list.Contains(id);
    }
}
