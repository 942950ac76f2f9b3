/*
 * Backs a dialog that asks for a single emoji. The constructor fills the captions, falling back to
 * localized OK and Cancel texts when the caller passes none, and seeds SelectedEmoji. Ok trims the
 * entry and rejects it with a localized error when it is empty or is not exactly one grapheme
 * cluster containing an emoji code point. Otherwise it writes the trimmed value back and reports
 * true through CloseDialog. Cancel reports false without validating anything.
 */
using System;

namespace PDFOrganizerWindows.Dialogs;

public partial class EmojiDialogViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
{
    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _selectedEmoji = "📁";

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _title = string.Empty;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _promptText = string.Empty;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _okText = string.Empty;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _cancelText = string.Empty;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _enterEmojiPlaceholder = string.Empty;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private string _errorMessage = string.Empty;

    [CommunityToolkit.Mvvm.ComponentModel.ObservableProperty]
    private bool _hasError;

    public EmojiDialogViewModel(string title, string promptText = "", string okText = "", string cancelText = "", string initialValue = "📁")
    {
        Title = title;
        PromptText = promptText;
        OkText = string.IsNullOrEmpty(okText) ? PDFOrganizerWindows.Services.LocalizationManager.Instance.T("ok") : okText;
        CancelText = string.IsNullOrEmpty(cancelText) ? PDFOrganizerWindows.Services.LocalizationManager.Instance.T("cancel") : cancelText;
        EnterEmojiPlaceholder = PDFOrganizerWindows.Services.LocalizationManager.Instance.T("enterEmoji");

        // A null or whitespace-only initial value keeps the field's default emoji; otherwise it is
        // stored trimmed, so " ⭐ " becomes "⭐".
        string e = (initialValue ?? string.Empty).Trim();
        if (!string.IsNullOrEmpty(e))
        {
            SelectedEmoji = e;
        }
    }

    public Action<bool>? CloseDialog { get; set; }

    /// <summary>
    /// HasError follows the message, so calling SetError with a null or empty string hides the
    /// error.
    /// </summary>
    public void SetError(string message)
    {
        ErrorMessage = message;
        HasError = !string.IsNullOrEmpty(message);
    }

    private static bool IsSingleEmoji(string text)
    {
        // Count text elements (grapheme clusters) — emoji may span multiple UTF-16 code units and multiple Runes
        var enumerator = System.Globalization.StringInfo.GetTextElementEnumerator(text);
        var elementCount = 0;
        var foundEmoji = false;

        while (enumerator.MoveNext())
        {
            elementCount++;
            // Stops at the second cluster without scanning the rest, so "👍👍" returns false here.
            if (elementCount > 1) return false;

            var element = enumerator.GetTextElement();
            // A cluster such as a keycap or skin-tone sequence spans several runes, and one emoji
            // rune is enough; "1" followed by U+20E3 qualifies through the keycap code point.
            foreach (var rune in element.EnumerateRunes())
            {
                if (IsEmojiCodePoint(rune.Value))
                {
                    foundEmoji = true;
                    break;
                }
            }
        }

        // Empty text gives zero elements and returns false; a lone "a" gives one element but no
        // emoji rune, so it also returns false.
        return elementCount == 1 && foundEmoji;
    }

    /// <summary>
    /// Block ranges are tested before the single values; for example, 0x1F600 matches the first
    /// range.
    /// </summary>
    private static bool IsEmojiCodePoint(int cp)
    {
        // U+1F000..U+1FAFF — Emoji (faces, gestures, etc.)
        if (cp >= 0x1F000 && cp <= 0x1FAFF) return true;

        // U+2600..U+26FF — Miscellaneous Symbols
        if (cp >= 0x2600 && cp <= 0x26FF) return true;

        // U+2700..U+27BF — Dingbats
        if (cp >= 0x2700 && cp <= 0x27BF) return true;

        // U+2B00..U+2BFF — Miscellaneous Symbols and Arrows
        if (cp >= 0x2B00 && cp <= 0x2BFF) return true;

        // U+2300..U+23FF — Miscellaneous Technical
        if (cp >= 0x2300 && cp <= 0x23FF) return true;

        // U+2190..U+21FF — Arrows
        if (cp >= 0x2190 && cp <= 0x21FF) return true;

        // U+25A0..U+25FE — Geometric Shapes
        if (cp >= 0x25A0 && cp <= 0x25FE) return true;

        // Specific single-code-point emojis
        return cp is 0x00A9 // ©
            or 0x00AE // ®
            or 0x203C // ‼
            or 0x2049 // ⁉
            or 0x20E3 // combining enclosing keycap (used with 0-9, *, #)
            or 0x2122 // ™
            or 0x2139 // ℹ
            or 0x23CF // ⏏
            or 0x24C2 // Ⓜ
            or 0x2934 // ⤴
            or 0x2935 // ⤵
            or 0x2B1B // ⬛
            or 0x2B1C // ⬜
            or 0x2B50 // ⭐
            or 0x2B55 // ⭕
            or 0x3030 // 〰
            or 0x303D // 〽
            or 0x3297 // ㊗
            or 0x3299 // ㊙
            or 0xFE0F; // variation selector-16
    }

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private void Ok()
    {
        // Validation works on a trimmed copy, so a rejected entry stays in the box exactly as
        // typed.
        string e = (SelectedEmoji ?? string.Empty).Trim();

        // Input that held only whitespace also lands here after trimming.
        if (string.IsNullOrEmpty(e))
        {
            SetError(PDFOrganizerWindows.Services.LocalizationManager.Instance.T("enterEmoji"));
            return;
        }

        if (!IsSingleEmoji(e))
        {
            SetError(PDFOrganizerWindows.Services.LocalizationManager.Instance.T("invalidEmoji"));
            return;
        }

        // Callers that read SelectedEmoji after a true result get the value without surrounding
        // spaces.
        SelectedEmoji = e;
        CloseDialog?.Invoke(true);
    }

    [CommunityToolkit.Mvvm.Input.RelayCommand]
    private void Cancel()
    {
        // Cancel leaves SelectedEmoji and any error as they are.
        CloseDialog?.Invoke(false);
    }
}
