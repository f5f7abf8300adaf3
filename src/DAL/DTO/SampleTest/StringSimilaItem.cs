/*
 * Carries two settable strings, String1 and String2, with no behavior.
 */
namespace DALTETEC.MoneyTracker.DAL.DTO.SampleTest
{
    public class StringSimilaItem
    {
        public string String1 { get; set; }
        public string String2 { get; set; }
    }
}
