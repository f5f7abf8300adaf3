/*
 * Models the JSON envelope from the bank statement endpoint. Data holds the entries, and Metadata
 * nests ResultData lists of ResultDetail, whose Status decides success. Newtonsoft matches these
 * property names case-insensitively when deserializing.
 */
using DALTETEC.MoneyTracker.Model;
using System.Collections.Generic;

namespace DALTETEC.MoneyTracker.DAL.DTO
{
    public class ResultDetail
    {
        public string OperationReference { get; set; }
        public string Result { get; set; }
        public string Status { get; set; }
        public string Reason { get; set; }
    }

    public class ResultData
    {
        public List<ResultDetail> ResultDetail { get; set; }
    }

    public class Metadata
    {
        public List<ResultData> ResultData { get; set; }
    }

    public class StatementEntryResponse
    {
        public List<StatementEntry> Data { get; set; }
        public Metadata Metadata { get; set; }
    }
}
