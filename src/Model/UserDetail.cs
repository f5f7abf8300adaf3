/*
 * Data record for a user that holds only its numeric id.
 */
namespace DALTETEC.MoneyTracker.Model
{
    public class UserDetail
    {
        public long UserDetailId { get; set; }
    }
}
