/*
 * License states: trial, licensed or expired; Trial, value zero, is the default.
 */
namespace PME.Services
{
    public enum LicenseStateType
    {
        Trial,

        Licensed,

        Expired
    }
}
