/*
 * Builds the text and step list for a help dialog. The constructor fills every observable string
 * from the shared localization manager, passing each one a key and a Russian text, and then fills
 * Steps with twelve HelpStep records. A view binds to these properties and to the generated close
 * command. That command only forwards to CloseAction, so the owner must set CloseAction for the
 * button to do anything. Texts are read once, when the object is created, so a later language
 * change leaves an existing instance as it is.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.ObjectModel;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;

namespace PDFOrganizerWindows.Dialogs
{
    public partial class HelpWindowViewModel : ObservableObject
    {
        /// <summary>
        /// Taken once from the shared Instance and used by every lookup in the constructor and in
        /// CreateStep.
        /// </summary>
        private readonly LocalizationManager _localization = LocalizationManager.Instance;

        /// <summary>
        /// The source generator turns each field into a bindable property; the empty default lasts
        /// only until the constructor overwrites it.
        /// </summary>
        [ObservableProperty] private string _helpTitle = string.Empty;
        [ObservableProperty] private string _helpSubtitle = string.Empty;
        [ObservableProperty] private string _helpStagesHead = string.Empty;
        [ObservableProperty] private string _helpStage1Title = string.Empty;
        [ObservableProperty] private string _helpStage1Text = string.Empty;
        [ObservableProperty] private string _helpStage2Title = string.Empty;
        [ObservableProperty] private string _helpStage2Text = string.Empty;
        [ObservableProperty] private string _helpStage3Title = string.Empty;
        [ObservableProperty] private string _helpStage3Text = string.Empty;
        [ObservableProperty] private string _helpStage4Title = string.Empty;
        [ObservableProperty] private string _helpStage4Text = string.Empty;
        [ObservableProperty] private string _helpStepsHead = string.Empty;
        [ObservableProperty] private string _helpTipHead = string.Empty;
        [ObservableProperty] private string _helpTipText = string.Empty;
        [ObservableProperty] private string _closeText = string.Empty;
        /// <summary>
        /// Steps are kept in insertion order, so each step's position matches its Number.
        /// </summary>
        [ObservableProperty] private ObservableCollection<HelpStep> _steps = new();

        public HelpWindowViewModel()
        {
            // The constructor assigns the backing fields, not the generated properties, so no
            // change notifications are raised; the values are in place before any binding reads
            // them.
            _helpTitle = _localization.Td("helpTitle", "Помощь по PDF Organizer");
            _helpSubtitle = _localization.Td("helpSubtitle", "Наведите порядок в PDF-документах за несколько минут");
            _helpStagesHead = _localization.Td("helpStagesHead", "ЭТАПЫ РАБОТЫ");
            _helpStage1Title = _localization.Td("helpStage1Title", "Подготовка");
            _helpStage1Text = _localization.Td("helpStage1Text", "Выберите папку библиотеки (MyPDF) и корень сканирования.");
            _helpStage2Title = _localization.Td("helpStage2Title", "Сканирование");
            _helpStage2Text = _localization.Td("helpStage2Text", "Найдите все PDF-файлы на всём диске или в выбранной папке.");
            _helpStage3Title = _localization.Td("helpStage3Title", "Классификация");
            _helpStage3Text = _localization.Td("helpStage3Text", "Локально по ключевым словам или с помощью умного AI-анализа.");
            _helpStage4Title = _localization.Td("helpStage4Title", "Организация");
            _helpStage4Text = _localization.Td("helpStage4Text", "Файлы автоматически раскладываются по категориям — остальное в ваших руках.");
            _helpStepsHead = _localization.Td("helpStepsHead", "ПОШАГОВАЯ ИНСТРУКЦИЯ");
            _helpTipHead = _localization.Td("helpTipTitle", "Совет");
            _helpTipText = _localization.Td("helpTipText", "Начните с «Умного сканирования»: приложение найдёт все PDF-файлы на компьютере и само разложит их по категориям.");
            _closeText = _localization.Td("close", "Закрыть");

            // This runs after the string fields are set and relies on _localization, which the
            // field initializer has already assigned.
            LoadSteps();
        }

        private void LoadSteps()
        {
            // Clearing first means a repeated call replaces the list instead of adding a second
            // set of twelve.
            Steps.Clear();
            // The accent colours repeat every six steps: step 1 and step 7 both get #C8F72A, and
            // step 6 and step 12 both get #5DA9FF.
            Steps.Add(CreateStep(1, "📂", "helpStepTitle1", "helpStep1", "#C8F72A", "Папка библиотеки", "Выберите папку библиотеки (MyPDF) в настройках или через кнопку в главном окне."));
            Steps.Add(CreateStep(2, "📍", "helpStepTitle2", "helpStep2", "#61C9FF", "Корень сканирования", "Выберите корень сканирования (папку, где искать PDF-файлы)."));
            Steps.Add(CreateStep(3, "🔍", "helpStepTitle3", "helpStep3", "#A26BFF", "Сканирование", "Нажмите «Сканировать» для поиска всех PDF-файлов в выбранной папке."));
            Steps.Add(CreateStep(4, "⚙\uFE0F", "helpStepTitle4", "helpStep4", "#FFB347", "Автоанализ", "Приложение автоматически проанализирует содержимое каждого PDF."));
            Steps.Add(CreateStep(5, "🤖", "helpStepTitle5", "helpStep5", "#FFD25A", "Локально или AI", "Классификация может быть локальной (по ключевым словам) или AI (OpenAI, Gemini, OpenRouter)."));
            Steps.Add(CreateStep(6, "🔑", "helpStepTitle6", "helpStep6", "#5DA9FF", "AI-провайдер", "Настройте AI-провайдер и API-ключи в окне настроек."));
            Steps.Add(CreateStep(7, "🗂\uFE0F", "helpStepTitle7", "helpStep7", "#C8F72A", "Категории", "После анализа файлы будут скопированы в библиотеку в папки категорий."));
            Steps.Add(CreateStep(8, "👀", "helpStepTitle8", "helpStep8", "#61C9FF", "Просмотр и поиск", "Вы можете просматривать файлы, искать по имени, сортировать."));
            Steps.Add(CreateStep(9, "🧲", "helpStepTitle9", "helpStep9", "#A26BFF", "Drag-and-drop", "Перетаскивайте файлы между категориями для ручного упорядочивания."));
            Steps.Add(CreateStep(10, "➕", "helpStepTitle10", "helpStep10", "#FFB347", "Свои категории", "Создавайте пользовательские категории и подкатегории."));
            Steps.Add(CreateStep(11, "⚠\uFE0F", "helpStepTitle11", "helpStep11", "#FFD25A", "Нужна проверка", "Файлы, требующие проверки, отображаются в разделе «Нужна проверка»."));
            Steps.Add(CreateStep(12, "🌐", "helpStepTitle12", "helpStep12", "#5DA9FF", "Смена языка", "При смене языка папки категорий переименовываются автоматически."));
        }

        /// <summary>
        /// Number, emoji and colour pass through unchanged, and only the two texts go through Td.
        /// For example, step 3 takes its title from Td("helpStepTitle3", …) and its description
        /// from Td("helpStep3", …).
        /// </summary>
        private HelpStep CreateStep(int number, string emoji, string titleKey, string descriptionKey, string accentColor, string fallbackTitle, string fallbackDescription)
        {
            return new HelpStep(
                number,
                emoji,
                _localization.Td(titleKey, fallbackTitle),
                _localization.Td(descriptionKey, fallbackDescription),
                accentColor);
        }

        /// <summary>
        /// The attribute generates a CloseCommand property that wraps this method for binding.
        /// </summary>
        [RelayCommand]
        private void Close()
        {
            // If no owner has set CloseAction, the command does nothing.
            CloseAction?.Invoke();
        }

        /// <summary>
        /// The owning window assigns this, normally to its own close routine; the view model holds
        /// no reference to the window itself.
        /// </summary>
        public Action? CloseAction { get; set; }
    }
}
