// The AI providers against the stand-in stubs/ai_stub.py: the fixture starts it on a free port and
// points PDFSORT_AI_BASE_URL at it, so no request leaves 127.0.0.1.
using System.Diagnostics;
using System.Reflection;
using Avalonia.Headless.XUnit;
using PDFOrganizerWindows.Models;
using PDFOrganizerWindows.Services;
using PDFOrganizerWindows.ViewModels;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;
using Xunit;

namespace PDFOrganizerWindows.Tests;

/// <summary>
/// Started once for the whole AiTests class through IClassFixture, so every test in it shares one
/// stub process; PDFSORT_AI_BASE_URL is process-wide, so AiEndpoint.Url sends all provider requests
/// to this stub for as long as the fixture lives.
/// </summary>
public sealed class AiStub : IDisposable
{
    /// <summary>
    /// Passed to the stub on its command line as the keys it accepts; a key such as "wrong-key" is
    /// expected to come back as HTTP 401.
    /// </summary>
    public const string OpenAiKey = "sk-test", GeminiKey = "gm-test", OpenRouterKey = "or-test";
    /// <summary>
    /// Model is the one the stub serves; BrokenModel is handed to it as the model that fails, which
    /// the fallback test uses for its OpenRouter case.
    /// </summary>
    public const string Model = "meta-llama/llama-3.3-70b-instruct", BrokenModel = "test/broken";
    private readonly Process _process;

    public AiStub()
    {
        // Walks up the parent folders from the test binaries until one holds stubs/ai_stub.py.
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "stubs", "ai_stub.py"))) dir = Path.GetDirectoryName(dir)!;
        var psi = new ProcessStartInfo("python3") { RedirectStandardOutput = true, RedirectStandardError = true };
        // ArgumentList passes each element as one argument with no quoting by hand; port 0 lets
        // the stub choose a free port.
        foreach (var arg in new[] { Path.Combine(dir, "stubs", "ai_stub.py"), "--port", "0", "--openai-key", OpenAiKey,
                     "--gemini-key", GeminiKey, "--openrouter-key", OpenRouterKey, "--model", Model, "--broken-model", BrokenModel })
            psi.ArgumentList.Add(arg);
        _process = Process.Start(psi)!;
        // Reading stderr asynchronously keeps that pipe from filling up and stalling the stub.
        _process.BeginErrorReadLine(); // its request log, drained
        // The first line it prints is its address.
        var url = _process.StandardOutput.ReadLine() ?? throw new InvalidOperationException("stubs/ai_stub.py did not start");
        // Set only once the address is known; AiEndpoint.Url reads it on every call, so requests
        // made from here on go to the stub.
        Environment.SetEnvironmentVariable("PDFSORT_AI_BASE_URL", url);
    }

    public void Dispose()
    {
        // Cleared before the process is killed, so later calls get the provider URLs unchanged.
        Environment.SetEnvironmentVariable("PDFSORT_AI_BASE_URL", null);
        _process.Kill();
        _process.Dispose();
    }
}

public class AiTests : IClassFixture<AiStub>
{
    /// <summary>
    /// Shorthand for the localized texts that the assertions compare against.
    /// </summary>
    private static string T(string key) => LocalizationManager.Instance.T(key);

    /// <summary>
    /// A folder holding one text PDF, padded past the classifier's 5 KB small-file rule with a long
    /// (uncompressed) Keywords entry, which is not page text.
    /// </summary>
    private static string FolderWithPdf(string text)
    {
        var folder = TestApp.NewFolder("ai");
        var builder = new PdfDocumentBuilder();
        builder.DocumentInformation.Keywords = new string('.', 6000);
        builder.AddPage(595, 842).AddText(text, 11, new PdfPoint(40, 800), builder.AddStandard14Font(Standard14Font.Helvetica));
        File.WriteAllBytes(Path.Combine(folder, "document.pdf"), builder.Build());
        return folder;
    }

    [Theory]
    [InlineData(AIProvider.OpenAI, "Invoice 2024-117: payment of 1,250.00 EUR due within 30 days.", PDFCategory.Finance)]
    [InlineData(AIProvider.Gemini, "Patient report: diagnosis after a blood test at the clinic.", PDFCategory.Medical)]
    [InlineData(AIProvider.OpenRouter, "Service contract: this agreement binds both parties.", PDFCategory.Legal)]
    public async Task Each_provider_classifies_by_the_document_text_without_errors(AIProvider provider, string text, PDFCategory expected)
    {
        // No progress callback is given, so the whole result is only returned once the walk has
        // finished.
        var files = await new FileScannerService().ScanAsync(FolderWithPdf(text));
        var ai = new AiClassifierService();

        var result = await ai.ClassifyAsync(files, provider, AiStub.OpenAiKey, AiStub.GeminiKey, AiStub.OpenRouterKey, AiStub.Model);

        Assert.Equal(expected, result[0].Category);
        // The two values are of different enum types, so they are compared by member name.
        Assert.Equal(provider.ToString(), result[0].ClassificationSource.ToString());
        Assert.Empty(ai.LastAICallErrors);
    }

