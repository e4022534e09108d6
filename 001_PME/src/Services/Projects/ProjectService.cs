/*
 * Thin wrapper over a JsonProjectRepository built in the constructor. Save and load pass straight
 * through to it.
 */
using PME.Models;
using PME.Repositories;
using PME.Storage.FileModels;

namespace PME.Services.Projects;

public class ProjectService
{
    private readonly IProjectRepository _repository;

    public ProjectService()
    {
        _repository =
            new JsonProjectRepository();
    }

    /// <summary>
    /// Only builds an in-memory Project. Nothing is saved or attached to a document here.
    /// </summary>
    public Project CreateProject(
        string name,
        string author)
    {
        return new Project
        {
            Name = name,
            Author = author
        };
    }

    public void SaveProject(
        UpmxDocument document,
        string filePath)
    {
        _repository.Save(
            document,
            filePath);
    }

    public UpmxDocument LoadProject(
        string filePath)
    {
        return _repository.Load(
            filePath);
    }
}
