/*
 * Project categories in the exchange namespace; General, value zero, is the default.
 */
namespace PME.Exchange
{
    public enum UpmxProjectType
    {
        General,
        BookPublishing,
        SoftwareProgramming,
        StartupBusiness,
        AIAgents,
        Research,
        Marketing,
        ProductDevelopment
    }
}