    /// <summary>
    /// Runs on the headless Avalonia UI thread because the test opens the real main window.
    /// </summary>
    [AvaloniaTheory]
    [InlineData(AIProvider.OpenAI, "wrong-key", AiStub.Model, "HTTP 401")]
    // A 200 whose body carries {"error": ...}
    [InlineData(AIProvider.OpenRouter, AiStub.OpenRouterKey, AiStub.BrokenModel, "upstream provider")]
    public async Task A_failing_provider_leaves_the_file_classified_locally_and_the_status_says_why(
        AIProvider provider, string key, string model, string expectedError)
    {
        var window = TestApp.StartMainWindow();
        var vm = (MainWindowViewModel)window.DataContext!;
        (vm.ScanRoot, vm.DestinationPath) = (FolderWithPdf("Invoice 2024-117: payment of 1,250.00 EUR by bank transfer."), "");
        (vm.ActiveAIProviderEnum, vm.OpenAIKey, vm.OpenRouterKey, vm.OpenRouterModel) = (provider, key, key, model);

        // Runs the full scan and classification through the view model, as a click on the button
        // would.
        await vm.ScanLibraryCommand.ExecuteAsync(null);

        var file = Assert.Single(vm.Files);
        // Fallback as the source shows that the local classifier decided after the provider call
        // failed.
        Assert.Equal((PDFCategory.Finance, ClassificationSource.Fallback), (file.Category, file.ClassificationSource));
        // The service is a private field of the view model, read by reflection; renaming that
        // field breaks this test.
        var ai = (IAiClassifierService)typeof(MainWindowViewModel)
            .GetField("_aiClassifierService", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(vm)!;
        var error = Assert.Single(ai.LastAICallErrors);
        Assert.Contains(expectedError, error);
        // The expected status is built from the same template, with the provider's display name
        // and the exact error text.
        Assert.Equal(LocalizationManager.Instance.T("aiFallbackToLocal", provider.DisplayName(), error), vm.StatusMessage);
        window.Close();
    }

    [AvaloniaFact]
    public async Task Settings_test_buttons_check_each_key_and_a_blank_key_is_refused()
    {
        var window = TestApp.StartMainWindow();
        var s = new SettingsViewModel(new SettingsStore(), (MainWindowViewModel)window.DataContext!) { OpenRouterModel = AiStub.Model };

        // Working keys first and then wrong ones, so each button must turn a valid status into an
        // invalid one.
        foreach (var good in new[] { true, false })
        {
            (s.OpenAiKey, s.GeminiKey, s.OpenRouterKey) = good
                ? (AiStub.OpenAiKey, AiStub.GeminiKey, AiStub.OpenRouterKey) : ("wrong", "wrong", "wrong");
            await s.TestOpenAICommand.ExecuteAsync(null);
            await s.TestGeminiCommand.ExecuteAsync(null);
            await s.TestOpenRouterCommand.ExecuteAsync(null);
            Assert.All(new[] { s.OpenAIValidationStatus, s.GeminiValidationStatus, s.OpenRouterValidationStatus },
                status => Assert.Equal(T(good ? "keyValid" : "keyInvalid"), status));
        }

        // A key that works with a model the service does not have.
        (s.OpenRouterKey, s.OpenRouterModel) = (AiStub.OpenRouterKey, "no/such-model");
        await s.TestOpenRouterCommand.ExecuteAsync(null);
        // Only the start is checked, because the status carries more text after the localized
        // prefix.
        Assert.StartsWith(T("modelNotFound"), s.OpenRouterValidationStatus);

        // Choosing Gemini with a blank key is refused: the selection stays on local and the status
        // asks for a key.
        s.IsLocalProvider = true;
        s.GeminiKey = "";
        s.IsGeminiProvider = true;
        Assert.True(s.IsLocalProvider && !s.IsGeminiProvider);
        Assert.Equal(T("enterKeyFirst"), s.GeminiValidationStatus);
        window.Close();
    }
}
