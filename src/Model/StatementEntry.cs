/*
 * Plain data record for one bank statement line. The bank's JSON entries map onto these properties
 * by name.
 */
using System;

namespace DALTETEC.MoneyTracker.Model
{
    public class StatementEntry
    {
        /// <summary>
        /// The tests expect each saved entry to get a distinct positive id. Entries arriving from
        /// the bank carry none.
        /// </summary>
        public long StatementEntryId { get; set; }
        public string Description { get; set; }
        public string Currency { get; set; }
        public decimal Amount { get; set; }
        public decimal RunningBalance { get; set; }
        public bool Debit { get; set; }
        public string Account { get; set; }
        public DateTime PostedDate { get; set; }
        public int CategoryId { get; set; }
        public string TransactionId { get; set; }
        public DateTime StatementDate { get; set; }
        public int StatementLineNumber { get; set; }
        public int StatementNumber { get; set; }
        public DateTime ValueDate { get; set; }
        public decimal TotalUnits { get; set; }
        public decimal PricePerUnit { get; set; }
        public DateTime ProcessDate { get; set; }
    }
}
