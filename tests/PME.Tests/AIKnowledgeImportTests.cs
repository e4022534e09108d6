/*
 * Tests the path from an assistant's JSON reply into a UpmxDocument. UpmxExchangeService loads the
 * package, and UpmxExchangeValidator sorts problems into blocking errors and warnings.
 * UpmxExchangeImporter then merges items, pages, relationships and continuation fields into the
 * document. Packages are built through the Package and Item helpers. Several tests start from
 * Sample.Document(), whose existing items an import must match rather than duplicate.
 */
using PME.Exchange;
using PME.Relationships;
using PME.Storage.FileModels;

namespace PME.Tests;

/// <summary>
/// Job 18: AI > Import AI Knowledge: load, validate, preview and import an assistant's package.
/// </summary>
public class AIKnowledgeImportTests
{
    /// <summary>
    /// One field serves each test; xUnit creates a new instance of the class for every test, so no
    /// importer state carries from one test to the next.
    /// </summary>
    private readonly UpmxExchangeImporter _importer = new();

    [Fact]
    public void LoadFromJson_reads_camelCase_names()
    {
        using var folder = new TempFolder();
        var path = folder.File("reply.json", """
            {"exchangeVersion": "1.0", "projectName": "Lighthouse", "currentGoal": "Finish",
             "knowledgeItems": [{"type": "person", "name": "Mira", "customFields": {"age": 12}}],
             "relationships": [{"sourceName": "Mira", "targetName": "Harbor"}]}
            """);

        // The JSON keys are camelCase while the asserts read PascalCase properties, so loading
        // must match names regardless of case.
        var package = new UpmxExchangeService().LoadFromJson(path);

        Assert.Equal("Lighthouse", package.ProjectName);
        Assert.Equal("Finish", package.CurrentGoal);
        Assert.Equal("person", package.KnowledgeItems[0].Type);
        // The age is a JSON number, not a string, so it is checked through ToString.
        Assert.Equal("12", package.KnowledgeItems[0].CustomFields["age"].ToString());
        Assert.Equal("Harbor", package.Relationships[0].TargetName);
    }

    [Fact]
    public void Validator_errors_block_the_package_and_warnings_do_not()
    {
        var validator = new UpmxExchangeValidator();
        var broken = new UpmxExchangePackage
        {
            ExchangeVersion = "2.0",
            KnowledgeItems = [new ExchangeKnowledgeItem { Type = "Character" }],
            Relationships = [new ExchangeRelationshipItem { TargetName = "Mira", RelationshipType = "Uses" }]
        };
        var thin = new UpmxExchangePackage
        {
            ProjectName = "Lighthouse",
            KnowledgeItems = [new ExchangeKnowledgeItem { Name = "Mira", Importance = "Huge" }],
            Relationships = [new ExchangeRelationshipItem { SourceName = "Mira", TargetName = "Harbor" }]
        };

        // The broken package fails in four ways: version 2.0 is unsupported, ProjectName is
        // absent, the item has no Name and the relationship has no SourceName. The errors come in
        // that order, and its warnings are not checked.
        var refused = validator.Validate(broken);
        // This package has a project name, named items and relationship sources, so only warnings
        // remain, among them the unknown Importance 'Huge' and the missing relationship type.
        var accepted = validator.Validate(thin);

        Assert.False(refused.IsValid);
        Assert.Equal(
            ["Unsupported ExchangeVersion: 2.0", "ProjectName is missing.", "KnowledgeItems[0] has no Name.",
             "Relationships[0] has no SourceName."],
            refused.Errors);
        Assert.True(accepted.IsValid);
        Assert.Equal(
            ["ProjectPurpose is empty.", "CurrentGoal is empty.", "CurrentState is empty.", "NextStep is empty.",
             "KnowledgeItems[0] has no Type.", "KnowledgeItems[0] has unknown Importance 'Huge'.",
             "Relationships[0] has no RelationshipType."],
            accepted.Warnings);
    }

    [Fact]
    public void Types_map_to_the_built_in_lists_and_an_unknown_type_keeps_its_raw_name()
    {
        var document = new UpmxDocument();

        // 'person' goes to Characters and 'To-Do' to Tasks. ' Location ' matches no built-in list,
        // so it lands in KnowledgeItems with its type trimmed to 'Location'.
        _importer.Import(Package(Item("person", "Mira"), Item("To-Do", "Fix the lamp"), Item(" Location ", "Harbor")), document);

        Assert.Equal("Mira", Assert.Single(document.Characters).Name);
        Assert.Equal("Fix the lamp", Assert.Single(document.Tasks).Name);
        Assert.Equal("Location", Assert.Single(document.KnowledgeItems).Type);
    }

