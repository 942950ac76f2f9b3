/*
 * Turns short text keys into interface strings for the selected language, with one shared
 * LocalizationManager reached through Instance. A caller sets CurrentLanguage, then asks T or Td
 * for each string. T looks in the chosen language's table, then in the Russian table, and finally
 * returns the key itself. The formatting overload of T fills {0}-style placeholders with
 * string.Format and keeps the raw text if the arguments don't fit. Changing the language raises
 * PropertyChanged twice, once by name and once with an empty name, so listeners can refresh every
 * bound string. The four tables are static and no member here writes to them, so every caller
 * reads the same text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json;
using Avalonia.Styling;

namespace PDFOrganizerWindows.Services;

/// <summary>
/// Its only mutable state is the selected language; everything else is lookups over static tables.
/// It implements INotifyPropertyChanged so that view models or bindings can react when that
/// language changes. The only property that ever raises the event is CurrentLanguage, so listeners
/// never get a notification for anything else.
/// </summary>
public class LocalizationManager : INotifyPropertyChanged
{
    /// <summary>
    /// Lazy&lt;T&gt; with its default thread-safety mode runs the factory at most once, even if
    /// several threads read Instance at the same moment. Creation is deferred until the first
    /// access, not done at type load. Nothing is built for callers that never touch Instance.
    /// </summary>
    private static readonly Lazy<LocalizationManager> _instance = new(() => new LocalizationManager());
    /// <summary>
    /// Every read returns the same object, so CurrentLanguage is effectively global for all code
    /// that goes through Instance. The event keeps a reference to each handler that subscribes
    /// through this object. A subscriber therefore stays reachable for as long as the shared
    /// instance lives, unless it unsubscribes.
    /// </summary>
    public static LocalizationManager Instance => _instance.Value;

    /// <summary>
    /// No constructor assigns this field, so it starts as default(AppLanguage), the enum's zero
    /// value. It keeps that value until CurrentLanguage is first set.
    /// </summary>
    private AppLanguage _currentLanguage;

    /// <summary>
    /// Raised only from the CurrentLanguage setter. Handlers run synchronously, in subscription
    /// order, on whichever thread assigns the property; nothing here switches to another thread
    /// first.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// The single switch for the whole interface language. T reads it on every call, so the next
    /// lookup after an assignment already uses the new table, even before any listener has
    /// refreshed.
    /// </summary>
    public AppLanguage CurrentLanguage
    {
        get => _currentLanguage;
        set
        {
            // Assigning the value that is already selected returns early and raises no events. For
            // example, choosing English again while English is active does nothing, which spares
            // every listener a needless full refresh.
            if (_currentLanguage == value) return;
            // The field is stored before either event fires, so a handler that reads
            // CurrentLanguage or calls T inside its callback already sees the new language rather
            // than the old one.
            _currentLanguage = value;
            // This is a targeted notification for listeners that follow the selected language
            // itself, such as a control whose selection is bound to CurrentLanguage.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(CurrentLanguage)));
            // By the INotifyPropertyChanged convention, an empty property name means all
            // properties changed, so binding engines re-read everything on this object. The
            // specific event comes first and this broad one second. A handler that treats any
            // notification as a full refresh will therefore run twice per language change.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }

    /// <summary>
    /// Resolves a key in three steps and never returns null for a non-null key, because every table
    /// value is a non-null literal. Matching is ordinal and case-sensitive, since the tables use
    /// the default string comparer. With German selected, "needsReview" gives "Prüfung
    /// erforderlich", "NeedsReview" misses every table, and "unknownKey" comes back as
    /// "unknownKey".
    /// </summary>
    public string T(string key)
    {
        var lang = CurrentLanguage;
        // The indexer throws KeyNotFoundException if the selected language has no entry in
        // Translations, so every AppLanguage value that can be assigned needs a table there. A
        // null key makes TryGetValue throw ArgumentNullException before any fallback is tried.
        if (Translations[lang].TryGetValue(key, out var value))
            return value;
        // Russian is the fixed second chance for every language. When Russian itself is selected,
        // this repeats the lookup that just failed, which is harmless. For the other languages, a
        // key missing from, say, the Spanish table shows the Russian text rather than the bare
        // key.
        if (Russian.TryGetValue(key, out var russian))
            return russian;
        // As a last resort the key is returned as-is, so a missing entry shows up as an identifier
        // like "dropNoPdf" instead of an exception. Both the formatting overload and Td rely on
        // this: they treat text == key as the sign that no table had the key.
        return key;
    }

    /// <summary>
    /// The compiler binds T("scan") to the single-argument overload and any call with extra
    /// arguments to this params overload. This one first resolves the text through the fallback
    /// chain. It then either returns a caller-supplied fallback string or formats the text with the
    /// arguments.
    /// </summary>
    public string T(string key, params object[] args)
    {
        // Uses the same current-language, Russian and key chain as plain T, so formatting never
        // changes which table wins.
        var text = T(key);
        // text == key means no table had the key, provided no translation is identical to its own
        // key. Only then, and only with exactly one string argument, is that argument returned as
        // default text. T("noSuchKey", "Fallback") gives "Fallback". T("noSuchKey", 5) fails the
        // type test and goes on to Format, which returns "noSuchKey" unchanged. T("filesCount",
        // "7") finds the key, so in English it formats to "Files: 7".
        if (text == key && args.Length == 1 && args[0] is string fallback) return fallback;
        // string.Format uses the current culture for numbers and dates and ignores extra
        // arguments. In English, T("smartCopying", 3, 10, "a.pdf") gives "Copying 3 of 10: a.pdf".
        // Passing only 3 and 10 leaves {2} without an argument, so string.Format throws
        // FormatException. The catch then returns "Copying {0} of {1}: {2}" with its placeholders
        // visible. Only FormatException is caught here.
        try { return string.Format(text, args); }
        catch (FormatException) { return text; }
    }

    /// <summary>
    /// Looks up a key with a caller-chosen default and does no formatting, so found text keeps its
    /// placeholders: in English, Td("filesCount", "x") returns "Files: {0}". Unlike the formatting
    /// overload, the default is used for any string, including one that contains braces. When the
    /// key is missing everywhere, the default is returned exactly as passed.
    /// </summary>
    public string Td(string key, string defaultValue)
    {
        var text = T(key);
        // The comparison is ordinal, so a value differing from its key only by case still counts
        // as found: "ok" maps to "OK" and "test" to "Test", and both are kept. A translation
        // spelled exactly like its key would be mistaken for a miss, and the default would replace
        // it.
        return text == key ? defaultValue : text;
    }

    /// <summary>
    /// Built once, when the instance is created, so it does not change when CurrentLanguage
    /// changes. The names come from the NativeName extension, not from the tables above, so T has
    /// no effect on them. Enum.GetValues returns members sorted by their underlying values, and
    /// Languages uses the same call. Index i therefore names the same language in both lists, which
    /// lets a selector pair an index in one with the other.
    /// </summary>
    public IReadOnlyList<string> LanguageNames { get; } = Enum.GetValues<AppLanguage>()
        .Select(language => language.NativeName())
        .ToList();
    /// <summary>
    /// Enum.GetValues allocates a new array on each call, but here it runs once per instance and
    /// the array is kept. It is exposed as IReadOnlyList, in the same order as LanguageNames.
    /// </summary>
    public IReadOnlyList<AppLanguage> Languages { get; } = Enum.GetValues<AppLanguage>();

    /// <summary>
    /// The Russian table is the reference set of keys and the fallback for every other language. A
    /// key a caller uses should exist here, or a language that lacks it will show the raw key. The
    /// initializer assigns through the indexer, so a duplicate key silently overwrites the earlier
    /// entry instead of throwing, as Add would. Every language must use the same {n} indexes for a
    /// key as this table does, because callers pass one argument list whatever the language. For
    /// example, smartCopying needs {0}, {1} and {2} everywhere.
    /// </summary>
    private static readonly Dictionary<string, string> Russian = new()
    {
        ["navigation"] = "НАВИГАЦИЯ",
        ["allFiles"] = "Все файлы",
        ["newFiles"] = "Новые",
        ["needsReview"] = "Нужна проверка",
        ["categories"] = "КАТЕГОРИИ",
        ["addCategory"] = "Добавить категорию",
        ["libraryPath"] = "Путь библиотеки",
        ["scan"] = "Сканировать",
        ["classify"] = "Классифицировать",
        ["smartScan"] = "Умное сканирование",
        ["settings"] = "Настройки",
        ["searchPlaceholder"] = "Поиск по имени и содержимому...",
        ["help"] = "Помощь",
        ["about"] = "О программе",
        ["donate"] = "Поддержать",
        ["source"] = "ИСТОЧНИК",
        ["scanRoot"] = "Корень сканирования",
        ["scanHint"] = "Поиск PDF (по умолчанию ВЕСЬ ДИСК):",
        ["chooseFolder"] = "Выбрать папку",
        ["chooseFolderToScan"] = "Выбрать папку для сканирования…",
        ["openInExplorer"] = "Открыть в проводнике",
        ["libraryFolder"] = "Папка библиотеки",
        ["changeLibraryFolder"] = "Изменить папку библиотеки…",
        ["foundFiles"] = "Найденные файлы",
        ["filesCount"] = "Файлов: {0}",
        ["found"] = "НАЙДЕНО: {0}",
        ["delete"] = "Удалить",
        ["cancel"] = "Отмена",
        ["ok"] = "OK",
        ["save"] = "Сохранить",
        ["yes"] = "Да",
        ["no"] = "Нет",
        ["close"] = "Закрыть",
        ["start"] = "Начать",
        ["theme"] = "Тема",
        ["lightTheme"] = "Светлая тема",
        ["darkTheme"] = "Тёмная тема",
        ["language"] = "Язык интерфейса",
        ["scanning"] = "Сканирование...",
        ["analyzing"] = "Анализ...",
        ["organizing"] = "Копирование...",
        ["processingFiles"] = "Обработка файлов...",
        ["aiMsgRead"] = "Читаю содержимое PDF...",
        ["aiMsgCategory"] = "Определяю категории...",
        ["aiMsgKeywords"] = "Обрабатываю ключевые слова...",
        ["aiMsgAlmost"] = "Почти готово...",
        ["aiAnalysisDone"] = "🧠 AI-анализ завершён",
        ["aiAnalysisTitle"] = "🧠 AI-анализ...",
        ["aiFilesDistributed"] = "Файлы распределены по категориям",
        ["smartScanTitle"] = "Умное сканирование PDF",
        ["smartScanPrompt"] = "Введите имя папки для сохранения всех найденных PDF:",
        ["smartSearching"] = "Поиск PDF-файлов на компьютере...",
        ["smartCopying"] = "Копирование {0} из {1}: {2}",
        ["smartAnalyzing"] = "AI-анализ содержимого файлов...",
        ["smartScanNoFiles"] = "PDF-файлы на компьютере не найдены. Папка «{0}» создана.",
        ["smartScanDone"] = "Готово: найдено {0}, скопировано {1} PDF → «{2}».",
        ["aiProvider"] = "AI-провайдер",
        ["localProvider"] = "Локальный",
        ["openAi"] = "OpenAI",
        ["gemini"] = "Gemini",
        ["openRouter"] = "OpenRouter",
        ["apiKey"] = "API-ключ",
        ["model"] = "Модель",
        ["test"] = "Тест",
        ["checking"] = "Проверяю...",
        ["keyValid"] = "Ключ действителен",
        ["invalidFormat"] = "Неверный формат",
        ["keyInvalid"] = "Ключ недействителен или истёк",
        ["noAccess"] = "Нет доступа или недостаточно средств",
        ["modelNotFound"] = "Модель не найдена или удалена",
        ["rateLimited"] = "Превышен лимит запросов",
        ["networkError"] = "Ошибка сети",
        ["aiConnected"] = "подключён",
        ["keyMissing"] = "ключ не задан",
        ["aiFallbackToLocal"] = "⚠️ {0} недоступен: {1}. Файлы классифицированы локально.",
        ["enterKeyFirst"] = "Введите API-ключ, чтобы включить провайдера",
        ["sort"] = "Сортировка",
        ["sortByName"] = "Имя",
        ["sortBySize"] = "Размер",
        ["sortByDate"] = "Дата",
        ["open"] = "Открыть",
        ["showInExplorer"] = "Показать в проводнике",
        ["markAsReviewed"] = "Отметить как проверенный",
        ["deleteSelected"] = "Удалить выделенные ({0})",
        ["enterName"] = "Введите имя",
        ["rename"] = "Переименовать",
        ["confirmDelete"] = "Эта папка и всё её содержимое будут перемещены в корзину",
        ["addSubcategory"] = "Добавить подкатегорию",
        ["changeIcon"] = "Сменить иконку",
        ["enterEmoji"] = "Введите emoji",
        ["invalidEmoji"] = "Введите один emoji (например, 📁)",
        ["deleteCategory"] = "Удалить категорию",
        ["deleteSubcategory"] = "Удалить подкатегорию",
        ["deleteCategoryConfirm"] = "Удалить категорию «{0}»?",
        ["deleteSubcategoryConfirm"] = "Удалить подкатегорию «{0}»?",
        ["noFiles"] = "Файлы не найдены",
        ["emptyState"] = "Нажмите «Сканировать», чтобы найти PDF-файлы",
        ["initialStatus"] = "Выберите папку библиотеки, чтобы начать",
        ["selectScanRootFirst"] = "Сначала выберите корень сканирования",
        ["selectDestinationFirst"] = "Сначала выберите папку назначения",
        ["scanComplete"] = "Сканирование завершено: {0} PDF-файлов",
        ["classificationComplete"] = "Классификация завершена ({0} файлов).",
        ["fileAlreadyIn"] = "Файл уже есть в библиотеке: {0}",
        ["toastDeleted"] = "🗑 Удалено",
        ["toastMoved"] = "Перемещено: {0}",
        ["toastCopied"] = "✅ Скопировано: {0} → «{1}»",
        ["renamedFolders"] = "Папки категорий переименованы.",
        ["errorAddingFile"] = "Не удалось добавить файл: {0}",
        ["errorMovingFile"] = "Не удалось переместить файл: {0}",
        ["errorRenamingFolder"] = "Не удалось переименовать папку: {0}",
        ["errorRenamingSubfolder"] = "Не удалось переименовать подпапку: {0}",
        ["errorCreatingFolder"] = "Не удалось создать папку: {0}",
        ["errorCreatingSubfolder"] = "Не удалось создать подпапку: {0}",
        ["errorScanning"] = "Ошибка сканирования: {0}",
        ["errorSmartScanning"] = "Ошибка умного сканирования: {0}",
        ["errorClassification"] = "Ошибка классификации: {0}",
        ["errorAnalysis"] = "Ошибка анализа: {0}",
        ["monitoringStopped"] = "Мониторинг библиотеки остановлен: {0}",
        ["categoryAdded"] = "Категория «{0}» добавлена.",
        ["categoryExists"] = "Категория «{0}» уже существует.",
        ["categoryRenamed"] = "Категория переименована: {0}",
        ["categoryDeleted"] = "Категория удалена: {0}",
        ["categoryIconChanged"] = "Иконка категории «{0}» изменена.",
        ["subcategoryAdded"] = "Подкатегория добавлена: {0}",
        ["subcategoryExists"] = "Такая подкатегория уже существует.",
        ["subcategoryRenamed"] = "Подкатегория переименована: {0}",
        ["subcategoryDeleted"] = "Подкатегория удалена: {0}",
        ["copyComplete"] = "Скопировано файлов: {0} → «{1}»",
        ["updatedFilesCount"] = "Обновлено {0} файлов после классификации.",
        ["libraryScanned"] = "Найдено {0} PDF-файлов.",
        ["libraryEmpty"] = "В библиотеке не найдено PDF-файлов.",
        ["libraryNotSelected"] = "Папка библиотеки не выбрана.",
        ["destinationNotSelected"] = "Папка назначения не выбрана.",
        ["libraryNotFound"] = "Папка библиотеки не найдена.",
        ["scanRootNotFound"] = "Корневая папка сканирования не найдена.",
        ["documentsFolderNotFound"] = "Не удалось определить папку документов.",
        ["selectedLibrary"] = "Выбрана библиотека: {0}",
        ["selectedDestination"] = "Выбрано назначение: {0}",
        ["scanningLibrary"] = "Сканирование библиотеки...",
        ["scanningFolder"] = "Сканирование указанной папки...",
        ["cannotDeleteSystemCategory"] = "Системные категории нельзя удалить.",
        ["cannotDeleteSystemSubcategory"] = "Удалять системные подкатегории нельзя.",
        ["cannotRenameSystemCategory"] = "Переименовать системную категорию нельзя.",
        ["cannotRenameSystemSubcategory"] = "Переименовывать системные подкатегории нельзя.",
        ["aboutLater"] = "Информация об авторе и версии появится позже.",
        ["appName"] = "PDF Organizer Windows",
        ["author"] = "Jordan Miller",
        ["description"] = "PDFSort — приложение для автоматической организации PDF-документов с использованием AI и локальной классификации.",
        ["helpTitle"] = "Помощь по PDF Organizer",
        ["helpStep1"] = "Выберите папку библиотеки (MyPDF) в настройках или через кнопку в главном окне.",
        ["helpStep2"] = "Выберите корень сканирования (папку, где искать PDF-файлы).",
        ["helpStep3"] = "Нажмите «Сканировать» для поиска всех PDF-файлов в выбранной папке.",
        ["helpStep4"] = "Приложение автоматически проанализирует содержимое каждого PDF.",
        ["helpStep5"] = "Классификация может быть локальной (по ключевым словам) или AI (OpenAI, Gemini, OpenRouter).",
        ["helpStep6"] = "Настройте AI-провайдер и API-ключи в окне настроек.",
        ["helpStep7"] = "После анализа файлы будут скопированы в библиотеку в папки категорий.",
        ["helpStep8"] = "Вы можете просматривать файлы, искать по имени, сортировать.",
        ["helpStep9"] = "Перетаскивайте файлы между категориями для ручного упорядочивания.",
        ["helpStep10"] = "Создавайте пользовательские категории и подкатегории.",
        ["helpStep11"] = "Файлы, требующие проверки, отображаются в разделе «Нужна проверка».",
        ["helpStep12"] = "При смене языка папки категорий переименовываются автоматически.",
        ["helpSubtitle"] = "Наведите порядок в PDF-документах за несколько минут",
        ["helpStagesHead"] = "ЭТАПЫ РАБОТЫ",
        ["helpStage1Title"] = "Подготовка",
        ["helpStage1Text"] = "Выберите папку библиотеки (MyPDF) и корень сканирования.",
        ["helpStage2Title"] = "Сканирование",
        ["helpStage2Text"] = "Найдите все PDF-файлы на всём диске или в выбранной папке.",
        ["helpStage3Title"] = "Классификация",
        ["helpStage3Text"] = "Локально по ключевым словам или с помощью умного AI-анализа.",
        ["helpStage4Title"] = "Организация",
        ["helpStage4Text"] = "Файлы автоматически раскладываются по категориям — остальное в ваших руках.",
        ["helpStepsHead"] = "ПОШАГОВАЯ ИНСТРУКЦИЯ",
        ["helpStepTitle1"] = "Папка библиотеки",
        ["helpStepTitle2"] = "Корень сканирования",
        ["helpStepTitle3"] = "Сканирование",
        ["helpStepTitle4"] = "Автоанализ",
        ["helpStepTitle5"] = "Локально или AI",
        ["helpStepTitle6"] = "AI-провайдер",
        ["helpStepTitle7"] = "Категории",
        ["helpStepTitle8"] = "Просмотр и поиск",
        ["helpStepTitle9"] = "Drag-and-drop",
        ["helpStepTitle10"] = "Свои категории",
        ["helpStepTitle11"] = "Нужна проверка",
        ["helpStepTitle12"] = "Смена языка",
        ["helpTipTitle"] = "Совет",
        ["helpTipText"] = "Начните с «Умного сканирования»: приложение найдёт все PDF-файлы на компьютере и само разложит их по категориям.",
        ["dropToAddTitle"] = "Перетащите PDF-файлы сюда",
        ["dropToAddHint"] = "Файлы будут просканированы, проанализированы и добавлены в библиотеку",
        ["dropAdded"] = "✅ Добавлено PDF: {0}",
        ["dropNoPdf"] = "PDF-файлы не найдены",
        ["dropDuplicates"] = "Эти файлы уже есть в библиотеке",
        ["dropFilesHint"] = "Или перетащите PDF-файлы в окно",
    };

    /// <summary>
    /// The English table uses the same keys as the Russian one. A key left out here falls back to
    /// the Russian text, not to the key, so an omission shows Cyrillic text in the English
    /// interface. Placeholders such as {0} and {1} in toastCopied must stay in the positions the
    /// callers fill.
    /// </summary>
    private static readonly Dictionary<string, string> English = new()
    {
        ["navigation"] = "Navigation",
        ["allFiles"] = "All Files",
        ["newFiles"] = "New",
        ["needsReview"] = "Needs Review",
        ["categories"] = "CATEGORIES",
        ["addCategory"] = "Add Category",
        ["libraryPath"] = "Library Path",
        ["scan"] = "Scan",
        ["classify"] = "Classify",
        ["smartScan"] = "Smart Scan",
        ["settings"] = "Settings",
        ["searchPlaceholder"] = "Search by name and content...",
        ["help"] = "Help",
        ["about"] = "About",
        ["donate"] = "Donate",
        ["source"] = "SOURCE",
        ["scanRoot"] = "Scan Root",
        ["scanHint"] = "Search PDFs (default: ENTIRE DISK):",
        ["chooseFolder"] = "Choose Folder",
        ["chooseFolderToScan"] = "Choose a folder to scan…",
        ["openInExplorer"] = "Open in Explorer",
        ["libraryFolder"] = "Library Folder",
        ["changeLibraryFolder"] = "Change Library Folder…",
        ["foundFiles"] = "Found Files",
        ["filesCount"] = "Files: {0}",
        ["found"] = "FOUND: {0}",
        ["delete"] = "Delete",
        ["cancel"] = "Cancel",
        ["ok"] = "OK",
        ["save"] = "Save",
        ["yes"] = "Yes",
        ["no"] = "No",
        ["close"] = "Close",
        ["start"] = "Start",
        ["theme"] = "Theme",
        ["lightTheme"] = "Light Theme",
        ["darkTheme"] = "Dark Theme",
        ["language"] = "Interface Language",
        ["scanning"] = "Scanning...",
        ["analyzing"] = "Analyzing...",
        ["organizing"] = "Copying...",
        ["processingFiles"] = "Processing files...",
        ["aiMsgRead"] = "Reading PDF contents...",
        ["aiMsgCategory"] = "Determining categories...",
        ["aiMsgKeywords"] = "Processing keywords...",
        ["aiMsgAlmost"] = "Almost done...",
        ["aiAnalysisDone"] = "🧠 AI analysis complete",
        ["aiAnalysisTitle"] = "🧠 AI analysis...",
        ["aiFilesDistributed"] = "Files distributed across categories",
        ["smartScanTitle"] = "Smart PDF Scan",
        ["smartScanPrompt"] = "Enter the folder name to save all found PDFs:",
        ["smartSearching"] = "Searching for PDF files on this computer...",
        ["smartCopying"] = "Copying {0} of {1}: {2}",
        ["smartAnalyzing"] = "Analyzing file contents with AI...",
        ["smartScanNoFiles"] = "No PDF files found on this computer. Folder «{0}» created.",
        ["smartScanDone"] = "Done: {0} found, {1} PDFs copied → «{2}».",
        ["aiProvider"] = "AI Provider",
        ["localProvider"] = "Local",
        ["openAi"] = "OpenAI",
        ["gemini"] = "Gemini",
        ["openRouter"] = "OpenRouter",
        ["apiKey"] = "API Key",
        ["model"] = "Model",
        ["test"] = "Test",
        ["checking"] = "Checking...",
        ["keyValid"] = "Key is valid",
        ["invalidFormat"] = "Invalid format",
        ["keyInvalid"] = "Key is invalid or expired",
        ["noAccess"] = "No access or insufficient funds",
        ["modelNotFound"] = "Model not found or retired",
        ["rateLimited"] = "Rate limit exceeded",
        ["networkError"] = "Network error",
        ["aiConnected"] = "connected",
        ["keyMissing"] = "key not set",
        ["aiFallbackToLocal"] = "⚠️ {0} unavailable: {1}. Files classified locally.",
        ["enterKeyFirst"] = "Enter an API key to enable this provider",
        ["sort"] = "Sort",
        ["sortByName"] = "Name",
        ["sortBySize"] = "Size",
        ["sortByDate"] = "Date",
        ["open"] = "Open",
        ["showInExplorer"] = "Show in Explorer",
        ["markAsReviewed"] = "Mark as reviewed",
        ["deleteSelected"] = "Delete selected ({0})",
        ["enterName"] = "Enter name",
        ["rename"] = "Rename",
        ["confirmDelete"] = "This folder and all its contents will be moved to the recycle bin",
        ["addSubcategory"] = "Add Subcategory",
        ["changeIcon"] = "Change Icon",
        ["enterEmoji"] = "Enter emoji",
        ["invalidEmoji"] = "Enter a single emoji (e.g. 📁)",
        ["deleteCategory"] = "Delete Category",
        ["deleteSubcategory"] = "Delete Subcategory",
        ["deleteCategoryConfirm"] = "Delete category «{0}»?",
        ["deleteSubcategoryConfirm"] = "Delete subcategory «{0}»?",
        ["noFiles"] = "No files found",
        ["emptyState"] = "Click Scan to find PDF files",
        ["initialStatus"] = "Choose a library folder to start",
        ["selectScanRootFirst"] = "Select the scan root first",
        ["selectDestinationFirst"] = "Select the destination folder first",
        ["scanComplete"] = "Scan completed: {0} PDF files",
        ["classificationComplete"] = "Classification completed ({0} files).",
        ["fileAlreadyIn"] = "File is already in the library: {0}",
        ["toastDeleted"] = "🗑 Deleted",
        ["toastMoved"] = "Moved: {0}",
        ["toastCopied"] = "✅ Copied: {0} → «{1}»",
        ["renamedFolders"] = "Category folders renamed.",
        ["errorAddingFile"] = "Failed to add file: {0}",
        ["errorMovingFile"] = "Failed to move file: {0}",
        ["errorRenamingFolder"] = "Failed to rename folder: {0}",
        ["errorRenamingSubfolder"] = "Failed to rename subfolder: {0}",
        ["errorCreatingFolder"] = "Failed to create folder: {0}",
        ["errorCreatingSubfolder"] = "Failed to create subfolder: {0}",
        ["errorScanning"] = "Scan error: {0}",
        ["errorSmartScanning"] = "Smart scan error: {0}",
        ["errorClassification"] = "Classification error: {0}",
        ["errorAnalysis"] = "Analysis error: {0}",
        ["monitoringStopped"] = "Library monitoring stopped: {0}",
        ["categoryAdded"] = "Category «{0}» added.",
        ["categoryExists"] = "Category «{0}» already exists.",
        ["categoryRenamed"] = "Category renamed: {0}",
        ["categoryDeleted"] = "Category deleted: {0}",
        ["categoryIconChanged"] = "Icon of category «{0}» changed.",
        ["subcategoryAdded"] = "Subcategory added: {0}",
        ["subcategoryExists"] = "This subcategory already exists.",
        ["subcategoryRenamed"] = "Subcategory renamed: {0}",
        ["subcategoryDeleted"] = "Subcategory deleted: {0}",
        ["copyComplete"] = "Copied files: {0} → «{1}»",
        ["updatedFilesCount"] = "Updated {0} files after classification.",
        ["libraryScanned"] = "Found {0} PDF files.",
        ["libraryEmpty"] = "No PDF files found in the library.",
        ["libraryNotSelected"] = "Library folder is not selected.",
        ["destinationNotSelected"] = "Destination folder is not selected.",
        ["libraryNotFound"] = "Library folder not found.",
        ["scanRootNotFound"] = "Scan root folder not found.",
        ["documentsFolderNotFound"] = "Failed to determine the documents folder.",
        ["selectedLibrary"] = "Selected library: {0}",
        ["selectedDestination"] = "Selected destination: {0}",
        ["scanningLibrary"] = "Scanning library...",
        ["scanningFolder"] = "Scanning the selected folder...",
        ["cannotDeleteSystemCategory"] = "System categories cannot be deleted.",
        ["cannotDeleteSystemSubcategory"] = "System subcategories cannot be deleted.",
        ["cannotRenameSystemCategory"] = "System categories cannot be renamed.",
        ["cannotRenameSystemSubcategory"] = "System subcategories cannot be renamed.",
        ["aboutLater"] = "Information about the author and version will appear later.",
        ["appName"] = "PDF Organizer Windows",
        ["author"] = "Jordan Miller",
        ["description"] = "PDFSort — an application for automatic PDF document organization using AI and local classification.",
        ["helpTitle"] = "PDF Organizer Help",
        ["helpStep1"] = "Choose the library folder (MyPDF) in the settings or via the button in the main window.",
        ["helpStep2"] = "Choose the scan root (the folder where PDF files should be searched).",
        ["helpStep3"] = "Click Scan to find all PDF files in the selected folder.",
        ["helpStep4"] = "The application will automatically analyze the contents of each PDF.",
        ["helpStep5"] = "Classification can be local (by keywords) or AI (OpenAI, Gemini, OpenRouter).",
        ["helpStep6"] = "Configure the AI provider and API keys in the settings window.",
        ["helpStep7"] = "After analysis, files are copied to the library into category folders.",
        ["helpStep8"] = "You can browse files, search by name, and sort them.",
        ["helpStep9"] = "Drag files between categories for manual organization.",
        ["helpStep10"] = "Create custom categories and subcategories.",
        ["helpStep11"] = "Files that require review appear in the Needs Review section.",
        ["helpStep12"] = "When you change the language, category folders are renamed automatically.",
        ["helpSubtitle"] = "Get your PDF documents in order in minutes",
        ["helpStagesHead"] = "HOW IT WORKS",
        ["helpStage1Title"] = "Setup",
        ["helpStage1Text"] = "Choose your library folder (MyPDF) and the scan root.",
        ["helpStage2Title"] = "Scan",
        ["helpStage2Text"] = "Find every PDF across your disk or in a chosen folder.",
        ["helpStage3Title"] = "Classification",
        ["helpStage3Text"] = "Locally by keywords or with smart AI analysis.",
        ["helpStage4Title"] = "Organization",
        ["helpStage4Text"] = "Files are automatically sorted into categories — the rest is up to you.",
        ["helpStepsHead"] = "STEP-BY-STEP GUIDE",
        ["helpStepTitle1"] = "Library folder",
        ["helpStepTitle2"] = "Scan root",
        ["helpStepTitle3"] = "Scan",
        ["helpStepTitle4"] = "Auto-analysis",
        ["helpStepTitle5"] = "Local or AI",
        ["helpStepTitle6"] = "AI provider",
        ["helpStepTitle7"] = "Categories",
        ["helpStepTitle8"] = "Browse & search",
        ["helpStepTitle9"] = "Drag & drop",
        ["helpStepTitle10"] = "Custom categories",
        ["helpStepTitle11"] = "Needs review",
        ["helpStepTitle12"] = "Change language",
        ["helpTipTitle"] = "Tip",
        ["helpTipText"] = "Start with Smart Scan: the app finds every PDF on your computer and sorts them into categories for you.",
        ["dropToAddTitle"] = "Drop PDF files here",
        ["dropToAddHint"] = "Files will be scanned, analyzed and added to the library",
        ["dropAdded"] = "✅ Added PDF: {0}",
        ["dropNoPdf"] = "No PDF files found",
        ["dropDuplicates"] = "These files are already in the library",
        ["dropFilesHint"] = "Or drag PDF files into the window",
    };

    /// <summary>
    /// Inside a value, string.Format treats only braces specially, so the „“ and «» quotes here
    /// need no escaping. A literal brace in any table would have to be written as {{ or }} for the
    /// formatting overload of T, or Format would throw. The catch would then return the unformatted
    /// text. Missing German keys fall back to Russian, not English.
    /// </summary>
    private static readonly Dictionary<string, string> German = new()
    {
        ["navigation"] = "Navigation",
        ["allFiles"] = "Alle Dateien",
        ["newFiles"] = "Neu",
        ["needsReview"] = "Prüfung erforderlich",
        ["categories"] = "KATEGORIEN",
        ["addCategory"] = "Kategorie hinzufügen",
        ["libraryPath"] = "Bibliothekspfad",
        ["scan"] = "Scannen",
        ["classify"] = "Klassifizieren",
        ["smartScan"] = "Intelligentes Scannen",
        ["settings"] = "Einstellungen",
        ["searchPlaceholder"] = "Nach Namen und Inhalt suchen...",
        ["help"] = "Hilfe",
        ["about"] = "Über",
        ["donate"] = "Spenden",
        ["source"] = "QUELLE",
        ["scanRoot"] = "Scan-Wurzel",
        ["scanHint"] = "Nach PDFs suchen (Standard: GESAMTES LAUFWERK):",
        ["chooseFolder"] = "Ordner wählen",
        ["chooseFolderToScan"] = "Ordner zum Scannen wählen…",
        ["openInExplorer"] = "Im Explorer öffnen",
        ["libraryFolder"] = "Bibliotheksordner",
        ["changeLibraryFolder"] = "Bibliotheksordner ändern…",
        ["foundFiles"] = "Gefundene Dateien",
        ["filesCount"] = "Dateien: {0}",
        ["found"] = "GEFUNDEN: {0}",
        ["delete"] = "Löschen",
        ["cancel"] = "Abbrechen",
        ["ok"] = "OK",
        ["save"] = "Speichern",
        ["yes"] = "Ja",
        ["no"] = "Nein",
        ["close"] = "Schließen",
        ["start"] = "Starten",
        ["theme"] = "Design",
        ["lightTheme"] = "Helles Design",
        ["darkTheme"] = "Dunkles Design",
        ["language"] = "Oberflächensprache",
        ["scanning"] = "Scannt...",
        ["analyzing"] = "Analysiert...",
        ["organizing"] = "Kopiert...",
        ["processingFiles"] = "Verarbeite Dateien...",
        ["aiMsgRead"] = "Lesen von PDF-Inhalten...",
        ["aiMsgCategory"] = "Kategorien werden ermittelt...",
        ["aiMsgKeywords"] = "Verarbeite Schlüsselwörter...",
        ["aiMsgAlmost"] = "Fast fertig...",
        ["aiAnalysisDone"] = "🧠 KI-Analyse abgeschlossen",
        ["aiAnalysisTitle"] = "🧠 KI-Analyse...",
        ["aiFilesDistributed"] = "Dateien auf Kategorien verteilt",
        ["smartScanTitle"] = "Intelligenter PDF-Scan",
        ["smartScanPrompt"] = "Geben Sie den Ordnernamen zum Speichern aller gefundenen PDFs ein:",
        ["smartSearching"] = "Suche nach PDF-Dateien auf diesem Computer...",
        ["smartCopying"] = "Kopiere {0} von {1}: {2}",
        ["smartAnalyzing"] = "KI-Analyse des Dateiinhalts...",
        ["smartScanNoFiles"] = "Keine PDF-Dateien auf diesem Computer gefunden. Ordner «{0}» erstellt.",
        ["smartScanDone"] = "Fertig: {0} gefunden, {1} PDFs kopiert → «{2}».",
        ["aiProvider"] = "KI-Anbieter",
        ["localProvider"] = "Lokal",
        ["openAi"] = "OpenAI",
        ["gemini"] = "Gemini",
        ["openRouter"] = "OpenRouter",
        ["apiKey"] = "API-Schlüssel",
        ["model"] = "Modell",
        ["test"] = "Test",
        ["checking"] = "Prüfe...",
        ["keyValid"] = "Schlüssel gültig",
        ["invalidFormat"] = "Ungültiges Format",
        ["keyInvalid"] = "Schlüssel ungültig oder abgelaufen",
        ["noAccess"] = "Kein Zugriff oder nicht genügend Guthaben",
        ["modelNotFound"] = "Modell nicht gefunden oder eingestellt",
        ["rateLimited"] = "Anfragenlimit überschritten",
        ["networkError"] = "Netzwerkfehler",
        ["aiConnected"] = "verbunden",
        ["keyMissing"] = "Schlüssel fehlt",
        ["aiFallbackToLocal"] = "⚠️ {0} nicht verfügbar: {1}. Dateien wurden lokal klassifiziert.",
        ["enterKeyFirst"] = "API-Schlüssel eingeben, um den Anbieter zu aktivieren",
        ["sort"] = "Sortierung",
        ["sortByName"] = "Name",
        ["sortBySize"] = "Größe",
        ["sortByDate"] = "Datum",
        ["open"] = "Öffnen",
        ["showInExplorer"] = "Im Explorer anzeigen",
        ["markAsReviewed"] = "Als geprüft markieren",
        ["deleteSelected"] = "Ausgewählte löschen ({0})",
        ["enterName"] = "Namen eingeben",
        ["rename"] = "Umbenennen",
        ["confirmDelete"] = "Dieser Ordner und sein gesamter Inhalt werden in den Papierkorb verschoben",
        ["addSubcategory"] = "Unterkategorie hinzufügen",
        ["changeIcon"] = "Symbol ändern",
        ["enterEmoji"] = "Emoji eingeben",
        ["invalidEmoji"] = "Geben Sie ein einzelnes Emoji ein (z. B. 📁)",
        ["deleteCategory"] = "Kategorie löschen",
        ["deleteSubcategory"] = "Unterkategorie löschen",
        ["deleteCategoryConfirm"] = "Kategorie «{0}» löschen?",
        ["deleteSubcategoryConfirm"] = "Unterkategorie «{0}» löschen?",
        ["noFiles"] = "Keine Dateien gefunden",
        ["emptyState"] = "Klicken Sie auf „Scannen“, um PDF-Dateien zu finden",
        ["initialStatus"] = "Wählen Sie einen Bibliotheksordner, um zu beginnen",
        ["selectScanRootFirst"] = "Wählen Sie zuerst die Scan-Wurzel",
        ["selectDestinationFirst"] = "Wählen Sie zuerst den Zielordner",
        ["scanComplete"] = "Scan abgeschlossen: {0} PDF-Dateien",
        ["classificationComplete"] = "Klassifizierung abgeschlossen ({0} Dateien).",
        ["fileAlreadyIn"] = "Datei ist bereits in der Bibliothek: {0}",
        ["toastDeleted"] = "🗑 Gelöscht",
        ["toastMoved"] = "Verschoben: {0}",
        ["toastCopied"] = "✅ Kopiert: {0} → «{1}»",
        ["renamedFolders"] = "Kategorieordner umbenannt.",
        ["errorAddingFile"] = "Datei konnte nicht hinzugefügt werden: {0}",
        ["errorMovingFile"] = "Datei konnte nicht verschoben werden: {0}",
        ["errorRenamingFolder"] = "Ordner konnte nicht umbenannt werden: {0}",
        ["errorRenamingSubfolder"] = "Unterordner konnte nicht umbenannt werden: {0}",
        ["errorCreatingFolder"] = "Ordner konnte nicht erstellt werden: {0}",
        ["errorCreatingSubfolder"] = "Unterordner konnte nicht erstellt werden: {0}",
        ["errorScanning"] = "Scan-Fehler: {0}",
        ["errorSmartScanning"] = "Fehler beim intelligenten Scannen: {0}",
        ["errorClassification"] = "Klassifizierungsfehler: {0}",
        ["errorAnalysis"] = "Analysefehler: {0}",
        ["monitoringStopped"] = "Bibliotheksüberwachung gestoppt: {0}",
        ["categoryAdded"] = "Kategorie «{0}» hinzugefügt.",
        ["categoryExists"] = "Kategorie «{0}» existiert bereits.",
        ["categoryRenamed"] = "Kategorie umbenannt: {0}",
        ["categoryDeleted"] = "Kategorie gelöscht: {0}",
        ["categoryIconChanged"] = "Symbol der Kategorie «{0}» geändert.",
        ["subcategoryAdded"] = "Unterkategorie hinzugefügt: {0}",
        ["subcategoryExists"] = "Diese Unterkategorie existiert bereits.",
        ["subcategoryRenamed"] = "Unterkategorie umbenannt: {0}",
        ["subcategoryDeleted"] = "Unterkategorie gelöscht: {0}",
        ["copyComplete"] = "Dateien kopiert: {0} → «{1}»",
        ["updatedFilesCount"] = "{0} Dateien nach der Klassifizierung aktualisiert.",
        ["libraryScanned"] = "{0} PDF-Dateien gefunden.",
        ["libraryEmpty"] = "Keine PDF-Dateien in der Bibliothek gefunden.",
        ["libraryNotSelected"] = "Bibliotheksordner ist nicht ausgewählt.",
        ["destinationNotSelected"] = "Zielordner ist nicht ausgewählt.",
        ["libraryNotFound"] = "Bibliotheksordner nicht gefunden.",
        ["scanRootNotFound"] = "Scan-Wurzelordner nicht gefunden.",
        ["documentsFolderNotFound"] = "Dokumentenordner konnte nicht ermittelt werden.",
        ["selectedLibrary"] = "Ausgewählte Bibliothek: {0}",
        ["selectedDestination"] = "Ausgewähltes Ziel: {0}",
        ["scanningLibrary"] = "Bibliothek wird gescannt...",
        ["scanningFolder"] = "Ausgewählter Ordner wird gescannt...",
        ["cannotDeleteSystemCategory"] = "Systemkategorien können nicht gelöscht werden.",
        ["cannotDeleteSystemSubcategory"] = "System-Unterkategorien können nicht gelöscht werden.",
        ["cannotRenameSystemCategory"] = "Systemkategorien können nicht umbenannt werden.",
        ["cannotRenameSystemSubcategory"] = "System-Unterkategorien können nicht umbenannt werden.",
        ["aboutLater"] = "Informationen über Autor und Version folgen später.",
        ["appName"] = "PDF Organizer Windows",
        ["author"] = "Jordan Miller",
        ["description"] = "PDFSort — automatische PDF-Organisation mit KI und lokaler Klassifizierung.",
        ["helpTitle"] = "PDF Organizer Hilfe",
        ["helpStep1"] = "Wählen Sie den Bibliotheksordner (MyPDF) in den Einstellungen oder über die Schaltfläche im Hauptfenster.",
        ["helpStep2"] = "Wählen Sie die Scan-Wurzel (den Ordner, in dem nach PDF-Dateien gesucht werden soll).",
        ["helpStep3"] = "Klicken Sie auf „Scannen“, um alle PDF-Dateien im ausgewählten Ordner zu finden.",
        ["helpStep4"] = "Die Anwendung analysiert automatisch den Inhalt jeder PDF-Datei.",
        ["helpStep5"] = "Die Klassifizierung kann lokal (per Schlüsselwörter) oder per KI (OpenAI, Gemini, OpenRouter) erfolgen.",
        ["helpStep6"] = "Konfigurieren Sie den KI-Anbieter und die API-Schlüssel im Einstellungsfenster.",
        ["helpStep7"] = "Nach der Analyse werden die Dateien in die Bibliothek in Kategorieordner kopiert.",
        ["helpStep8"] = "Sie können Dateien anzeigen, nach Namen suchen und sortieren.",
        ["helpStep9"] = "Ziehen Sie Dateien zwischen Kategorien, um sie manuell zu ordnen.",
        ["helpStep10"] = "Erstellen Sie benutzerdefinierte Kategorien und Unterkategorien.",
        ["helpStep11"] = "Dateien, die eine Prüfung erfordern, erscheinen im Abschnitt „Prüfung erforderlich“.",
        ["helpStep12"] = "Beim Wechseln der Sprache werden die Kategorieordner automatisch umbenannt.",
        ["helpSubtitle"] = "Bringen Sie Ihre PDF-Dokumente in wenigen Minuten in Ordnung",
        ["helpStagesHead"] = "SO FUNKTIONIERT ES",
        ["helpStage1Title"] = "Einrichtung",
        ["helpStage1Text"] = "Wählen Sie den Bibliotheksordner (MyPDF) und die Scan-Wurzel.",
        ["helpStage2Title"] = "Scannen",
        ["helpStage2Text"] = "Finden Sie alle PDF-Dateien auf dem Laufwerk oder in einem gewählten Ordner.",
        ["helpStage3Title"] = "Klassifizierung",
        ["helpStage3Text"] = "Lokal per Schlüsselwörter oder per intelligenter KI-Analyse.",
        ["helpStage4Title"] = "Organisation",
        ["helpStage4Text"] = "Dateien werden automatisch in Kategorien einsortiert — der Rest liegt bei Ihnen.",
        ["helpStepsHead"] = "SCHRITT-FÜR-SCHRITT-ANLEITUNG",
        ["helpStepTitle1"] = "Bibliotheksordner",
        ["helpStepTitle2"] = "Scan-Wurzel",
        ["helpStepTitle3"] = "Scannen",
        ["helpStepTitle4"] = "Auto-Analyse",
        ["helpStepTitle5"] = "Lokal oder KI",
        ["helpStepTitle6"] = "KI-Anbieter",
        ["helpStepTitle7"] = "Kategorien",
        ["helpStepTitle8"] = "Anzeigen & suchen",
        ["helpStepTitle9"] = "Drag & Drop",
        ["helpStepTitle10"] = "Eigene Kategorien",
        ["helpStepTitle11"] = "Prüfung erforderlich",
        ["helpStepTitle12"] = "Sprache wechseln",
        ["helpTipTitle"] = "Tipp",
        ["helpTipText"] = "Beginnen Sie mit dem „Intelligenten Scan“: Die Anwendung findet alle PDF-Dateien auf Ihrem Computer und sortiert sie selbst in Kategorien.",
        ["dropToAddTitle"] = "PDF-Dateien hierher ziehen",
        ["dropToAddHint"] = "Die Dateien werden gescannt, analysiert und zur Bibliothek hinzugefügt",
        ["dropAdded"] = "✅ PDF hinzugefügt: {0}",
        ["dropNoPdf"] = "Keine PDF-Dateien gefunden",
        ["dropDuplicates"] = "Diese Dateien sind bereits in der Bibliothek",
        ["dropFilesHint"] = "Oder ziehen Sie PDF-Dateien ins Fenster",
    };

    /// <summary>
    /// The Spanish table has the same keys. Some values differ in meaning from a literal copy: "ok"
    /// becomes "Aceptar". That is fine, because only the key has to match, and the value just has
    /// to differ from its key for the fallback tests in T and Td. As in the other tables, a missing
    /// key shows Russian text.
    /// </summary>
    private static readonly Dictionary<string, string> Spanish = new()
    {
        ["navigation"] = "NAVEGACIÓN",
        ["allFiles"] = "Todos los archivos",
        ["newFiles"] = "Nuevos",
        ["needsReview"] = "Requiere revisión",
        ["categories"] = "CATEGORÍAS",
        ["addCategory"] = "Añadir categoría",
        ["libraryPath"] = "Ruta de biblioteca",
        ["scan"] = "Escanear",
        ["classify"] = "Clasificar",
        ["smartScan"] = "Escaneo inteligente",
        ["settings"] = "Configuración",
        ["searchPlaceholder"] = "Buscar por nombre y contenido...",
        ["help"] = "Ayuda",
        ["about"] = "Acerca de",
        ["donate"] = "Donar",
        ["source"] = "ORIGEN",
        ["scanRoot"] = "Raíz de escaneo",
        ["scanHint"] = "Buscar PDF (por defecto: TODO EL DISCO):",
        ["chooseFolder"] = "Elegir carpeta",
        ["chooseFolderToScan"] = "Elija una carpeta para escanear…",
        ["openInExplorer"] = "Abrir en el Explorador",
        ["libraryFolder"] = "Carpeta de biblioteca",
        ["changeLibraryFolder"] = "Cambiar carpeta de biblioteca…",
        ["foundFiles"] = "Archivos encontrados",
        ["filesCount"] = "Archivos: {0}",
        ["found"] = "ENCONTRADOS: {0}",
        ["delete"] = "Eliminar",
        ["cancel"] = "Cancelar",
        ["ok"] = "Aceptar",
        ["save"] = "Guardar",
        ["yes"] = "Sí",
        ["no"] = "No",
        ["close"] = "Cerrar",
        ["start"] = "Iniciar",
        ["theme"] = "Tema",
        ["lightTheme"] = "Tema claro",
        ["darkTheme"] = "Tema oscuro",
        ["language"] = "Idioma de la interfaz",
        ["scanning"] = "Escaneando...",
        ["analyzing"] = "Analizando...",
        ["organizing"] = "Copiando...",
        ["processingFiles"] = "Procesando archivos...",
        ["aiMsgRead"] = "Leyendo contenido de PDF...",
        ["aiMsgCategory"] = "Determinando categorías...",
        ["aiMsgKeywords"] = "Procesando palabras clave...",
        ["aiMsgAlmost"] = "Casi listo...",
        ["aiAnalysisDone"] = "🧠 Análisis de IA completado",
        ["aiAnalysisTitle"] = "🧠 Análisis de IA...",
        ["aiFilesDistributed"] = "Archivos distribuidos por categorías",
        ["smartScanTitle"] = "Escaneo inteligente de PDF",
        ["smartScanPrompt"] = "Introduzca el nombre de la carpeta para guardar todos los PDF encontrados:",
        ["smartSearching"] = "Buscando archivos PDF en este equipo...",
        ["smartCopying"] = "Copiando {0} de {1}: {2}",
        ["smartAnalyzing"] = "Analizando contenido con IA...",
        ["smartScanNoFiles"] = "No se encontraron archivos PDF en este equipo. Carpeta «{0}» creada.",
        ["smartScanDone"] = "Listo: {0} encontrados, {1} PDF copiados → «{2}».",
        ["aiProvider"] = "Proveedor de IA",
        ["localProvider"] = "Local",
        ["openAi"] = "OpenAI",
        ["gemini"] = "Gemini",
        ["openRouter"] = "OpenRouter",
        ["apiKey"] = "Clave API",
        ["model"] = "Modelo",
        ["test"] = "Probar",
        ["checking"] = "Comprobando...",
        ["keyValid"] = "Clave válida",
        ["invalidFormat"] = "Formato no válido",
        ["keyInvalid"] = "Clave no válida o caducada",
        ["noAccess"] = "Sin acceso o fondos insuficientes",
        ["modelNotFound"] = "Modelo no encontrado o retirado",
        ["rateLimited"] = "Límite de solicitudes superado",
        ["networkError"] = "Error de red",
        ["aiConnected"] = "conectado",
        ["keyMissing"] = "clave no configurada",
        ["aiFallbackToLocal"] = "⚠️ {0} no disponible: {1}. Los archivos se clasificaron localmente.",
        ["enterKeyFirst"] = "Introduce una clave API para habilitar el proveedor",
        ["sort"] = "Ordenar",
        ["sortByName"] = "Nombre",
        ["sortBySize"] = "Tamaño",
        ["sortByDate"] = "Fecha",
        ["open"] = "Abrir",
        ["showInExplorer"] = "Mostrar en el Explorador",
        ["markAsReviewed"] = "Marcar como revisado",
        ["deleteSelected"] = "Eliminar seleccionados ({0})",
        ["enterName"] = "Introduzca el nombre",
        ["rename"] = "Renombrar",
        ["confirmDelete"] = "Esta carpeta y todo su contenido se moverán a la papelera de reciclaje",
        ["addSubcategory"] = "Añadir subcategoría",
        ["changeIcon"] = "Cambiar icono",
        ["enterEmoji"] = "Introduzca emoji",
        ["invalidEmoji"] = "Introduzca un solo emoji (p. ej. 📁)",
        ["deleteCategory"] = "Eliminar categoría",
        ["deleteSubcategory"] = "Eliminar subcategoría",
        ["deleteCategoryConfirm"] = "¿Eliminar la categoría «{0}»?",
        ["deleteSubcategoryConfirm"] = "¿Eliminar la subcategoría «{0}»?",
        ["noFiles"] = "No se encontraron archivos",
        ["emptyState"] = "Pulse Escanear para buscar archivos PDF",
        ["initialStatus"] = "Elija una carpeta de biblioteca para empezar",
        ["selectScanRootFirst"] = "Seleccione primero la raíz de escaneo",
        ["selectDestinationFirst"] = "Seleccione primero la carpeta de destino",
        ["scanComplete"] = "Escaneo completado: {0} archivos PDF",
        ["classificationComplete"] = "Clasificación completada ({0} archivos).",
        ["fileAlreadyIn"] = "El archivo ya está en la biblioteca: {0}",
        ["toastDeleted"] = "🗑 Eliminado",
        ["toastMoved"] = "Movido: {0}",
        ["toastCopied"] = "✅ Copiado: {0} → «{1}»",
        ["renamedFolders"] = "Carpetas de categorías renombradas.",
        ["errorAddingFile"] = "No se pudo añadir el archivo: {0}",
        ["errorMovingFile"] = "No se pudo mover el archivo: {0}",
        ["errorRenamingFolder"] = "No se pudo renombrar la carpeta: {0}",
        ["errorRenamingSubfolder"] = "No se pudo renombrar la subcarpeta: {0}",
        ["errorCreatingFolder"] = "No se pudo crear la carpeta: {0}",
        ["errorCreatingSubfolder"] = "No se pudo crear la subcarpeta: {0}",
        ["errorScanning"] = "Error de escaneo: {0}",
        ["errorSmartScanning"] = "Error de escaneo inteligente: {0}",
        ["errorClassification"] = "Error de clasificación: {0}",
        ["errorAnalysis"] = "Error de análisis: {0}",
        ["monitoringStopped"] = "Monitoreo de biblioteca detenido: {0}",
        ["categoryAdded"] = "Categoría «{0}» añadida.",
        ["categoryExists"] = "La categoría «{0}» ya existe.",
        ["categoryRenamed"] = "Categoría renombrada: {0}",
        ["categoryDeleted"] = "Categoría eliminada: {0}",
        ["categoryIconChanged"] = "Icono de la categoría «{0}» cambiado.",
        ["subcategoryAdded"] = "Subcategoría añadida: {0}",
        ["subcategoryExists"] = "Esta subcategoría ya existe.",
        ["subcategoryRenamed"] = "Subcategoría renombrada: {0}",
        ["subcategoryDeleted"] = "Subcategoría eliminada: {0}",
        ["copyComplete"] = "Archivos copiados: {0} → «{1}»",
        ["updatedFilesCount"] = "{0} archivos actualizados tras la clasificación.",
        ["libraryScanned"] = "Se encontraron {0} archivos PDF.",
        ["libraryEmpty"] = "No se encontraron archivos PDF en la biblioteca.",
        ["libraryNotSelected"] = "La carpeta de biblioteca no está seleccionada.",
        ["destinationNotSelected"] = "La carpeta de destino no está seleccionada.",
        ["libraryNotFound"] = "No se encontró la carpeta de biblioteca.",
        ["scanRootNotFound"] = "No se encontró la carpeta raíz de escaneo.",
        ["documentsFolderNotFound"] = "No se pudo determinar la carpeta de documentos.",
        ["selectedLibrary"] = "Biblioteca seleccionada: {0}",
        ["selectedDestination"] = "Destino seleccionado: {0}",
        ["scanningLibrary"] = "Escaneando biblioteca...",
        ["scanningFolder"] = "Escaneando la carpeta seleccionada...",
        ["cannotDeleteSystemCategory"] = "Las categorías del sistema no se pueden eliminar.",
        ["cannotDeleteSystemSubcategory"] = "Las subcategorías del sistema no se pueden eliminar.",
        ["cannotRenameSystemCategory"] = "Las categorías del sistema no se pueden renombrar.",
        ["cannotRenameSystemSubcategory"] = "Las subcategorías del sistema no se pueden renombrar.",
        ["aboutLater"] = "La información sobre el autor y la versión aparecerá más tarde.",
        ["appName"] = "PDF Organizer Windows",
        ["author"] = "Jordan Miller",
        ["description"] = "PDFSort: organización automática de documentos PDF con IA y clasificación local.",
        ["helpTitle"] = "Ayuda de PDF Organizer",
        ["helpStep1"] = "Elija la carpeta de biblioteca (MyPDF) en la configuración o mediante el botón de la ventana principal.",
        ["helpStep2"] = "Elija la raíz de escaneo (la carpeta donde buscar archivos PDF).",
        ["helpStep3"] = "Pulse Escanear para buscar todos los archivos PDF en la carpeta seleccionada.",
        ["helpStep4"] = "La aplicación analizará automáticamente el contenido de cada PDF.",
        ["helpStep5"] = "La clasificación puede ser local (por palabras clave) o IA (OpenAI, Gemini, OpenRouter).",
        ["helpStep6"] = "Configure el proveedor de IA y las claves API en la ventana de configuración.",
        ["helpStep7"] = "Tras el análisis, los archivos se copian a la biblioteca en las carpetas de categorías.",
        ["helpStep8"] = "Puede ver los archivos, buscar por nombre y ordenarlos.",
        ["helpStep9"] = "Arrastre archivos entre categorías para ordenarlos manualmente.",
        ["helpStep10"] = "Cree categorías y subcategorías personalizadas.",
        ["helpStep11"] = "Los archivos que requieren revisión aparecen en la sección Requiere revisión.",
        ["helpStep12"] = "Al cambiar de idioma, las carpetas de categorías se renombran automáticamente.",
        ["helpSubtitle"] = "Ponga orden en sus documentos PDF en minutos",
        ["helpStagesHead"] = "CÓMO FUNCIONA",
        ["helpStage1Title"] = "Configuración",
        ["helpStage1Text"] = "Elija la carpeta de biblioteca (MyPDF) y la raíz de escaneo.",
        ["helpStage2Title"] = "Escaneo",
        ["helpStage2Text"] = "Encuentre todos los PDF del disco o de una carpeta elegida.",
        ["helpStage3Title"] = "Clasificación",
        ["helpStage3Text"] = "Localmente por palabras clave o con un análisis inteligente de IA.",
        ["helpStage4Title"] = "Organización",
        ["helpStage4Text"] = "Los archivos se ordenan automáticamente en categorías; el resto depende de usted.",
        ["helpStepsHead"] = "GUÍA PASO A PASO",
        ["helpStepTitle1"] = "Carpeta de biblioteca",
        ["helpStepTitle2"] = "Raíz de escaneo",
        ["helpStepTitle3"] = "Escaneo",
        ["helpStepTitle4"] = "Autoanálisis",
        ["helpStepTitle5"] = "Local o IA",
        ["helpStepTitle6"] = "Proveedor de IA",
        ["helpStepTitle7"] = "Categorías",
        ["helpStepTitle8"] = "Explorar y buscar",
        ["helpStepTitle9"] = "Arrastrar y soltar",
        ["helpStepTitle10"] = "Categorías personalizadas",
        ["helpStepTitle11"] = "Requiere revisión",
        ["helpStepTitle12"] = "Cambiar idioma",
        ["helpTipTitle"] = "Consejo",
        ["helpTipText"] = "Empiece con el Escaneo inteligente: la aplicación encuentra todos los PDF del equipo y los clasifica automáticamente en categorías.",
        ["dropToAddTitle"] = "Arrastra archivos PDF aquí",
        ["dropToAddHint"] = "Los archivos se escanearán, se analizarán y se añadirán a la biblioteca",
        ["dropAdded"] = "✅ PDF añadidos: {0}",
        ["dropNoPdf"] = "No se encontraron archivos PDF",
        ["dropDuplicates"] = "Estos archivos ya están en la biblioteca",
        ["dropFilesHint"] = "O arrastra archivos PDF a la ventana",
    };

    /// <summary>
    /// Static field initializers run in textual order, so this map must stay below the four tables
    /// it references. Placed above them, it would capture null references, and T would throw
    /// NullReferenceException on the first lookup. It stores the table references themselves, not
    /// copies. Adding a language takes a new enum member, a new table and an entry here. Without
    /// the entry, selecting that language makes the indexer in T throw KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<AppLanguage, Dictionary<string, string>> Translations = new()
    {
        [AppLanguage.Russian] = Russian,
        [AppLanguage.English] = English,
        [AppLanguage.German] = German,
        [AppLanguage.Spanish] = Spanish
    };
}
