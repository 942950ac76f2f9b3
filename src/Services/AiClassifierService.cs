/*
 * Classifies a batch of PDF files. Each file goes through text extraction and a few local
 * short-circuit checks. When a provider key is present, the file's text is then sent as one chat
 * request to a remote language model; otherwise a local weighted classifier decides. ClassifyAsync
 * clears the shared error list, switches the provider to None if its key is blank, and runs
 * ProcessFileAsync for every file with at most five in flight. ProcessFileAsync builds the prompt
 * with BuildPrompt, sends it through the provider-specific call method and reads the reply with
 * ParseAIResponse. Failures become deduplicated messages in the error list rather than exceptions,
 * so a batch normally yields one classified copy per input file, in input order.
 */
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using PDFOrganizerWindows.Models;

namespace PDFOrganizerWindows.Services;

/// <summary>
/// Сервис для классификации PDF файлов с помощью AI (OpenAI, Gemini или OpenRouter)
/// </summary>
public class AiClassifierService : IAiClassifierService
{
    /// <summary>
    /// Shared by every request of this instance. Its 15-second timeout bounds each single attempt,
    /// and a timeout surfaces as an exception that the call methods or ProcessFileAsync handle like
    /// any other provider failure.
    /// </summary>
    private readonly HttpClient _httpClient;
    private readonly PdfTextExtractorService _textExtractor;
    private readonly SemaphoreSlim _rateLimiter;
    /// <summary>
    /// Pause in milliseconds after each file except the last; ClassifyAsync uses 500 instead when
    /// the provider is Gemini.
    /// </summary>
    private readonly int _delayBetweenRequests;
    
    // Книга определяется ТОЛЬКО по числу страниц (>30), а не по размеру
    internal const int BookPageCount = 30;
    /// <summary>
    /// Files with a known size below this many bytes are sent to review without classification; a
    /// size of 0 (lookup failed) skips that rule.
    /// </summary>
    private const long SmallFileThreshold = 5120; // 5 КБ
    
    /// <summary>
    /// Both collections below are guarded by this lock because parallel file tasks record errors at
    /// the same time. The set only drops repeated messages, while the list keeps them in first-seen
    /// order.
    /// </summary>
    private readonly object _errorsLock = new();
    private readonly List<string> _lastAICallErrors = [];
    private readonly HashSet<string> _lastAICallErrorKeys = [];
    
