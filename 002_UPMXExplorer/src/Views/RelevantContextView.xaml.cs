/*
 * Lets the user type a question about the open document and then either see the context package
 * built from it or send it to the selected AI provider. Both buttons first pass TryGetQuestion,
 * which needs an open document and a non-blank question. Build Context runs RelevantContextBuilder
 * and then AIContextPackageBuilder without calling a provider. Ask AI loads any stored credential
 * into the provider, disables its button while waiting, and shows either the assistant's answer or
 * an error box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PME.AI;
using PME.Services.Assistance;
using UPMX.Explorer.Services;

namespace UPMX.Explorer.Views;

/// <summary>
/// Shows the context package built for a question, or the selected provider's answer to it.
/// </summary>
public partial class RelevantContextView : UserControl
{
    private readonly ProjectSession _session;
    private readonly AIProviderManager _providerManager;
    private readonly AIProviderCredentialStore _credentialStore;
    private readonly AIKnowledgeAssistant _assistant;
    private readonly RelevantContextBuilder _contextBuilder = new();
    private readonly AIContextPackageBuilder _packageBuilder = new();

    public RelevantContextView(
        ProjectSession session,
        AIService aiService,
        AIProviderManager providerManager,
        AIProviderCredentialStore credentialStore)
    {
        InitializeComponent();

        _session = session;
        _providerManager = providerManager;
        _credentialStore = credentialStore;
        _assistant = new AIKnowledgeAssistant(aiService);
    }

    /// <summary>
    /// Only local work happens here: the question is matched against the document and the package
    /// is printed as text.
    /// </summary>
    private void BuildContext_Click(object sender, RoutedEventArgs e)
    {
        if (!TryGetQuestion(out var question))
        {
            return;
        }

        // The null-forgiving operator holds because TryGetQuestion has just returned false when no
        // document is open.
        var context = _contextBuilder.Build(_session.CurrentDocument!, question);

        OutputTextBox.Text = _packageBuilder.Build(context);
    }

    /// <summary>
    /// This is async void because it is an event handler; only exceptions thrown from AskAsync are
    /// caught below.
    /// </summary>
    private async void AskAI_Click(object sender, RoutedEventArgs e)
    {
        if (!TryGetQuestion(out var question))
        {
            return;
        }

        // Null means either that nothing is selected or, as AIProviderTests shows, that AI is
        // disabled in the settings.
        var provider = _providerManager.GetSelectedProvider();

        if (provider is null)
        {
            MessageBox.Show("No AI provider selected.");
            return;
        }

        // The same credential handling as MainWindow.TestAI_Click.
        if (provider.RequiresCredential)
        {
            // A provider that needs a credential is never called until one is stored under its
            // name, and the store matches names ignoring case.
            if (!_credentialStore.HasCredential(provider.Name))
            {
                MessageBox.Show(
                    $"{provider.Name} requires credentials before it can be used.");

                return;
            }

            var credential = _credentialStore.GetCredential(provider.Name);

            // A stored value that is blank is not passed on, so SetCredential is only ever called
            // with text.
            if (!string.IsNullOrWhiteSpace(credential))
            {
                provider.SetCredential(credential);
            }
        }

        // The button is disabled before the await so a second click cannot start another request;
        // the finally block re-enables it even when the request throws.
        AskAIButton.IsEnabled = false;

        try
        {
            OutputTextBox.Text = await _assistant.AskAsync(
                provider.Name,
                _session.CurrentDocument!,
                question);
        }
        catch (Exception ex)
        {
            MessageBox.Show(
                "The AI request failed.\n\n" + ex.Message,
                "Ask AI",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        finally
        {
            AskAIButton.IsEnabled = true;
        }
    }

    /// <summary>
    /// The question is trimmed first, so one made only of spaces counts as missing. The
    /// open-document check comes first, so with no project the user sees that message even when the
    /// box is empty.
    /// </summary>
    private bool TryGetQuestion(out string question)
    {
        question = QuestionTextBox.Text.Trim();

        if (_session.CurrentDocument is null)
        {
            MessageBox.Show("No project is open.");
            return false;
        }

        if (string.IsNullOrWhiteSpace(question))
        {
            MessageBox.Show("Enter a question first.");
            return false;
        }

        return true;
    }
}
