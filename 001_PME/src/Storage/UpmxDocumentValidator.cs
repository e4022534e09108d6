/*
 * Checks that a deserialized document has the shape the rest of the program relies on, throwing
 * InvalidDataException at the first problem found. It checks the root sections and project name
 * first, then progress values, then that each list is present. Inside the lists it inspects only
 * progress stages. JsonProjectRepository.Load calls it after the format version check.
 */
using System;
using System.IO;
using PME.Storage.FileModels;

namespace PME.Storage;

public static class UpmxDocumentValidator
{
    public static void Validate(UpmxDocument document)
    {
        // Guards direct callers; JsonProjectRepository.Load already rejects a null document before
        // calling this.
        if (document == null)
        {
            throw new InvalidDataException(
                "The UPMXS project could not be read.");
        }

        if (document.Project == null)
        {
            throw new InvalidDataException(
                "The UPMXS project is missing its Project section.");
        }

        // A name made only of whitespace counts as missing.
        if (string.IsNullOrWhiteSpace(document.Project.Name))
        {
            throw new InvalidDataException(
                "The UPMXS project does not contain a valid project name.");
        }

        if (document.ContinuationContext == null)
        {
            throw new InvalidDataException(
                "The UPMXS project is missing its Continuation Context.");
        }

        if (document.ProjectProgress == null)
        {
            throw new InvalidDataException(
                "The UPMXS project is missing its Project Progress section.");
        }

        // Progress is checked before the lists, so a document with both kinds of problem reports
        // the progress one.
        ValidateProgress(document);
        ValidateCollections(document);
    }

    private static void ValidateProgress(UpmxDocument document)
    {
        var progress = document.ProjectProgress;

        // Progress values are optional, and only present ones are range-checked, inclusive at both
        // ends: 0 and 100 pass, while -1 and 101 fail.
        if (progress.OverallProgress.HasValue)
        {
            var overall = progress.OverallProgress.Value;

            if (overall < 0 || overall > 100)
            {
                throw new InvalidDataException(
                    "Project OverallProgress must be between 0 and 100.");
            }
        }

        // Stages are checked in order, the first bad one stops validation, and its name appears in
        // the range message.
        foreach (var stage in progress.Stages)
        {
            if (string.IsNullOrWhiteSpace(stage.Name))
            {
                throw new InvalidDataException(
                    "A Project Progress stage is missing its name.");
            }

            if (stage.Progress.HasValue)
            {
                var value = stage.Progress.Value;

                if (value < 0 || value > 100)
                {
                    throw new InvalidDataException(
                        $"Project stage '{stage.Name}' has an invalid progress value. Progress must be between 0 and 100.");
                }
            }
        }
    }

    /// <summary>
    /// Every list must exist but may be empty; a list set to null in the JSON is caught here.
    /// </summary>
    private static void ValidateCollections(UpmxDocument document)
    {
        if (document.Characters == null)
        {
            throw new InvalidDataException(
                "Characters collection is missing.");
        }

        if (document.Stories == null)
        {
            throw new InvalidDataException(
                "Stories collection is missing.");
        }

        if (document.Pages == null)
        {
            throw new InvalidDataException(
                "Pages collection is missing.");
        }

        if (document.Assets == null)
        {
            throw new InvalidDataException(
                "Assets collection is missing.");
        }

        if (document.Tasks == null)
        {
            throw new InvalidDataException(
                "Tasks collection is missing.");
        }

        if (document.Decisions == null)
        {
            throw new InvalidDataException(
                "Decisions collection is missing.");
        }

        if (document.KnowledgeItems == null)
        {
            throw new InvalidDataException(
                "KnowledgeItems collection is missing.");
        }

        if (document.Relationships == null)
        {
            throw new InvalidDataException(
                "Relationships collection is missing.");
        }

        if (document.LinkedDocuments == null)
        {
            throw new InvalidDataException(
                "LinkedDocuments collection is missing.");
        }

        if (document.PortableDocuments == null)
        {
            throw new InvalidDataException(
                "PortableDocuments collection is missing.");
        }
    }
}
