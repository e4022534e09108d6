/*
 * Checks an exchange package and sorts findings into errors, which make the result invalid, and
 * warnings, which do not. Errors cover a missing or unsupported ExchangeVersion, a missing
 * ProjectName, unnamed knowledge items, and relationships without a source or target. Empty
 * descriptive fields, missing types and unknown importance only warn. Validate collects every
 * finding in one pass instead of stopping at the first.
 */
namespace PME.Exchange;

public class UpmxExchangeValidationResult
{
    /// <summary>
    /// Warnings never affect validity: a package with several warnings and no errors is valid.
    /// </summary>
    public bool IsValid => Errors.Count == 0;
    public List<string> Errors { get; set; } = new();
    public List<string> Warnings { get; set; } = new();
}

public class UpmxExchangeValidator
{
    public UpmxExchangeValidationResult Validate(UpmxExchangePackage package)
    {
        UpmxExchangeValidationResult result = new();

        // The version must equal 1.0 exactly, by ordinal comparison. Values such as 1.00, or 1.0
        // with surrounding spaces, are reported as unsupported rather than missing.
        if (string.IsNullOrWhiteSpace(package.ExchangeVersion))
        {
            result.Errors.Add("ExchangeVersion is missing.");
        }
        else if (package.ExchangeVersion != "1.0")
        {
            result.Errors.Add($"Unsupported ExchangeVersion: {package.ExchangeVersion}");
        }

        if (string.IsNullOrWhiteSpace(package.ProjectName))
        {
            result.Errors.Add("ProjectName is missing.");
        }

        if (string.IsNullOrWhiteSpace(package.ProjectPurpose))
        {
            result.Warnings.Add("ProjectPurpose is empty.");
        }

        if (string.IsNullOrWhiteSpace(package.CurrentGoal))
        {
            result.Warnings.Add("CurrentGoal is empty.");
        }

        if (string.IsNullOrWhiteSpace(package.CurrentState))
        {
            result.Warnings.Add("CurrentState is empty.");
        }

        if (string.IsNullOrWhiteSpace(package.NextStep))
        {
            result.Warnings.Add("NextStep is empty.");
        }

        for (int i = 0; i < package.KnowledgeItems.Count; i++)
        {
            ExchangeKnowledgeItem item = package.KnowledgeItems[i];

            if (string.IsNullOrWhiteSpace(item.Name))
            {
                result.Errors.Add($"KnowledgeItems[{i}] has no Name.");
            }

            if (string.IsNullOrWhiteSpace(item.Type))
            {
                result.Warnings.Add($"KnowledgeItems[{i}] has no Type.");
            }

            // Importance is compared ignoring case, so critical passes. A null or empty value
            // fails all three comparisons and yields a warning that quotes an empty value.
            if (!IsValidImportance(item.Importance))
            {
                result.Warnings.Add(
                    $"KnowledgeItems[{i}] has unknown Importance '{item.Importance}'.");
            }
        }

        // Relationships only need non-blank names here; they are not compared with knowledge item
        // names.
        for (int i = 0; i < package.Relationships.Count; i++)
        {
            ExchangeRelationshipItem relationship = package.Relationships[i];

            if (string.IsNullOrWhiteSpace(relationship.SourceName))
            {
                result.Errors.Add($"Relationships[{i}] has no SourceName.");
            }

            if (string.IsNullOrWhiteSpace(relationship.TargetName))
            {
                result.Errors.Add($"Relationships[{i}] has no TargetName.");
            }

            if (string.IsNullOrWhiteSpace(relationship.RelationshipType))
            {
                result.Warnings.Add($"Relationships[{i}] has no RelationshipType.");
            }
        }

        return result;
    }

    private static bool IsValidImportance(string? value)
    {
        return string.Equals(value, "Critical", StringComparison.OrdinalIgnoreCase)
            || string.Equals(value, "Important", StringComparison.OrdinalIgnoreCase)
            || string.Equals(value, "Reference", StringComparison.OrdinalIgnoreCase);
    }
}
