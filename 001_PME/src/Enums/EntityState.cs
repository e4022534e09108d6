/*
 * Lifecycle states for entities; EntityBase starts each one at Draft.
 */
namespace PME.Enums
{
    public enum EntityState
    {
        Draft,
        Review,
        Approved,
        Locked,
        Archived
    }
}
