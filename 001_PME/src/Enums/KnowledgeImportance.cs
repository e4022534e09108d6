/*
 * Importance levels for knowledge objects; Critical, value zero, is the enum default.
 */
namespace PME.Enums
{
    public enum KnowledgeImportance
    {
        Critical,
        Important,
        Reference
    }
}
