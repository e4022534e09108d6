/*
 * Contract for writing a UpmxDocument to a file path and reading it back.
 */
using PME.Storage.FileModels;

namespace PME.Repositories
{
    public interface IProjectRepository
    {
        void Save(UpmxDocument document, string filePath);

        UpmxDocument Load(string filePath);
    }
}