    [Fact]
    public void Items_are_updated_by_exchange_id_and_by_name_instead_of_duplicated()
    {
        var document = Sample.Document();

        // ' MIRA ' matches the sample's Mira ignoring case and spaces, so only her description
        // changes and no second character appears.
        _importer.Import(Package(Item("Character", " MIRA ", "Older now.")), document);
        _importer.Import(Package(Item("Task", "Fix roof", exchangeId: "t1")), document);
        // The exchange id ' T1 ' matches 't1' ignoring case and spaces, so the task gets its new
        // name and description, and its stored ExchangeId becomes the trimmed 'T1'.
        _importer.Import(Package(Item("Task", "Fix the roof", "Before winter.", " T1 ")), document);

        var mira = Assert.Single(document.Characters);
        Assert.Equal("Older now.", mira.Description);
        // The sample's own task stays first, and the two imports leave one added task rather than
        // two.
        Assert.Equal(["Draft the ending", "Fix the roof"], document.Tasks.Select(task => task.Name));
        Assert.Equal("Before winter.", document.Tasks[1].Description);
        Assert.Equal("T1", document.Tasks[1].ExchangeId);
    }

    [Fact]
    public void Pages_are_numbered_from_the_field_then_the_names_digits_then_the_next_free_number()
    {
        var document = new UpmxDocument();
        var numbered = Item("Page", "Opening");
        numbered.CustomFields["PageNumber"] = 5;

        // Opening takes 5 from its PageNumber field and 'Page 12' takes 12 from its digits.
        // Closing has neither, so it gets the next free number, 13 here. The second import's 'Page
        // 5' then matches the page numbered 5, so no fourth page appears and only that page's
        // content becomes Dawn.
        _importer.Import(Package(numbered, Item("Page", "Page 12"), Item("Page", "Closing")), document);
        _importer.Import(Package(Item("Page", "Page 5", "Dawn.")), document);

        Assert.Equal([5, 12, 13], document.Pages.Select(page => page.PageNumber));
        Assert.Equal("Dawn.", document.Pages[0].Content);
    }

    [Fact]
    public void Relationships_link_by_exchange_id_or_name_without_duplicates()
    {
        var document = new UpmxDocument();
        var package = Package(
            Item("Character", "Mira", exchangeId: "c1"),
            Item("Story", "The Storm", exchangeId: "s1"));
        package.Relationships =
        [
            new() { SourceId = "c1", TargetId = "s1", RelationshipType = "appears in" },
            new() { SourceName = "mira", TargetName = "The Storm", RelationshipType = "AppearsIn" },
            new() { SourceName = "Mira", TargetName = "The Storm", RelationshipType = "whatever" },
            new() { SourceName = "Mira", TargetName = "Nobody" }
        ];

        // The first link, by ids, and the second, by names ignoring case, give the same AppearsIn
        // pair and collapse into one. The third has the unknown type 'whatever' and becomes a
        // RelatedTo link, and the fourth names no existing target and is dropped.
        _importer.Import(package, document);

        Assert.Equal(
            [RelationshipType.AppearsIn, RelationshipType.RelatedTo],
            document.Relationships.Select(relationship => relationship.Type));
        Assert.All(document.Relationships, relationship =>
        {
            Assert.Equal(document.Characters[0].Id, relationship.SourceId);
            Assert.Equal(document.Stories[0].Id, relationship.TargetId);
        });
    }

    [Fact]
    public void The_continuation_fields_are_overwritten_and_a_blank_project_name_is_kept()
    {
        var document = Sample.Document();
        var package = Package();
        package.CurrentGoal = "Print by summer.";
        package.Blockers = ["Printer quote"];

        // Every continuation field is overwritten even with an empty value, so the sample's
        // NextStep, Constraints and progress stages become empty. Only the blank ProjectName is
        // skipped, and the project keeps the name Lighthouse.
        _importer.Import(package, document);

        Assert.Equal("Lighthouse", document.Project.Name);
        Assert.Equal("Print by summer.", document.ContinuationContext.ProjectGoal);
        Assert.Equal("", document.ContinuationContext.NextStep);
        Assert.Equal(["Printer quote"], document.ContinuationContext.Blockers);
        Assert.Empty(document.ContinuationContext.Constraints);
        Assert.Empty(document.ProjectProgress.Stages);
    }

    /// <summary>
    /// Packages made here leave ProjectName and all continuation fields at their defaults.
    /// </summary>
    private static UpmxExchangePackage Package(params ExchangeKnowledgeItem[] items) =>
        new() { KnowledgeItems = [.. items] };

    private static ExchangeKnowledgeItem Item(string type, string name, string description = "", string exchangeId = "") =>
        new() { Type = type, Name = name, Description = description, ExchangeId = exchangeId };
}
