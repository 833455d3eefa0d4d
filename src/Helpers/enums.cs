/*
 * Outcome codes used by Response, where only Successful counts as success.
 */
namespace RevenueDataExchange.WebApi.Helpers
{
    public enum enums
    {
        Successful,
        UnSuccessful,
        NoError
    }
}
