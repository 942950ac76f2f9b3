/*
 * Describes one PDF as a record: its identity, classification, review flags and scan metadata,
 * plus computed display text. A custom category name overrides the built-in category in every
 * display property. Size and Date use stored metadata first and read the disk only when it is
 * missing. Equality and hashing use Id alone.
 */
namespace PDFOrganizerWindows.Models;

public record PDFFileModel
{
    /// <summary>
    /// Set by the constructor. A with copy keeps it, so an updated copy still equals the original.
    /// </summary>
    public Guid Id { get; init; }
    public string Path { get; init; } = string.Empty;
    public PDFCategory Category { get; init; } = PDFCategory.Other;
    public PDFSubcategory Subcategory { get; init; }
    public string SubcategoryName { get; init; } // Если PDFSubcategory.None, то строка с описанием, например, "Фитнес и ЗОЖ"
    public string CustomCategoryName { get; init; } // Кастомная категория пользователя (null = не задана)
    public bool IsAnalyzed { get; init; }
    /// <summary>
    /// The only settable property; it takes no part in equality.
    /// </summary>
    public bool IsSelected { get; set; }

    // Кластеризация: уверенность классификатора (0...1) и флаг для ручной проверки
    public double Confidence { get; init; }
    public bool NeedsReview { get; init; }
    public ReviewReason? ReviewReason { get; init; }
    public DateTime AddedDate { get; init; }
    public ClassificationSource? ClassificationSource { get; init; }

    // Progressive/async scanning metadata.
    public ScanState ScanState { get; init; } = ScanState.Done;
    public int PageCount { get; init; }
    /// <summary>
    /// -1 means unknown and makes Size read the file length from disk, while 0 is a real size.
    /// </summary>
    public long SizeBytes { get; init; } = -1;
    /// <summary>
    /// MinValue means unknown and makes Date fall back to the file's last write time.
    /// </summary>
    public DateTime FileModifiedUtc { get; init; } = DateTime.MinValue;

    // MARK: - Display Properties

    public string Name => System.IO.Path.GetFileName(Path);

    public string DisplayName => System.IO.Path.GetFileNameWithoutExtension(Path);

    public string Status => NeedsReview ? "Needs Review" : ScanState.ToString();

    /// Short text shown under the category badge in the list (e.g. "INVOICE").
    public string DisplayInfo => CustomCategoryName ?? SubcategoryName ?? Category.FolderName();

    /// True when the file was added in the last 6 hours and should show a "New" capsule badge.
    public bool IsNew => AddedDate > DateTime.UtcNow.AddHours(-6);

    // MARK: - Category Display (computed)

    public string CategoryBadge => (CustomCategoryName ?? SubcategoryName ?? Category.FolderName())
        ?.ToUpperInvariant() ?? "OTHER";

    public string CategoryEmoji => CustomCategoryName is not null
        ? "📁"
        : Category.Emoji();

    public string CategoryColor => CustomCategoryName is not null
        ? "#9CA3AF" // neutral slate for user-defined categories
        : Category.ColorHex();

    public string CategoryLabel => CustomCategoryName ?? Category.FolderName();

    /// <summary>
    /// With a custom category, the label is the free-text SubcategoryName. Otherwise,
    /// PDFSubcategory.None shows nothing.
    /// </summary>
    public string SubcategoryLabel => CustomCategoryName is not null
        ? SubcategoryName ?? string.Empty
        : Subcategory != PDFSubcategory.None
            ? Subcategory.FolderName()
            : string.Empty;

    /// Classification source indicator: 🤖 OpenAI, ✨ Gemini, 🌐 OpenRouter, 🔤 local keyword.
    public string ClassificationGlyph => ClassificationSource switch
    {
        Models.ClassificationSource.OpenAI     => "🤖",
        Models.ClassificationSource.Gemini     => "✨",
        Models.ClassificationSource.OpenRouter => "🌐",
        Models.ClassificationSource.Local      => "🔤",
        Models.ClassificationSource.Fallback   => "🔤",
        _                                     => "🔤"
    };

    public string Size
    {
        get
        {
            if (SizeBytes >= 0) return FormatBytes(SizeBytes);
            // A missing file or any I/O error gives a dash instead of an exception.
            try { if (File.Exists(Path)) return FormatBytes(new FileInfo(Path).Length); } catch { }
            return "—";
        }
    }

    public string Date
    {
        get
        {
            // The fallback order is the stored UTC time converted to local, then the file's last
            // write time, then AddedDate.
            DateTime d = FileModifiedUtc != DateTime.MinValue
                ? FileModifiedUtc.ToLocalTime()
                : (File.Exists(Path) ? File.GetLastWriteTime(Path) : AddedDate);
            return d.ToString("dd.MM.yy");
        }
    }

    /// <summary>
    /// Uses binary units with at most one decimal in current-culture formatting: 1536 gives 1.5 KB,
    /// and 1048576 gives 1 MB.
    /// </summary>
    private static string FormatBytes(long bytes)
    {
        if (bytes < 1024) return $"{bytes} B";
        double kb = bytes / 1024.0;
        if (kb < 1024) return $"{kb:0.#} KB";
        double mb = kb / 1024.0;
        if (mb < 1024) return $"{mb:0.#} MB";
        return $"{mb / 1024.0:0.#} GB";
    }

    /// <summary>
    /// Two records with the same Id but a different Category count as equal.
    /// </summary>
    public virtual bool Equals(PDFFileModel other) => other is not null && Id == other.Id;

    public override int GetHashCode() => Id.GetHashCode();

    public PDFFileModel()
    {
        // Object initializers run after this constructor, so init setters can still replace Id or
        // AddedDate.
        Id = Guid.NewGuid();
        AddedDate = DateTime.UtcNow;
    }
}
