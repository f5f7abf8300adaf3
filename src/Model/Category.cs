/*
 * Plain data record for a category, with a debit flag.
 */
namespace DALTETEC.MoneyTracker.Model
{
    public class Category
    {
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
        public string CategoryDescription { get; set; }
        public bool IsDebit { get; set; }
    }
}