    /// <summary>
    /// Each instance owns its HTTP client and text extractor, and its error list reflects only the
    /// latest ClassifyAsync call that had files.
    /// </summary>
    public AiClassifierService()
    {
        _httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(15)
        };
        _textExtractor = new PdfTextExtractorService(new PageCountStore());
        _rateLimiter = new SemaphoreSlim(1, 1);
        _delayBetweenRequests = 200;
    }
    
    /// <summary>
    /// Последние ошибки вызова AI (для отображения причины fallback на локальную классификацию)
    /// </summary>
    public IReadOnlyList<string> LastAICallErrors {
        get {
            // Returns a copy taken under the lock, so callers can enumerate it while tasks keep
            // adding messages.
            lock (_errorsLock) { return _lastAICallErrors.ToList(); }
        }
    }

    /// <summary>
    /// Clears the list and the dedupe set together; clearing only the list would leave old keys
    /// that silently suppress the same message in the next batch.
    /// </summary>
    public void ClearAICallErrors()
    {
        lock (_errorsLock) { _lastAICallErrors.Clear(); _lastAICallErrorKeys.Clear(); }
    }

    /// <summary>
    /// Keeps and logs each distinct message once per batch. For example, the same HTTP 401 text
    /// produced by every file appears only once. Blank messages are ignored.
    /// </summary>
    private void RecordAIError(string message)
    {
        if (string.IsNullOrWhiteSpace(message)) return;
        lock (_errorsLock)
        {
            if (_lastAICallErrorKeys.Add(message))
            {
                _lastAICallErrors.Add(message);
                AppLogger.Error("AI.Classify", new Exception(message));
            }
        }
    }

    /// <summary>
    /// Классификация списка файлов с AI
    /// </summary>
    public async Task<IReadOnlyList<PDFFileModel>> ClassifyAsync(
        IEnumerable<PDFFileModel> files,
        AIProvider provider,
        string? openAIKey = null,
        string? geminiKey = null,
        string? openRouterKey = null,
        string openRouterModel = "meta-llama/llama-3.3-70b-instruct",
        Action<int>? onProgress = null)
    {
        var fileList = files.ToList();
        // An empty input returns at once, before the clear below, so errors from the previous
        // batch stay readable.
        if (fileList.Count == 0) return Array.Empty<PDFFileModel>();

        // Cleared before the key check so that the missing-key message below belongs to this
        // batch.
        ClearAICallErrors();

        if (provider != AIProvider.None)
        {
            // Only the key of the chosen provider is checked; keys for other providers are
            // ignored.
            bool missingKey = provider switch
            {
                AIProvider.OpenAI => string.IsNullOrWhiteSpace(openAIKey),
                AIProvider.Gemini => string.IsNullOrWhiteSpace(geminiKey),
                AIProvider.OpenRouter => string.IsNullOrWhiteSpace(openRouterKey),
                _ => false
            };
            if (missingKey)
            {
                RecordAIError($"Ключ для провайдера {provider.DisplayName()} не задан — используется локальная классификация.");
                // Switching to None sends every file down the local path with source Local rather
                // than Fallback, and keeps the call methods from being reached with a blank key.
                provider = AIProvider.None;
            }
        }

        var result = new List<PDFFileModel>(fileList.Count);
        // Tasks are stored in input order, and Task.WhenAll returns results in that same order
        // whatever order they finish in.
        var tasks = new List<Task<PDFFileModel>>();
        // Disposed at method exit, after the awaited WhenAll has let every task finish.
        using var semaphore = new SemaphoreSlim(5); // Max 5 параллельных запросов
        
        // Блокировка для отслеживания прогресса в параллельном режиме
        var progressLock = new object();
        // Guarded by progressLock, so each progress callback receives a distinct count from 1 up
        // to the file count. The callbacks run on thread-pool threads and may arrive out of order.
        int completedCount = 0;
        bool isGemini = provider == AIProvider.Gemini;
        
        // Для Gemini задержка 500 мс вместо 200 мс
        int actualDelay = isGemini ? 500 : _delayBetweenRequests;
        
        for (int i = 0; i < fileList.Count; i++)
        {
            var file = fileList[i];
            // Copied per iteration so the lambda sees this file's own index, which decides whether
            // a pause follows.
            var index = i;
            
            tasks.Add(Task.Run(async () =>
            {
                await semaphore.WaitAsync();
                try
                {
                    // ProcessFileAsync turns extraction and provider errors into a flagged or
                    // locally classified copy, so a failing file normally does not fault its task.
                    var classified = await ProcessFileAsync(
                        file, provider, openAIKey, geminiKey, openRouterKey, openRouterModel, isGemini);
                    
                    int done;
                    lock (progressLock)
                    {
                        completedCount++;
                        done = completedCount;
                    }
                    // Invoked outside the lock so a slow callback does not block the counting in
                    // other tasks.
                    onProgress?.Invoke(done);
                    
                    return classified;
                }
                finally
                {
                    // The slot is released before the pause, so the pause delays this task's
                    // completion while the next waiting file may already start.
                    semaphore.Release();
                    
                    // Задержка между запросами для соблюдения rate limit
                    if (index < fileList.Count - 1)
                    {
                        await Task.Delay(actualDelay);
                    }
                }
            }));
        }
        
        // If any task throws, WhenAll rethrows and the batch returns no results at all.
        var results = await Task.WhenAll(tasks);
        result.AddRange(results);
        
        return result;
    }
    
    /// <summary>
    /// Returns a classified copy of one file and never changes the input. Checks run in a fixed
    /// order and the first match wins: extraction failure, more than 30 pages, encryption, known
    /// size under 5 KB, under 20 characters of text, then the provider call, then local
    /// classification. For example, a file reported as both encrypted and 40 pages long is returned
    /// as a finished Tech book, not as password protected, because the page check comes first.
    /// </summary>
    private async Task<PDFFileModel> ProcessFileAsync(
        PDFFileModel original,
        AIProvider provider,
        string? openAIKey,
        string? geminiKey,
        string? openRouterKey,
        string openRouterModel,
        bool isGemini)
    {
        // The with expression makes a copy that every return path builds on, leaving the caller's
        // instance unchanged.
        var file = original with { };
        
        // Извлечение текста
        PdfTextExtractionResult extraction;
        try
        {
            extraction = _textExtractor.ExtractZones(original.Path);
        }
        catch
        {
            // Any exception from extraction ends processing here with zero confidence and a review
            // flag; nothing is added to the error list.
            return file with
            {
                IsAnalyzed = true,
                NeedsReview = true,
                ReviewReason = ReviewReason.LowConfidence,
                ClassificationSource = ClassificationSource.Local,
                Confidence = 0,
                ScanState = ScanState.NeedsReview
            };
        }
        
        var pageCount = extraction.PageCount;
        var text = extraction.CombinedText;
        var isEncrypted = extraction.IsEncrypted;
        
        // КНИГА: ТОЛЬКО по числу страниц (>30), НЕ по размеру файла
        if (pageCount > BookPageCount)
        {
            // Files above 30 pages go straight to Tech with full confidence and no provider call;
            // a file of exactly 30 pages continues to the later checks.
            return file with
            {
                Category = PDFCategory.Tech,
                Subcategory = PDFSubcategory.None,
                SubcategoryName = null,
                Confidence = 1.0,
                NeedsReview = false,
                ReviewReason = null,
                ClassificationSource = ClassificationSource.Local,
                IsAnalyzed = true,
                ScanState = ScanState.Done
            };
        }
        
        // ENCRYPTED
        if (isEncrypted)
        {
            // Encrypted files are not classified at all; they are flagged for review as password
            // protected.
            return file with
            {
                IsAnalyzed = true,
                NeedsReview = true,
                ReviewReason = ReviewReason.PasswordProtected,
                ClassificationSource = ClassificationSource.Local,
                Confidence = 0,
                ScanState = ScanState.NeedsReview
            };
        }
        
        // МАЛЫЙ ФАЙЛ
        long fileSize = 0;
        // A failed size lookup leaves fileSize at 0, which skips the small-file rule and passes 0
        // to the prompt and to the local classifier.
        try { fileSize = new FileInfo(original.Path).Length; } catch { }
        // Example: a 3,000-byte file is flagged for review before any text check, while a file of
        // 5,120 bytes or more continues.
        if (fileSize > 0 && fileSize < SmallFileThreshold)
        {
            return file with
            {
                IsAnalyzed = true,
                NeedsReview = true,
                ReviewReason = ReviewReason.LowConfidence,
                ClassificationSource = ClassificationSource.Local,
                Confidence = 0,
                ScanState = ScanState.NeedsReview
            };
        }
        
        // НЕТ ТЕКСТА → LLM не вызываем (нет содержимого для анализа)
        if (string.IsNullOrWhiteSpace(text) || text.Length < 20)
        {
            // Recorded only when a provider was active, so a run without a key adds nothing per
            // scanned file. Each message names its file, so deduplication does not merge them.
            if (provider != AIProvider.None)
                RecordAIError($"{provider.DisplayName()}: текст не извлечён из PDF (пусто или короче 20 символов — вероятно, скан). AI-классификация пропущена, файл обработан локально: {original.Name}");
            // The file name is prepended so the local classifier still has words to match when the
            // text is empty. The result is labeled Local even when a provider was chosen.
            var (cat, sub, conf, review) = ClassificationHelpers.ClassifyWeighted(original.Name + " " + text, fileSize);
            return file with
            {
                Category = cat,
                Subcategory = sub,
                SubcategoryName = sub != PDFSubcategory.None ? sub.FolderName() : null,
                Confidence = conf,
                NeedsReview = review,
                ReviewReason = review ? ReviewReason.LowConfidence : null,
                ClassificationSource = ClassificationSource.Local,
                IsAnalyzed = true,
                ScanState = review ? ScanState.NeedsReview : ScanState.Done
            };
        }
        
        // AI КЛАССИФИКАЦИЯ
        var classifiedCategory = PDFCategory.Other;
        var classifiedSubcategory = PDFSubcategory.None;
        double classifiedConfidence = 0;
        bool classifiedNeedsReview = false;
        string? classifiedSubcategoryName = null;
        ClassificationSource classifiedSource = ClassificationSource.Local;
        // These defaults matter only if the provider path yields a usable category; otherwise
        // usedAI stays false and the local branch below decides the result.
        bool usedAI = false;
        
        if (provider != AIProvider.None)
        {
            try
            {
                // BuildPrompt sits inside the try, so a failure while building or sending lands in
                // the same catch and falls back to local classification.
                var prompt = BuildPrompt(original.Name, text, fileSize);
                string aiResult;
                
                switch (provider)
                {
                    case AIProvider.OpenAI:
                        // The null-forgiving key relies on ClassifyAsync, which switched the
                        // provider to None when this key was blank.
                        aiResult = await CallOpenAIAsync(prompt, openAIKey!);
                        break;
                    case AIProvider.Gemini:
                        aiResult = await CallGeminiAsync(prompt, geminiKey!);
                        break;
                    case AIProvider.OpenRouter:
                        aiResult = await CallOpenRouterAsync(prompt, openRouterKey!, openRouterModel);
                        break;
                    default:
                        aiResult = string.Empty;
                        break;
                }
                
                // An empty reply, an unparsable reply or a category that maps to Other leaves
                // usedAI false. That leads to local classification with source Fallback and adds
                // no entry to the error list.
                if (!string.IsNullOrEmpty(aiResult))
                {
                    var aiResponse = ParseAIResponse(aiResult);
                    if (aiResponse != null)
                    {
                        var category = PdfCategoryExtensions.FromFolderName(aiResponse.category);
                        if (category != PDFCategory.Other)
                        {
                            classifiedCategory = category;
                            classifiedSubcategory = PDFSubcategory.None;
                            classifiedSubcategoryName = null;
                            
                            if (!string.IsNullOrEmpty(aiResponse.subcategory))
                            {
                                // A subcategory is accepted only if it belongs to the chosen
                                // category; otherwise the file keeps the category with Subcategory
                                // None and a null SubcategoryName.
                                var availableSubs = category.Subcategories();
                                foreach (var sub in availableSubs)
                                {
                                    if (sub.MatchesFolder(aiResponse.subcategory))
                                    {
                                        classifiedSubcategory = sub;
                                        classifiedSubcategoryName = sub.FolderName();
                                        break;
                                    }
                                }
                            }
                            
                            // Clamped here as well because a numeric JSON token passes through the
                            // converter without clamping; for example, 1.3 becomes 1.0. A missing
                            // confidence field stays 0.
                            classifiedConfidence = Math.Clamp(aiResponse.confidence, 0, 1);
                            classifiedNeedsReview = false; // AI определил категорию — не нужна проверка
                            
                            // Records which service produced the accepted answer on the file.
                            classifiedSource = provider switch
                            {
                                AIProvider.OpenAI => ClassificationSource.OpenAI,
                                AIProvider.Gemini => ClassificationSource.Gemini,
                                AIProvider.OpenRouter => ClassificationSource.OpenRouter,
                                _ => ClassificationSource.Local
                            };
                            
                            usedAI = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // AI error — logged, fallback to local classification
                RecordAIError($"{provider.DisplayName()}: {ex.Message}");
                usedAI = false;
            }
        }
        
        // Результат
        if (usedAI)
        {
            if (classifiedCategory == PDFCategory.Other)
            {
                // AI вернул "Other" - fallback
                var (cat, sub, conf, review) = ClassificationHelpers.ClassifyWeighted(original.Name + " " + text, fileSize);
                return file with
                {
                    Category = cat,
                    Subcategory = sub,
                    SubcategoryName = sub != PDFSubcategory.None ? sub.FolderName() : null,
                    Confidence = conf,
                    NeedsReview = review,
                    ReviewReason = review ? ReviewReason.LowConfidence : null,
                    ClassificationSource = ClassificationSource.Fallback,
                    IsAnalyzed = true,
                    ScanState = review ? ScanState.NeedsReview : ScanState.Done
                };
            }
            else
            {
                // Results from a model are never flagged for review, whatever the reported
                // confidence; a reply with confidence 0.1 still ends as Done.
                return file with
                {
                    Category = classifiedCategory,
                    Subcategory = classifiedSubcategory,
                    SubcategoryName = classifiedSubcategoryName,
                    Confidence = classifiedConfidence,
                    NeedsReview = classifiedNeedsReview,
                    ReviewReason = classifiedNeedsReview ? ReviewReason.LowConfidence : null,
                    ClassificationSource = classifiedSource,
                    IsAnalyzed = true,
                    ScanState = classifiedNeedsReview ? ScanState.NeedsReview : ScanState.Done
                };
            }
        }
        else
        {
            // Fallback: локальная классификация
            var (cat, sub, conf, review) = ClassificationHelpers.ClassifyWeighted(original.Name + " " + text, fileSize);
            // A provider that was active but gave no usable result is labeled Fallback, while a
            // run without a provider is labeled Local.
            var localSource = provider == AIProvider.None ? ClassificationSource.Local : ClassificationSource.Fallback;
            return file with
            {
                Category = cat,
                Subcategory = sub,
                SubcategoryName = sub != PDFSubcategory.None ? sub.FolderName() : null,
                Confidence = conf,
                NeedsReview = review,
                ReviewReason = review ? ReviewReason.LowConfidence : null,
                ClassificationSource = localSource,
                IsAnalyzed = true,
                ScanState = review ? ScanState.NeedsReview : ScanState.Done
            };
        }
    }
    
    /// <summary>
    /// Сформировать промпт для AI
    /// </summary>
    private string BuildPrompt(string fileName, string text, long fileSize)
    {
        // Lists every category except Other with its allowed subcategories, then the document
        // text, fixed routing rules and the exact JSON shape that ParseAIResponse reads.
        var sb = new StringBuilder();
        
        sb.AppendLine("Ты — классификатор документов. Определи категорию и подкатегорию документа.");
        sb.AppendLine();
        sb.AppendLine($"Имя файла: {fileName}");
        
        // 5 * 1024 * 1024 is 5,242,880 bytes; only larger files get the size hint, and a size of 0
        // from a failed lookup adds nothing.
        if (fileSize > 5 * 1024 * 1024)
        {
            sb.AppendLine("Размер файла: большой (более 5 МБ). Крупные файлы часто являются книгами, но это не обязательно.");
        }
        
        sb.AppendLine();
        sb.AppendLine("Возможные категории с подкатегориями:");
        foreach (var cat in Enum.GetValues<PDFCategory>().Where(c => c != PDFCategory.Other))
        {
            // These folder names are the strings ProcessFileAsync later matches the reply against
            // through FromFolderName and MatchesFolder.
            sb.Append($"<{cat.FolderName()}> (подкатегории: ");
            var subs = cat.Subcategories();
            sb.Append(string.Join(", ", subs.Select(s => s.FolderName())));
            sb.AppendLine(")");
        }
        
        sb.AppendLine();
        sb.AppendLine("Текст документа (начало, середина, конец):");
        // Only the first 3,000 characters are sent; for example, 10,000 characters of text become
        // 3,000 plus an ellipsis, which bounds the request size.
        var excerpt = text.Length > 3000 ? text.Substring(0, 3000) + "..." : text;
        sb.AppendLine(excerpt);
        sb.AppendLine();
        sb.AppendLine("ВАЖНЫЕ ПРАВИЛА:");
        sb.AppendLine("1. Категория и подкатегория должны быть совместимы.");
        sb.AppendLine("2. Если не уверен — ставь низкую уверенность.");
        sb.AppendLine("3. Отвечай ТОЛЬКО в формате JSON, без пояснений.");
        sb.AppendLine("4. Bewerbung, Lebenslauf, Zeugnisse, Anlagen → personal / resume.");
        sb.AppendLine("5. Führerschein, Fahrerlaubnis, Personalausweis, Reisepass → personal / passport.");
        sb.AppendLine("6. Teilnahmebestätigung, Unterweisung, Zertifikat, Fortbildung, DEKRA → education / certificate.");
        sb.AppendLine("7. НЕ относи документы о трудоустройстве, удостоверения и сертификаты об обучении к категории finance.");
        sb.AppendLine();
        sb.AppendLine("Формат ответа:");
        // The keys shown here must match the AiResponse properties, although matching ignores
        // case.
        sb.AppendLine("{\"category\": \"название_категории\", \"subcategory\": \"название_подкатегории_или_null\", \"confidence\": 0.0-1.0}");
        
        return sb.ToString();
    }
    
    /// <summary>
    /// Case-insensitive binding lets a reply using Category or CONFIDENCE still fill the lower-case
    /// properties of AiResponse.
    /// </summary>
    private static readonly JsonSerializerOptions AiResponseOptions = new() { PropertyNameCaseInsensitive = true };

    /// <summary>
    /// Парсинг ответа AI
    /// </summary>
    private AiResponse? ParseAIResponse(string json)
    {
        // Returns null instead of throwing for any reply without a parsable object, and the caller
        // treats null as no answer.
        var cleaned = json.Trim();
        
        // Убираем markdown ```json и ```
        if (cleaned.StartsWith("```json"))
            cleaned = cleaned.Substring(7);
        // Only a fence opening with the json tag is stripped at the start; a bare opening fence is
        // left in place and skipped by the brace search below.
        if (cleaned.EndsWith("```"))
            cleaned = cleaned.Substring(0, cleaned.Length - 3);
        cleaned = cleaned.Trim();
        
        // Ищем начало и конец JSON объекта
        var start = cleaned.IndexOf('{');
        var end = cleaned.LastIndexOf('}');
        
        // The span runs from the first opening brace to the last closing brace, so surrounding
        // prose is dropped. For example, a reply like Result: {...} ok yields just the braced
        // object. Without a brace pair the result is null.
        if (start == -1 || end == -1 || start >= end)
            return null;
        
        var jsonStr = cleaned.Substring(start, end - start + 1);
        
        try
        {
            // Properties missing from the reply keep their defaults: empty strings and confidence
            // 0.
            return JsonSerializer.Deserialize<AiResponse>(jsonStr, AiResponseOptions);
        }
        catch
        {
            return null;
        }
    }
    
    /// <summary>
    /// The lower-case property names mirror the JSON keys requested in the prompt.
    /// </summary>
    private class AiResponse
    {
        public string category { get; set; } = string.Empty;
        /// <summary>
        /// A JSON null is stored as null despite this default, which is why ProcessFileAsync tests
        /// it with IsNullOrEmpty.
        /// </summary>
        public string subcategory { get; set; } = string.Empty;

        /// <summary>
        /// Uses the lenient converter because replies carry confidence either as a number or as a
        /// string.
        /// </summary>
        [JsonConverter(typeof(LenientDoubleConverter))]
        public double confidence { get; set; }
    }

    /// <summary>
    /// Лояльный парсер confidence: модели возвращают его то числом (0.85),
    /// то строкой ("0.85", "85%").
    /// </summary>
    private sealed class LenientDoubleConverter : JsonConverter<double>
    {
        /// <summary>
        /// Numbers are returned as read, without clamping. Strings have commas turned into dots and
        /// a trailing percent sign removed (the value then divided by 100), are parsed with the
        /// invariant culture, and are clamped to 0–1; for example, 0,85 and 85% both become 0.85.
        /// A null token or an unparsable string gives 0.
        /// </summary>
        public override double Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Number)
                return reader.GetDouble();
            if (reader.TokenType == JsonTokenType.String)
            {
                var raw = reader.GetString()?.Trim();
                var percent = raw != null && raw.EndsWith('%');
                if (raw != null) raw = raw.Replace(',', '.').TrimEnd('%');
                if (double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out var v))
                    return Math.Clamp(percent ? v / 100 : v, 0, 1);
            }
            return 0;
        }

        /// <summary>
        /// Serialization writes the value as a plain JSON number.
        /// </summary>
        public override void Write(Utf8JsonWriter writer, double value, JsonSerializerOptions options)
            => writer.WriteNumberValue(value);
    }
    
    /// <summary>
    /// Отправить запрос; при неуспешном статусе бросить исключение с названием сервиса, кодом и телом ответа.
    /// </summary>
    private async Task<HttpResponseMessage> SendCheckedAsync(string provider, HttpRequestMessage request)
    {
        // Returns the response only for a 2xx status. Otherwise it reads the body for detail and
        // throws an exception with a readable message, which ProcessFileAsync records.
        var response = await _httpClient.SendAsync(request);
        if (response.IsSuccessStatusCode) return response;

        var body = await TryReadBodyAsync(response);
        throw new Exception(DescribeFailure(provider, (int)response.StatusCode, body));
    }

    private static async Task<string?> TryReadBodyAsync(HttpResponseMessage response)
    {
        try
        {
            var body = await response.Content.ReadAsStringAsync();
            // Bodies longer than 300 characters are cut to 300 plus an ellipsis to keep error
            // messages short; if reading fails, null is returned and only the status is reported.
            return body.Length > 300 ? body[..300] + "…" : body;
        }
        catch
        {
            return null;
        }
    }

    private static string DescribeFailure(string provider, int status, string? body)
    {
        // Known status codes get a specific reason; any other code, such as 500, falls into the
        // generic service-error arm.
        var reason = status switch
        {
            400 => "неверный запрос (HTTP 400)",
            401 => "неверный или неактивный API-ключ (HTTP 401)",
            402 => "недостаточно средств/кредитов на аккаунте (HTTP 402)",
            403 => "доступ запрещён (HTTP 403)",
            404 => "модель не найдена или удалена (HTTP 404)",
            408 => "таймаут запроса (HTTP 408)",
            429 => "превышен лимит запросов, повторите позже (HTTP 429)",
            _ => $"ошибка сервиса (HTTP {status})"
        };
        // Example: OpenRouter with status 429 and an empty body gives the provider name and the
        // 429 reason only; a non-empty body is trimmed and appended after a second colon.
        return string.IsNullOrWhiteSpace(body) ? $"{provider}: {reason}" : $"{provider}: {reason}: {body!.Trim()}";
    }

    /// <summary>
    /// Вызов OpenAI API
    /// </summary>
    private async Task<string> CallOpenAIAsync(string prompt, string apiKey)
    {
        // Repeats the check from ClassifyAsync so this method also rejects an empty key on its
        // own.
        if (string.IsNullOrEmpty(apiKey))
            throw new InvalidOperationException("OpenAI API key missing");
        
        // A low temperature and a 120-token cap keep the reply short, which is enough for the
        // small JSON object requested.
        var request = new
        {
            model = "gpt-4o-mini",
            messages = new[]
            {
                new { role = "user", content = prompt }
            },
            max_tokens = 120,
            temperature = 0.1
        };
        
        var json = JsonSerializer.Serialize(request);
        var content = new StringContent(json, Encoding.UTF8, "application/json");
        
        using var msg = new HttpRequestMessage(HttpMethod.Post, AiEndpoint.Url("https://api.openai.com/v1/chat/completions"))
        {
            Content = content
        };
        msg.Headers.Add("Authorization", "Bearer " + apiKey);
        
        var response = await SendCheckedAsync("OpenAI", msg);
        
        // Reads choices[0].message.content. A missing property makes GetProperty throw, and an
        // empty choices array throws explicitly; both end in the caller's fallback.
        var responseJson = await response.Content.ReadAsStringAsync();
        using var doc = JsonDocument.Parse(responseJson);
        var root = doc.RootElement;
        var choices = root.GetProperty("choices");
        if (choices.GetArrayLength() == 0)
            throw new Exception("No choices");
        
        var message = choices[0].GetProperty("message");
        return message.GetProperty("content").GetString() ?? string.Empty;
    }
    
    /// <summary>
    /// Вызов Gemini API
    /// </summary>
    private async Task<string> CallGeminiAsync(string prompt, string apiKey)
    {
        // Unlike the other two calls, this one retries up to three more times and handles statuses
        // itself instead of using SendCheckedAsync.
        if (string.IsNullOrEmpty(apiKey))
            throw new InvalidOperationException("Gemini API key missing");
        
        // Ключ передаётся заголовком X-goog-api-key, а не в URL.
        var url = AiEndpoint.Url("https://generativelanguage.googleapis.com/v1beta/models/gemini-3.6-flash:generateContent");
        
        // Asks for a JSON MIME type so the reply text should be the bare object, though
        // ParseAIResponse still tolerates fences.
        var request = new
        {
            contents = new[]
            {
                new
                {
                    parts = new[]
                    {
                        new { text = prompt }
                    }
                }
            },
            generationConfig = new
            {
                responseMimeType = "application/json",
                temperature = 0.1,
                maxOutputTokens = 1024
            }
        };
        
        // Serialized once and reused for every attempt; only the request message has to be
        // rebuilt.
        var json = JsonSerializer.Serialize(request);

        // Повтор с задержкой для лимитов Gemini
        int attempt = 0;
        // Trace without Retry-After: a retryable status causes pauses of 4, 8 and 16 seconds
        // before attempts 2, 3 and 4, and a fourth retryable status then throws the retry-limit
        // error.
        int delay = 2000; // Начальная задержка 2 секунды

        while (true)
        {
            try
            {
                // Запрос создаётся заново для каждой попытки: повторно отправить тот же HttpRequestMessage нельзя
                using var msg = new HttpRequestMessage(HttpMethod.Post, url)
                {
                    Content = new StringContent(json, Encoding.UTF8, "application/json")
                };
                msg.Headers.Add("X-goog-api-key", apiKey);

                // ПРИМЕЧАНИЕ: использую прямой вызов _httpClient.SendAsync, 
                // так как нам нужно кастомное поведение для ретраев Gemini
                var response = await _httpClient.SendAsync(msg);

                if (response.IsSuccessStatusCode)
                {
                    var responseJson = await response.Content.ReadAsStringAsync();
                    using var doc = JsonDocument.Parse(responseJson);
                    var root = doc.RootElement;
                    // Reads candidates[0].content.parts[0].text. An empty array or a missing
                    // property throws inside the try and, while attempts remain, is retried by the
                    // catch below.
                    var candidates = root.GetProperty("candidates");
                    if (candidates.GetArrayLength() == 0)
                        throw new Exception("No candidates");
                    
                    var candidate = candidates[0];
                    var contentElement = candidate.GetProperty("content");
                    var parts = contentElement.GetProperty("parts");
                    if (parts.GetArrayLength() == 0)
                        throw new Exception("No parts");
                    
                    var text = parts[0].GetProperty("text").GetString();
                    return text ?? string.Empty;
                }

                // 429 (Too Many Requests) или 5xx (ошибка сервера) — можно повторить
                if (response.StatusCode == System.Net.HttpStatusCode.TooManyRequests || 
                    (int)response.StatusCode >= 500)
                {
                    // The limit is checked before waiting, so after three retries the next
                    // retryable status throws at once. With attempt at 3 the catch filter no
                    // longer applies, and the exception reaches ProcessFileAsync.
                    if (attempt >= 3)
                        throw new Exception(DescribeFailure("Gemini", (int)response.StatusCode, "лимит повторов превышен"));

                    // Проверяем заголовок Retry-After если сервер его прислал
                    if (response.Headers.TryGetValues("Retry-After", out var retryVals) && 
                        int.TryParse(retryVals.FirstOrDefault(), out var retrySeconds))
                    {
                        // Retry-After is read only as whole seconds and scaled by 1,500 ms per
                        // second; for example, a value of 4 waits 6,000 ms. A header in date form
                        // fails int parsing and falls back to doubling.
                        delay = retrySeconds * 1500;
                    }
                    else
                    {
                        delay *= 2; // Экспоненциальная задержка
                    }

                    await Task.Delay(delay);
                    attempt++;
                    continue;
                }

                // Any other non-success status, such as 400 or 401, throws with the status reason
                // and the response body.
                var errorBody = await TryReadBodyAsync(response);
                throw new Exception(DescribeFailure("Gemini", (int)response.StatusCode, errorBody));
            }
            catch (Exception) when (attempt < 3)
            {
                // Catches every exception raised while attempt is below 3, including the status
                // error thrown just above, timeouts and parse failures. It repeats the request
                // after the current delay without doubling it. Once attempt reaches 3 the filter
                // fails and the exception propagates.
                await Task.Delay(delay);
                attempt++;
            }
        }
    }
    
    /// <summary>
    /// Вызов OpenRouter API (OpenAI-совместимый формат)
    /// </summary>
    private async Task<string> CallOpenRouterAsync(string prompt, string apiKey, string model)
    {
        // Same request shape as the OpenAI call, except that the model comes from the caller and
        // extra headers identify the app.
        if (string.IsNullOrEmpty(apiKey))
            throw new InvalidOperationException("OpenRouter API key missing");
        
        var request = new
        {
            model = model,
            messages = new[]
            {
                new { role = "user", content = prompt }
            },
            max_tokens = 120,
            temperature = 0.1
        };
        
        var json = JsonSerializer.Serialize(request);
        var content = new StringContent(json, Encoding.UTF8, "application/json");
        
        using var msg = new HttpRequestMessage(HttpMethod.Post, AiEndpoint.Url("https://openrouter.ai/api/v1/chat/completions"))
        {
            Content = content
        };
        msg.Headers.Add("Authorization", "Bearer " + apiKey);
        // Fixed app-identification headers sent alongside the key.
        msg.Headers.Add("HTTP-Referer", "PDFSort/1.0");
        msg.Headers.Add("X-Title", "PDFSort");
        
        var response = await SendCheckedAsync("OpenRouter", msg);
        
        var responseJson = await response.Content.ReadAsStringAsync();
        using var doc = JsonDocument.Parse(responseJson);
        var root = doc.RootElement;

        // OpenRouter иногда отвечает HTTP 200 с телом {"error": {...}} вместо choices
        try
        {
            // GetProperty throws when there is no error field. The filter below swallows that and
            // any other exception whose message does not start with OpenRouter, while the
            // exception built by DescribeFailure starts with that name and escapes. An error
            // object with a blank message is ignored, and parsing continues to choices.
            var err = root.GetProperty("error");
            var providerMessage = err.GetProperty("message").GetString();
            if (!string.IsNullOrWhiteSpace(providerMessage))
                throw new Exception(DescribeFailure("OpenRouter", 200, providerMessage));
        }
        catch (Exception ex) when (!ex.Message.StartsWith("OpenRouter", StringComparison.Ordinal))
        {
            // поля error нет — ожидаемый успешный ответ
        }

        // Same extraction as in the OpenAI call: choices[0].message.content, with an empty string
        // returned for null content.
        var choices = root.GetProperty("choices");
        if (choices.GetArrayLength() == 0)
            throw new Exception("OpenRouter: пустой ответ (нет choices)");
        
        var message = choices[0].GetProperty("message");
        return message.GetProperty("content").GetString() ?? string.Empty;
    }
}
