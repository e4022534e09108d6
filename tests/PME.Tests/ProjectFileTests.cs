/*
 * Saves and loads projects through ProjectService and checks FormatVersion parsing in
 * UpmxFormatInfo. Round trips are compared as whole JSON, so any field lost on save or load fails
 * the first test. A save is expected to keep the previous file as .bak and to leave no .tmp
 * behind, and a refused save must not touch the existing file. Broken files come from Saved, which
 * serializes directly and so can write what SaveProject would refuse.
 */
using System.Text.Json;
using PME.Services.Projects;
using PME.Storage;

namespace PME.Tests;

/// <summary>
/// Jobs 2 to 4, 11 and 12: a new project, File > Save and File > Open.
/// </summary>
public class ProjectFileTests
{
    /// <summary>
    /// xUnit builds a new test class instance for each test, so this service is not shared between
    /// tests.
    /// </summary>
    private readonly ProjectService _projects = new();

    [Fact]
    public void A_project_with_every_kind_of_item_is_saved_and_loaded_back_intact()
    {
        using var folder = new TempFolder();
        var path = folder.File("lighthouse.upmx");
        var document = Sample.Document();

        _projects.SaveProject(document, path);
        var loaded = _projects.LoadProject(path);

        // Serializing both documents compares every field at once; the asserts after it pin a few
        // values by name.
        Assert.Equal(JsonSerializer.Serialize(document), JsonSerializer.Serialize(loaded));
        Assert.Equal("Ana", loaded.Project.Author);
        Assert.Equal("Page 3", loaded.Pages[0].DisplayName);
        Assert.Equal("Drafting", loaded.ProjectProgress.Stages[1].Name);
        Assert.Equal(["No ending yet"], loaded.ContinuationContext.Blockers);
    }

    [Fact]
    public void A_second_save_keeps_the_first_file_as_bak()
    {
        using var folder = new TempFolder();
        var path = folder.File("lighthouse.upmx");
        var document = Sample.Document();

        _projects.SaveProject(document, path);
        document.Project.Name = "Lighthouse II";
        _projects.SaveProject(document, path);

        Assert.Equal("Lighthouse", _projects.LoadProject(path + ".bak").Project.Name);
        Assert.Equal("Lighthouse II", _projects.LoadProject(path).Project.Name);
        Assert.False(File.Exists(path + ".tmp"));
    }

    [Fact]
    public void Loading_fails_by_kind()
    {
        using var folder = new TempFolder();

        Assert.Throws<FileNotFoundException>(() => _projects.LoadProject(folder.File("none.upmx")));

        Assert.Throws<InvalidDataException>(() => _projects.LoadProject(folder.File("a.upmx", "not json")));

        Assert.Throws<InvalidDataException>(
            () => _projects.LoadProject(folder.File("b.upmx", Saved(document => document.FileType = "ZIP"))));

        var newer = Assert.Throws<NotSupportedException>(
            () => _projects.LoadProject(folder.File("c.upmx", Saved(document => document.FormatVersion = "1.1"))));
        // A newer minor version is told apart from a corrupt file: it throws NotSupportedException
        // with a message asking for an update, not InvalidDataException.
        Assert.Contains("Please update UPMXS Explorer", newer.Message);

        Assert.Throws<InvalidDataException>(
            () => _projects.LoadProject(folder.File("d.upmx", Saved(document => document.Project.Name = " "))));

        Assert.Throws<InvalidDataException>(
            () => _projects.LoadProject(folder.File("e.upmx",
                Saved(document => document.ProjectProgress.Stages[0].Progress = 130))));
    }

    [Fact]
    public void Saving_a_nameless_project_fails_and_leaves_the_file_there_untouched()
    {
        using var folder = new TempFolder();
        var path = folder.File("lighthouse.upmx");
        var document = Sample.Document();
        _projects.SaveProject(document, path);
        var before = File.ReadAllText(path);

        document.Project.Name = "";

        Assert.Throws<InvalidDataException>(() => _projects.SaveProject(document, path));
        Assert.Equal(before, File.ReadAllText(path));
        Assert.False(File.Exists(path + ".tmp"));
    }

    [Fact]
    public void Format_versions_are_major_dot_minor_up_to_the_current_one()
    {
        // Versions are trimmed and must then be exactly major.minor: "1" and "1.0.0" fail, and
        // "1.1" is well formed but newer than supported.
        Assert.True(UpmxFormatInfo.IsSupportedFormat(" 1.0 "));
        Assert.False(UpmxFormatInfo.IsSupportedFormat("1.1"));
        Assert.False(UpmxFormatInfo.IsSupportedFormat("1"));
        Assert.False(UpmxFormatInfo.IsSupportedFormat("1.0.0"));

        Assert.True(UpmxFormatInfo.IsFutureVersion("1.1"));
        Assert.True(UpmxFormatInfo.IsFutureVersion("2.0"));
        Assert.False(UpmxFormatInfo.IsFutureVersion("0.9"));
        // A version that does not parse, such as one with a leading "v", is not treated as future.
        Assert.False(UpmxFormatInfo.IsFutureVersion("v2.0"));

        // The current version itself does not count as older-compatible.
        Assert.False(UpmxFormatInfo.IsOlderCompatibleVersion("1.0"));
    }

    /// <summary>
    /// The sample project as a saved file, changed first by the given action.
    /// </summary>
    private static string Saved(Action<Storage.FileModels.UpmxDocument> change)
    {
        var document = Sample.Document();
        change(document);
        return JsonSerializer.Serialize(document);
    }
}
