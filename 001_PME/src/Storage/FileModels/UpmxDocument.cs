/*
 * Defines the root object written to and read from project files. Every section and list has an
 * initializer, so JSON that omits a property keeps the default. JSON that sets a property to null
 * explicitly overrides the initializer, and UpmxDocumentValidator then rejects the document.
 */
using System;
using System.Collections.Generic;
using PME.Relationships;
using PME.Documents;
using PME.Models;

namespace PME.Storage.FileModels
{
    /// <summary>
    /// Root of a project file. The version defaults are the constants in UpmxFormatInfo, and
    /// JsonProjectRepository.Save overwrites them on every save.
    /// </summary>
    public class UpmxDocument
    {
        public string FileType { get; set; } = "UPMX";

        public string FormatVersion { get; set; } = UpmxFormatInfo.CurrentFormatVersion;

        public string CreatedBy { get; set; } = "PME";

        public string EngineVersion { get; set; } = UpmxFormatInfo.CurrentEngineVersion;

        /// <summary>
        /// Set at construction and replaced by the stored value when a file is loaded.
        /// </summary>
        public DateTime CreatedOn { get; set; } = DateTime.UtcNow;

        public Project Project { get; set; } = new();

        public ContinuationContext ContinuationContext { get; set; } = new();
        public ProjectProgress ProjectProgress { get; set; } = new();

        public List<Character> Characters { get; set; } = new();
        public List<Story> Stories { get; set; } = new();
        public List<StoryPage> Pages { get; set; } = new();
        public List<Asset> Assets { get; set; } = new();
        public List<ProjectTask> Tasks { get; set; } = new();
        public List<Decision> Decisions { get; set; } = new();
        public List<GenericKnowledgeItem> KnowledgeItems { get; set; } = new();
        public List<Relationship> Relationships { get; set; } = new();
        public List<LinkedDocument> LinkedDocuments { get; set; } = new();
        public List<PortableDocument> PortableDocuments { get; set; }
    = new();
    }
}
