// Stand-in for three servers the program calls that can't be had here: the vendor's licence
// server (it always refuses and makes or accepts no key), the vendor's analytics endpoint (it
// accepts the event), and the OpenAI chat completions API (it replies with text computed from the
// request's last user message). Start it with --urls http://127.0.0.1:PORT and point the program
// at it with UPMX_VENDOR_URL=http://127.0.0.1:PORT and OPENAI_BASE_URL=http://127.0.0.1:PORT/v1.
using System.Text.Json;
using System.Text.Json.Nodes;

var app = WebApplication.CreateBuilder(args).Build();

app.MapPost("/api/license/activate", () => Results.Json(
    new
    {
        ok = false,
        status = "refused",
        message = "License activation refused: this is a local stand-in licence server, which activates no key."
    },
    statusCode: StatusCodes.Status403Forbidden));

app.MapPost("/api/analytics/event", () => Results.NoContent());

app.MapPost("/v1/chat/completions", async (HttpRequest request) =>
{
    var body = await JsonNode.ParseAsync(request.Body);

    var lastUserMessage = body?["messages"]?.AsArray()
        .LastOrDefault(message => (string?)message?["role"] == "user");

    var reply = $"Stand-in reply to: {MessageText(lastUserMessage?["content"])}";

    return Results.Json(new
    {
        id = $"chatcmpl-{Guid.NewGuid():N}",
        @object = "chat.completion",
        created = DateTimeOffset.UtcNow.ToUnixTimeSeconds(),
        model = (string?)body?["model"] ?? "stand-in",
        choices = new[]
        {
            new
            {
                index = 0,
                message = new { role = "assistant", content = reply },
                finish_reason = "stop"
            }
        },
        usage = new { prompt_tokens = 0, completion_tokens = 0, total_tokens = 0 }
    });
});

app.Run();

// The content of a message is either a string or a list of parts, of which the text parts count.
static string MessageText(JsonNode? content) =>
    content?.GetValueKind() == JsonValueKind.Array
        ? string.Concat(content.AsArray().Select(part => (string?)part?["text"]))
        : (string?)content ?? string.Empty;
