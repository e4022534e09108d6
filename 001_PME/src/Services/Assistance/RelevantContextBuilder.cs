/*
 * Builds the context for one query. It runs the knowledge search, flattens up to maxItems of the
 * highest-scoring results into items, then copies continuation and progress values from the
 * document. The package builder turns the result into prompt text.
 */
using PME.Storage.FileModels;

namespace PME.Services.Assistance;

public class RelevantContextBuilder
{
    private readonly KnowledgeSearchService _searchService = new();

    public RelevantContext Build(
        UpmxDocument document,
        string query,
        int maxItems = 8)
    {
        var context = new RelevantContext
        {
            Query = query
        };

        // On this early return only Query is set. The continuation fields stay empty, so the
        // rendered package shows "Not recorded" for each.
        if (document == null ||
            string.IsNullOrWhiteSpace(query))
        {
            return context;
        }

        var searchResults = _searchService.Search(
            document,
            query);

        // The search results are already sorted best first, so Take keeps the top entries. A
        // maxItems of zero or less yields no items.
        foreach (var result in searchResults.Take(maxItems).ToList())
        {
            var item =
                result.KnowledgeObject;

            // Name uses DisplayName, and Importance is stored as the enum's name text.
            context.Items.Add(new RelevantContextItem
            {
                Id = item.Id,

                ExchangeId = item.ExchangeId,

                Type = item.KnowledgeType,

                Name = item.DisplayName,

                Description = item.Description,

                Importance =
                    item.Importance.ToString(),

                Source = item.Source,

                SourceReference =
                    item.SourceReference,

                RelevanceScore =
                    result.Score
            });
        }

        // These fields are copied even when the search found nothing, so the package still shows
        // the project state.
        context.ProjectGoal =
            document.ContinuationContext.ProjectGoal;

        context.CurrentState =
            document.ContinuationContext.CurrentState;

        context.CurrentTask =
            document.ContinuationContext.CurrentTask;

        context.NextStep =
            document.ContinuationContext.NextStep;

        context.CurrentStage =
            document.ProjectProgress.CurrentStage;

        context.OverallProgress =
            document.ProjectProgress.OverallProgress;

        return context;
    }
}
