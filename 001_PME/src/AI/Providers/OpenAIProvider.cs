/*
 * Sends the prompt as one chat message to the OpenAI API using the stored key and returns the
 * first content part's text. A new client is built on every call, so the base-URL variable is read
 * each time.
 */
using System.ClientModel;
using OpenAI;
using OpenAI.Chat;

namespace PME.AI.Providers;

public class OpenAIProvider : IAIProvider
{
    private string _credential = string.Empty;

    public string Name => "OpenAI";

    public bool RequiresCredential => true;

    public void SetCredential(string credential)
    {
        _credential = credential ?? string.Empty;
    }

    public async Task<string> GenerateAsync(string prompt)
    {
        if (string.IsNullOrWhiteSpace(_credential))
        {
            throw new InvalidOperationException(
                "OpenAI credential has not been configured.");
        }

        // OPENAI_BASE_URL, when set (for example http://127.0.0.1:5099/v1), becomes the endpoint;
        // unset, the client keeps OpenAI's own.
        var baseUrl = Environment.GetEnvironmentVariable("OPENAI_BASE_URL");
        var options = new OpenAIClientOptions();

        if (!string.IsNullOrWhiteSpace(baseUrl))
        {
            options.Endpoint = new Uri(baseUrl);
        }

        ChatClient client = new(
            model: "gpt-5.1",
            new ApiKeyCredential(_credential),
            options);

        // The prompt string converts to a single user message; API and network errors propagate to
        // the caller.
        ChatCompletion completion = await client.CompleteChatAsync(
            new ChatMessage[]
            {
                prompt
            }
        );

        // An empty content list yields this fixed text instead of failing on the index below.
        if (completion.Content.Count == 0)
        {
            return "OpenAI returned no response.";
        }

        return completion.Content[0].Text ?? string.Empty;
    }
}
