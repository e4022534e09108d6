/*
 * Answers a question about a document in four steps. It selects the most relevant knowledge,
 * renders it with the package builder, and appends the question and a set of answer rules. It then
 * sends the whole prompt to AIService under the given provider name.
 */
using PME.AI;
using PME.Storage.FileModels;

namespace PME.Services.Assistance;

public class AIKnowledgeAssistant
{
    private readonly AIService _aiService;
    private readonly RelevantContextBuilder _contextBuilder = new();
    private readonly AIContextPackageBuilder _packageBuilder = new();

    public AIKnowledgeAssistant(AIService aiService)
    {
        _aiService = aiService;
    }

    public async Task<string> AskAsync(
        string? providerName,
        UpmxDocument document,
        string question)
    {
        // A blank question throws before any search or prompt work is done.
        if (string.IsNullOrWhiteSpace(question))
        {
            throw new ArgumentException(
                "Question cannot be empty.",
                nameof(question));
        }

        // Uses the builder's default limit, so at most 8 knowledge items reach the prompt.
        var context = _contextBuilder.Build(
            document,
            question);

        // Sections are separated by CRLF pairs. These answer rules come after the package's own
        // INSTRUCTIONS block, which is only present when items were found.
        var prompt =
            _packageBuilder.Build(context) +
            "\r\n\r\nUSER QUESTION\r\n\r\n" +
            question +

            "\r\n\r\nANSWER RULES\r\n\r\n" +

            "Answer using the supplied UPMXS project context." +
            "\r\n\r\n" +

            "Prefer project memory over assumptions." +
            "\r\n\r\n" +

            "Do not invent missing project facts." +
            "\r\n\r\n" +

            "If the available project memory is insufficient," +
            "\r\n" +

            "say what information is missing." +
            "\r\n\r\n" +

            "Do not modify or claim to modify project memory.";

        return await _aiService.GenerateAsync(
            providerName,
            prompt);
    }
}
