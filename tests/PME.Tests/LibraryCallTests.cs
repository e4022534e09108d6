/*
 * Calls ProjectStorage, CharacterService and SearchService directly on the sample project,
 * checking a save and load round trip, a missing file loading as null, a new character being
 * appended with its fields, and relationship lookup by either end.
 */
using PME.Relationships;
using PME.Search;
using PME.Services.Projects;
using PME.Storage;

namespace PME.Tests;

/// <summary>
/// Job 22: the library calls no screen makes.
/// </summary>
public class LibraryCallTests
{
    [Fact]
    public void ProjectStorage_saves_and_loads_and_gives_null_for_a_missing_file()
    {
        using var folder = new TempFolder();
        var storage = new ProjectStorage();
        var path = folder.File("plain.upmx");

        storage.Save(Sample.Document(), path);

        Assert.Equal("Harbor", storage.Load(path)!.KnowledgeItems[0].Name);
        // ProjectStorage.Load returns null for a missing file, whereas ProjectService.LoadProject
        // throws FileNotFoundException for one.
        Assert.Null(storage.Load(folder.File("none.upmx")));
    }

    [Fact]
    public void CharacterService_adds_the_character_with_its_description()
    {
        var document = Sample.Document();

        var character = new CharacterService().CreateCharacter(document, "Tom", "Cat", "The lighthouse cat.");

        Assert.Same(character, document.Characters[^1]);
        Assert.Equal("Cat", character.Species);
        Assert.Equal("The lighthouse cat.", character.Description);
    }

    [Fact]
    public void SearchService_finds_the_relationships_at_either_end()
    {
        var document = Sample.Document();
        var story = document.Stories[0];
        document.Relationships.Add(new Relationship { SourceId = story.Id, TargetId = document.Tasks[0].Id });

        // The sample already links the character to the story, with the story as target; the added
        // link has the story as source, so two are found.
        Assert.Equal(2, new SearchService().GetRelationships(document, story.Id).Count());
    }
}
