/*
 * Ranks every knowledge object in a document against a free-text query. The query is split into
 * terms made of letters and digits, at least two characters long, not stop words, and
 * deduplicated. Each object earns points when the whole query or any single term appears in its
 * name, description, type, source or source reference, with weights falling in that order. Objects
 * scoring zero are dropped, and the rest are sorted by score descending, then by name.
 */
using PME.Core.Base;
using PME.Storage.FileModels;

namespace PME.Services.Assistance;

public class KnowledgeSearchService
{
    /// <summary>
    /// Matching is case-insensitive. "project" and "projects" are listed too, so they never count
    /// as terms, though whole-query matching still sees them.
    /// </summary>
    private static readonly HashSet<string> StopWords =
        new(StringComparer.OrdinalIgnoreCase)
        {
            "a",
            "an",
            "and",
            "are",
            "as",
            "at",
            "be",
            "by",
            "can",
            "does",
            "for",
            "from",
            "how",
            "in",
            "is",
            "it",
            "of",
            "on",
            "or",
            "project",
            "projects",
            "that",
            "the",
            "this",
            "to",
            "what",
            "when",
            "where",
            "which",
            "who",
            "why",
            "with"
        };

    public List<KnowledgeSearchResult> Search(
        UpmxDocument document,
        string query)
    {
        if (document == null)
        {
            return new List<KnowledgeSearchResult>();
        }

        // A blank query returns an empty list, not all objects.
        if (string.IsNullOrWhiteSpace(query))
        {
            return new List<KnowledgeSearchResult>();
        }

        var normalizedQuery = query.Trim();

        var searchTerms = BuildSearchTerms(normalizedQuery);

        // A query made only of stop words or one-character tokens, such as "the", yields no terms.
        // It then returns nothing, even if the full text would match a name.
        if (searchTerms.Length == 0)
        {
            return new List<KnowledgeSearchResult>();
        }

        var results = new List<KnowledgeSearchResult>();

        foreach (var item in GetAllKnowledgeObjects(document))
        {
            var score = CalculateScore(
                item,
                normalizedQuery,
                searchTerms);

            if (score <= 0)
            {
                continue;
            }

            results.Add(new KnowledgeSearchResult
            {
                KnowledgeObject = item,
                Score = score
            });
        }

        // Ties on score fall back to ordering by Name with the default string comparer.
        return results
            .OrderByDescending(
                result => result.Score)
            .ThenBy(
                result => result.KnowledgeObject.Name)
            .ToList();
    }

    /// <summary>
    /// Every character that is not a letter or digit becomes a space. For example, "C#-dragon's"
    /// becomes "C  dragon s". Splitting gives C, dragon and s, and the length filter keeps only
    /// "dragon".
    /// </summary>
    private static string[] BuildSearchTerms(
        string query)
    {
        var cleaned =
            new string(
                query
                    .Select(character =>
                        char.IsLetterOrDigit(character)
                            ? character
                            : ' ')
                    .ToArray());

        return cleaned
            .Split(
                ' ',
                StringSplitOptions.RemoveEmptyEntries |
                StringSplitOptions.TrimEntries)
            .Where(term => term.Length >= 2)
            .Where(term => !StopWords.Contains(term))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToArray();
    }

    /// <summary>
    /// The Cast lets the differently typed lists concatenate as one sequence. Characters come first
    /// and KnowledgeItems last.
    /// </summary>
    private static IEnumerable<KnowledgeObject>
        GetAllKnowledgeObjects(
            UpmxDocument document)
    {
        return document.Characters
            .Cast<KnowledgeObject>()
            .Concat(document.Stories)
            .Concat(document.Pages)
            .Concat(document.Assets)
            .Concat(document.Tasks)
            .Concat(document.Decisions)
            .Concat(document.KnowledgeItems);
    }

    /// <summary>
    /// Worked example: the query "red dragon" against Name "Red Dragon" with Description "A red
    /// beast". The exact name match gives 300. The term "red" hits name (+70) and description
    /// (+35), and "dragon" hits name (+70). Two matched terms add 60, and matching all terms adds
    /// 150, for 685. A Critical item then gets 705.
    /// </summary>
    private static int CalculateScore(
        KnowledgeObject item,
        string fullQuery,
        string[] searchTerms)
    {
        var score = 0;

        // The exact match (trimmed, case-insensitive) and the substring match on Name are
        // exclusive, so a name earns 300 or 150, never both.
        if (EqualsIgnoreCase(
            item.Name,
            fullQuery))
        {
            score += 300;
        }
        else if (Contains(
            item.Name,
            fullQuery))
        {
            score += 150;
        }

        if (Contains(
            item.Description,
            fullQuery))
        {
            score += 100;
        }

        if (Contains(
            item.KnowledgeType,
            fullQuery))
        {
            score += 60;
        }

        if (Contains(
            item.Source,
            fullQuery))
        {
            score += 30;
        }

        if (Contains(
            item.SourceReference,
            fullQuery))
        {
            score += 20;
        }

        // A term is counted once toward matchedTerms, however many fields it hit.
        var matchedTerms = 0;

        foreach (var term in searchTerms)
        {
            var termMatched = false;

            if (Contains(item.Name, term))
            {
                score += 70;
                termMatched = true;
            }

            if (Contains(item.Description, term))
            {
                score += 35;
                termMatched = true;
            }

            if (Contains(item.KnowledgeType, term))
            {
                score += 15;
                termMatched = true;
            }

            if (Contains(item.Source, term))
            {
                score += 8;
                termMatched = true;
            }

            if (Contains(item.SourceReference, term))
            {
                score += 5;
                termMatched = true;
            }

            if (termMatched)
            {
                matchedTerms++;
            }
        }

        score += matchedTerms * 30;

        // This needs at least two terms, so single-term queries never get the 150 bonus.
        if (searchTerms.Length > 1 &&
            matchedTerms == searchTerms.Length)
        {
            score += 150;
        }

        // The bonus only ranks items that matched something; an item that matched nothing keeps
        // 0 and is dropped.
        if (score > 0)
        {
            score += GetImportanceBonus(
                item.Importance);
        }

        return score;
    }

    /// <summary>
    /// Reference and any unlisted importance value add nothing.
    /// </summary>
    private static int GetImportanceBonus(
        Enums.KnowledgeImportance importance)
    {
        return importance switch
        {
            Enums.KnowledgeImportance.Critical =>
                20,

            Enums.KnowledgeImportance.Important =>
                10,

            Enums.KnowledgeImportance.Reference =>
                0,

            _ => 0
        };
    }

    /// <summary>
    /// A blank value or blank query never counts as a match.
    /// </summary>
    private static bool Contains(
        string? value,
        string query)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        if (string.IsNullOrWhiteSpace(query))
        {
            return false;
        }

        return value.Contains(
            query,
            StringComparison
                .OrdinalIgnoreCase);
    }

    /// <summary>
    /// Both sides are trimmed, so " Red Dragon " equals "red dragon".
    /// </summary>
    private static bool EqualsIgnoreCase(
        string? value,
        string query)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return false;
        }

        return string.Equals(
            value.Trim(),
            query.Trim(),
            StringComparison
                .OrdinalIgnoreCase);
    }
}
