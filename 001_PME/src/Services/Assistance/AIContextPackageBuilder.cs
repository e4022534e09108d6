/*
 * Renders a RelevantContext as a plain-text prompt section. The section holds a header with the
 * query, the continuation fields and progress, the numbered knowledge items, and a fixed
 * instructions block. Blank continuation values print "Not recorded" instead of being omitted, so
 * every label always appears. When there are no items, output stops after the knowledge heading
 * and the instructions block is not written.
 */
using System.Text;

namespace PME.Services.Assistance;

public class AIContextPackageBuilder
{
    public string Build(RelevantContext context)
    {
        // A null context yields an empty string rather than an exception, so callers that
        // concatenate onto the result still get text.
        if (context == null)
        {
            return string.Empty;
        }

        var builder = new StringBuilder();

        builder.AppendLine("UPMXS AI CONTEXT PACKAGE");
        builder.AppendLine();

        builder.AppendLine($"Query: {context.Query}");
        builder.AppendLine();

        builder.AppendLine("PROJECT CONTINUATION");
        builder.AppendLine();

        AppendField(
            builder,
            "Project Goal",
            context.ProjectGoal);

        AppendField(
            builder,
            "Current State",
            context.CurrentState);

        AppendField(
            builder,
            "Current Task",
            context.CurrentTask);

        AppendField(
            builder,
            "Next Step",
            context.NextStep);

        AppendField(
            builder,
            "Current Stage",
            context.CurrentStage);

        builder.AppendLine(
            $"Overall Progress: " +
            $"{FormatProgress(context.OverallProgress)}");

        builder.AppendLine();

        builder.AppendLine("RELEVANT KNOWLEDGE");
        builder.AppendLine();

        // This early return means the INSTRUCTIONS block only appears when at least one item
        // exists.
        if (context.Items.Count == 0)
        {
            builder.AppendLine(
                "No relevant project knowledge was found.");

            return builder.ToString();
        }

        // Numbering starts at 1 and follows the list order. RelevantContextBuilder fills that list
        // highest score first.
        var index = 1;

        foreach (var item in context.Items)
        {
            builder.AppendLine(
                $"{index}. {item.Name}");

            builder.AppendLine(
                $"   Type: {item.Type}");

            builder.AppendLine(
                $"   Importance: {item.Importance}");

            builder.AppendLine(
                $"   Relevance: {item.RelevanceScore}");

            // Name, Type, Importance and Relevance always print. The remaining fields print only
            // when they are not blank or whitespace.
            if (!string.IsNullOrWhiteSpace(item.ExchangeId))
            {
                builder.AppendLine(
                    $"   ExchangeId: {item.ExchangeId}");
            }

            if (!string.IsNullOrWhiteSpace(item.Description))
            {
                builder.AppendLine(
                    $"   Description: {item.Description}");
            }

            if (!string.IsNullOrWhiteSpace(item.Source))
            {
                builder.AppendLine(
                    $"   Source: {item.Source}");
            }

            if (!string.IsNullOrWhiteSpace(item.SourceReference))
            {
                builder.AppendLine(
                    $"   Source Reference: " +
                    $"{item.SourceReference}");
            }

            builder.AppendLine();

            index++;
        }

        builder.AppendLine("INSTRUCTIONS");
        builder.AppendLine();

        builder.AppendLine(
            "Use the project context above to answer the user's query.");
        builder.AppendLine(
            "Prefer the supplied project knowledge over assumptions.");
        builder.AppendLine(
            "Do not invent missing project facts.");
        builder.AppendLine(
            "If the available project memory is insufficient, say what information is missing.");
        builder.AppendLine(
            "Do not modify authoritative project memory unless the user explicitly approves a change.");

        return builder.ToString();
    }

    /// <summary>
    /// Whitespace-only values count as missing, just like null or empty ones.
    /// </summary>
    private static void AppendField(
        StringBuilder builder,
        string label,
        string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            builder.AppendLine($"{label}: Not recorded");
            return;
        }

        builder.AppendLine($"{label}: {value}");
    }

    /// <summary>
    /// Null becomes "Not recorded". Any other value is printed as is with a percent sign, so 45
    /// becomes "45%".
    /// </summary>
    private static string FormatProgress(
        int? progress)
    {
        if (progress == null)
        {
            return "Not recorded";
        }

        return $"{progress}%";
    }
}
