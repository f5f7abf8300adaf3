/*
 * Returns a constant token string passed to the bank statement API.
 */
namespace DALTETEC.MoneyTracker.Helpers.API
{
    public class TokenRetriever
    {
        public static string GetLongLivedQAToken()
        {
            return "YOUR_ACCESS_TOKEN";
        }
    }
}
