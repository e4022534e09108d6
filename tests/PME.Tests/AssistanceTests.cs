/*
 * Tests the assistance services on small documents and on Sample.Document().
 * KnowledgeSearchService ranks items that match a query. RelevantContextBuilder and
 * AIContextPackageBuilder turn those matches and the continuation fields into a text package.
 * AIKnowledgeAssistant sends the package and the question to a named provider, and
 * KnowledgeSuggestionService lists missing information by priority.
 */
using PME.AI;
using PME.Enums;
using PME.Models;
using PME.Relationships;
using PME.Services.Assistance;
using PME.Storage.FileModels;

namespace PME.Tests;

/// <summary>
/// Jobs 13 to 15: search, the relevant context and asking the AI about it, and suggestions.
/// </summary>
public class AssistanceTests
{
    [Fact]
    public void Search_ranks_results_by_score_then_name()
    {
        var document = new UpmxDocument();
        document.Tasks.Add(new ProjectTask { Name = "Beta lamp" });
        document.Characters.Add(new Character { Name = "Alpha lamp" });
        document.Decisions.Add(new Decision { Name = "Gamma lamp", Importance = KnowledgeImportance.Critical });
        document.Stories.Add(new Story { Name = "Lamp" });
        document.Pages.Add(new StoryPage { Name = "Storm" });

        // The page named Storm contains no query term and is left out of the results.
        var results = new KnowledgeSearchService().Search(document, "lamp");

        // The exact name 'Lamp' ranks first with a score of 410. 'Gamma lamp', marked Critical,
        // comes next even though its name sorts last, ahead of Alpha lamp and then Beta lamp.
        Assert.Equal(
            ["Lamp", "Gamma lamp", "Alpha lamp", "Beta lamp"],
            results.Select(result => result.KnowledgeObject.Name));
        Assert.Equal(410, results[0].Score);
    }

    [Fact]
    public void A_query_made_only_of_stop_words_finds_nothing()
    {
        // Every word of this question is dropped as a stop word, so no term is left to match.
        Assert.Empty(new KnowledgeSearchService().Search(Sample.Document(), "What is the project?"));
    }

    [Fact]
    public void An_item_that_matches_no_term_is_not_found_and_the_context_says_nothing_relevant_was_found()
    {
        var document = Sample.Document();

        Assert.Empty(new KnowledgeSearchService().Search(document, "dragon"));

        // With no match, the package holds a fixed notice and leaves out the INSTRUCTIONS section.
        var package = new AIContextPackageBuilder().Build(new RelevantContextBuilder().Build(document, "dragon"));

        Assert.Contains("No relevant project knowledge was found.", package);
        Assert.DoesNotContain("INSTRUCTIONS", package);
    }

    [Fact]
    public void The_context_package_lists_the_relevant_items_and_the_continuation_fields()
    {
        var document = Sample.Document();
        // A CurrentTask made of a single space counts as blank and prints as 'Not recorded'.
        document.ContinuationContext.CurrentTask = " ";

        var context = new RelevantContextBuilder().Build(document, "storm harbor");
        var package = new AIContextPackageBuilder().Build(context);

        Assert.Equal(["Harbor", "The Storm"], context.Items.Select(item => item.Name));
        Assert.Contains("Query: storm harbor", package);
        Assert.Contains("Project Goal: Finish the book by spring.", package);
        Assert.Contains("Current Task: Not recorded", package);
        Assert.Contains("Current Stage: Drafting", package);
        Assert.Contains("Overall Progress: 40%", package);
        // ReplaceLineEndings turns the package into CRLF text, so the numbered line and the
        // indented Type line below it match whatever line endings the builder writes.
        Assert.Contains("1. Harbor\r\n   Type: Setting", package.ReplaceLineEndings("\r\n"));
        Assert.Contains("2. The Storm", package);
        Assert.Contains("INSTRUCTIONS", package);
    }

    [Fact]
    public async Task The_assistant_asks_the_provider_with_the_prompt_built_from_the_question()
    {
        var registry = new AIProviderRegistry();
        registry.Register(new MockAIProvider());
        var assistant = new AIKnowledgeAssistant(new AIService(registry));
        var document = Sample.Document();

        // The mock provider echoes its prompt, so the answer shows the layout: the context package
        // first, then the question between the USER QUESTION and ANSWER RULES headings.
        var answer = await assistant.AskAsync("Mock AI", document, "Who is Mira?");

        Assert.StartsWith("Mock AI response for: UPMXS AI CONTEXT PACKAGE", answer);
        Assert.Contains("1. Mira", answer);
        Assert.Contains("USER QUESTION\r\n\r\nWho is Mira?\r\n\r\nANSWER RULES", answer);

        // A blank question throws ArgumentException, while an unregistered provider name throws
        // InvalidOperationException.
        await Assert.ThrowsAsync<ArgumentException>(() => assistant.AskAsync("Mock AI", document, " "));
        await Assert.ThrowsAsync<InvalidOperationException>(() => assistant.AskAsync("Nobody", document, "Mira"));
    }

    [Fact]
    public void Suggestions_come_sorted_by_priority_then_title()
    {
        var document = new UpmxDocument();
        var lamp = new ProjectTask { Name = "Lamp", Description = "Lit." };
        var tower = new Story { Name = "Tower", Description = "Tall." };
        document.Tasks.AddRange([lamp, new ProjectTask { Name = "Ann" }]);
        document.Stories.Add(tower);
        document.Pages.Add(new StoryPage { PageNumber = 2 });
        document.Characters.Add(new Character
        {
            Name = "Zed", Description = "Keeper.", Importance = KnowledgeImportance.Critical
        });
        document.Decisions.Add(new Decision
        {
            Name = "Ref", Description = "Noted.", Importance = KnowledgeImportance.Reference, ExchangeId = "d1"
        });
        document.Relationships.Add(new Relationship { SourceId = lamp.Id, TargetId = tower.Id });

        // Suggestions are ordered High, then Medium, then Low, and by title within each priority.
        // Zed, marked Critical, gets a High relationship review while Ann and the unnamed page get
        // Medium ones. Lamp and Tower are described and linked, so they get none, and the page
        // shows as 'Page 2' through StoryPage.DisplayName.
        var suggestions = new KnowledgeSuggestionService().Analyze(document);

        Assert.Equal(
            [
                ("Add Next Step", KnowledgeSuggestionPriority.High),
                ("Add Project Goal", KnowledgeSuggestionPriority.High),
                ("Review relationships for 'Zed'", KnowledgeSuggestionPriority.High),
                ("Describe Current State", KnowledgeSuggestionPriority.Medium),
                ("Review relationships for 'Ann'", KnowledgeSuggestionPriority.Medium),
                ("Review relationships for 'Page 2'", KnowledgeSuggestionPriority.Medium),
                ("Add source for 'Ref'", KnowledgeSuggestionPriority.Low),
                ("Describe 'Ann'", KnowledgeSuggestionPriority.Low),
                ("Describe 'Page 2'", KnowledgeSuggestionPriority.Low)
            ],
            suggestions.Select(suggestion => (suggestion.Title, suggestion.Priority)));
    }
}
