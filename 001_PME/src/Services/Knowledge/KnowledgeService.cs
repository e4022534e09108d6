/*
 * Applies edits to knowledge objects. Rename updates the name and then calls Touch. Delete removes
 * an object from whichever document list its runtime type selects.
 */
using PME.Core.Base;
using PME.Models;
using PME.Storage.FileModels;

namespace PME.Services.Knowledge;

public class KnowledgeService
{
    /// <summary>
    /// The new name is assigned as given, with no trimming or blank check, before Touch is called.
    /// </summary>
    public void Rename(
        KnowledgeObject obj,
        string newName)
    {
        obj.Name = newName;

        obj.Touch();
    }

    /// <summary>
    /// Removes obj from the list matching its runtime type, generic items included.
    /// </summary>
    public void Delete<T>(
        UpmxDocument document,
        T obj)
        where T : KnowledgeObject
    {
        // Types not listed here fall through and nothing is removed. List.Remove returns false for
        // an object that is not present, so deleting one twice is harmless. Relationships
        // mentioning the id stay in document.Relationships, and KnowledgeResolver then returns
        // null for them.
        switch (obj)
        {
            case Character character:
                document.Characters.Remove(character);
                break;

            case Story story:
                document.Stories.Remove(story);
                break;

            case StoryPage page:
                document.Pages.Remove(page);
                break;

            case Asset asset:
                document.Assets.Remove(asset);
                break;

            case ProjectTask task:
                document.Tasks.Remove(task);
                break;

            case Decision decision:
                document.Decisions.Remove(decision);
                break;

            case GenericKnowledgeItem item:
                document.KnowledgeItems.Remove(item);
                break;
        }
    }
}
