/*
 * Finds a knowledge object by id across every list in a document.
 */
using PME.Core.Base;
using PME.Models;
using PME.Storage.FileModels;
using System.Linq;

namespace PME.Services.Knowledge;

public class KnowledgeResolver
{
    /// <summary>
    /// Searches the six typed lists in a fixed order, then KnowledgeItems, and returns the first
    /// match, or null.
    /// </summary>
    public KnowledgeObject? Resolve(
        UpmxDocument document,
        Guid id)
    {
        // If the same id occurs in two lists, the earlier list wins. For example, a Character
        // would hide a Story with that id. Each call scans the lists linearly.
        KnowledgeObject? obj =
            document.Characters.FirstOrDefault(c => c.Id == id);
        if (obj != null)
            return obj;

        obj = document.Stories.FirstOrDefault(s => s.Id == id);
        if (obj != null)
            return obj;

        obj = document.Pages.FirstOrDefault(p => p.Id == id);
        if (obj != null)
            return obj;

        obj = document.Assets.FirstOrDefault(a => a.Id == id);
        if (obj != null)
            return obj;

        obj = document.Tasks.FirstOrDefault(t => t.Id == id);
        if (obj != null)
            return obj;

        obj = document.Decisions.FirstOrDefault(d => d.Id == id);
        if (obj != null)
            return obj;

        return document.KnowledgeItems.FirstOrDefault(k => k.Id == id);
    }
}
