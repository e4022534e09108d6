/*
 * Tests the two prompt builders and the continuation exporter. BuildProjectKnowledgePrompt gives a
 * different prompt for each UpmxProjectType, BuildPackage turns a document into an exchange
 * package, and BuildContinuationPrompt embeds that package. A save, load and import round trip
 * must rebuild the same items and relationships.
 */
using System.Text.Json;
using PME.Exchange;
using PME.Relationships;
using PME.Storage.FileModels;

namespace PME.Tests;

/// <summary>
/// Jobs 17 and 19: the Project Knowledge Prompt and Export AI Continuation.
/// </summary>
public class ContinuationTests
{
    [Fact]
    public void The_knowledge_prompt_carries_the_JSON_skeleton_and_each_project_types_guidance()
    {
        // One prompt is built per enum value in declaration order, so prompts[(int)value] is that
        // value's prompt only while the values run from zero without gaps.
        var prompts = Enum.GetValues<UpmxProjectType>()
            .Select(UpmxExchangePromptBuilder.BuildProjectKnowledgePrompt)
            .ToList();

        Assert.All(prompts, prompt =>
        {
            Assert.Contains("\"ExchangeVersion\": \"1.0\"", prompt);
            Assert.Contains("\"KnowledgeItems\": [", prompt);
        });
        // No two project types may share the same prompt text.
        Assert.Equal(prompts.Count, prompts.Distinct().Count());
        Assert.Contains("General / Let AI Decide", prompts[0]);
        Assert.Contains("Book & Publishing", prompts[(int)UpmxProjectType.BookPublishing]);
        // The parameterless overload gives the same prompt as the first enum value, the General
        // one.
        Assert.Equal(prompts[0], UpmxExchangePromptBuilder.BuildProjectKnowledgePrompt());
    }

    [Fact]
    public void The_exported_package_holds_the_continuation_progress_items_and_relationships_by_name()
    {
        var document = Sample.Document();
        // This relationship points at an id that exists nowhere in the document, and it must not
        // appear among the exported relationships, which stay at the sample's two.
        document.Relationships.Add(new Relationship { SourceId = document.Tasks[0].Id, TargetId = Guid.NewGuid() });

        var package = new UpmxContinuationExporter().BuildPackage(document);

        Assert.Equal("Lighthouse", package.ProjectName);
        Assert.Equal("Finish the book by spring.", package.CurrentGoal);
        Assert.Equal("Sketch the rescue.", package.NextStep);
        Assert.Equal(["32 pages"], package.Constraints);
        Assert.Equal(40, package.ProjectProgress.OverallProgress);
        Assert.Equal("In progress", package.ProjectProgress.Stages[1].Status);
        // Items come grouped by kind in this order: character, story, page, asset, task, decision,
        // setting. Type and name are joined here, so a page named 'Page 3' reads 'Page Page 3'.
        Assert.Equal(
            ["Character Mira", "Story The Storm", "Page Page 3", "Asset Cover", "Task Draft the ending",
             "Decision Watercolour style", "Setting Harbor"],
            package.KnowledgeItems.Select(item => $"{item.Type} {item.Name}"));
        Assert.Equal(
            ["Mira AppearsIn The Storm", "Page 3 References Harbor"],
            package.Relationships.Select(r => $"{r.SourceName} {r.RelationshipType} {r.TargetName}"));
    }

    [Fact]
    public void The_continuation_prompt_embeds_the_package_as_JSON()
    {
        var package = new UpmxContinuationExporter().BuildPackage(Sample.Document());

        var prompt = UpmxExchangePromptBuilder.BuildContinuationPrompt(package);

        // The prompt must contain the package serialized with default property names and
        // indentation, character for character.
        Assert.Contains(JsonSerializer.Serialize(package, new JsonSerializerOptions { WriteIndented = true }), prompt);
    }

    [Fact]
    public void A_saved_package_validates_and_imports_into_an_empty_document_with_the_same_items_and_relationships()
    {
        using var folder = new TempFolder();
        var path = folder.File("state.json");
        var exchange = new UpmxExchangeService();
        var exporter = new UpmxContinuationExporter();

        exchange.SaveToJson(exporter.BuildPackage(Sample.Document()), path);
        var loaded = exchange.LoadFromJson(path);

        // Only errors are checked, so warnings may remain.
        Assert.Empty(new UpmxExchangeValidator().Validate(loaded).Errors);

        var document = new UpmxDocument();
        new UpmxExchangeImporter().Import(loaded, document);
        var reexported = exporter.BuildPackage(document);

        // Comparing type, name, description and importance shows that importing into an empty
        // document and exporting again loses none of them; ids are not compared.
        Assert.Equal(
            loaded.KnowledgeItems.Select(item => (item.Type, item.Name, item.Description, item.Importance)),
            reexported.KnowledgeItems.Select(item => (item.Type, item.Name, item.Description, item.Importance)));
        Assert.Equal(
            loaded.Relationships.Select(r => (r.SourceName, r.TargetName, r.RelationshipType)),
            reexported.Relationships.Select(r => (r.SourceName, r.TargetName, r.RelationshipType)));
        // The count requires that both relationships survive, so the equality above cannot pass on
        // two empty lists.
        Assert.Equal(2, reexported.Relationships.Count);
    }
}
