/*
 * Serves statement entries stored in MoneyTrackerContext and fetches new ones from an external
 * bank API. The two plain GET actions read all entries, or one entry by StatementEntryId.
 * GetNewStatements builds a URL from the BankApiUrl setting and calls it through APICallHelper
 * with the token from TokenRetriever. It deserializes the JSON into StatementEntryResponse and,
 * when the first result detail says SUCCESS, stores copies through SaveNewStatements. Each stage
 * writes its name into a text field, and any text containing ERROR is returned as a 500.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using DALTETEC.MoneyTracker.DAL;
using DALTETEC.MoneyTracker.DAL.DTO;
using DALTETEC.MoneyTracker.Helpers.API;
using DALTETEC.MoneyTracker.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DALTETEC.MoneyTracker.Controllers
{
    [Route("MoneyTracker/v1/StatementEntry")]
    [ApiController]
    public class StatementEntryController : ControllerBase
    {
        private readonly MoneyTrackerContext _context;
        private readonly IConfiguration _configuration;

        public StatementEntryController(MoneyTrackerContext context, IConfiguration configuration)
        {
            _context = context;
            _configuration = configuration;
        }

        [HttpGet]
        public async Task<ActionResult<IEnumerable<StatementEntry>>> Get()
        {
            return await _context.StatementEntries.ToListAsync();
        }

        [HttpGet("{inStatementEntryId}")]
        public async Task<ActionResult<StatementEntry>> GetStatementEntry(long inStatementEntryId)
        {
            // No match gives null, which is returned as an empty response rather than a 404.
            var statementEntry = await _context.StatementEntries.Where(u => u.StatementEntryId == inStatementEntryId).FirstOrDefaultAsync();
            return statementEntry;
        }

        /// <summary>
        /// A non-numeric inInput fails model binding and gets a 400 from [ApiController]. Any
        /// inRequestType other than statemententries skips the block and returns an empty list with
        /// 200.
        /// </summary>
        [HttpGet("{inRequestType}/{inInput}")]
        public ActionResult<List<StatementEntry>> GetNewStatements(string inRequestType, long inInput)
        {
            List<StatementEntry> statements = new List<StatementEntry>();
            // Each stage overwrites this text with its own name, and the catch appends to it. For
            // example, a throw during the check yields Response_CheckGetNewStatements_ERROR::
            // followed by the message, with no separator.
            string exceptionComments = "";

            try
            {
                if (inRequestType == "statemententries")
                {
                    /*********************************************************************/
                    /* API_Call
                    /* Call for new statements, the input must be the day period back 
                    /*  from today to retrieve data e.g. inInput (2) > Today and yesterday records
                    /**********************************************************************/
                    exceptionComments = "API_Call";
                    APICallHelper aPICallHelper = new APICallHelper();
                    // For example, inInput 2 gives
                    // {BankApiUrl}/transactions/v3/statemententries/2, which covers today and
                    // yesterday according to the block comment above.
                    string uri = String.Format("{0}/transactions/v3/statemententries/{1}", _configuration["BankApiUrl"], inInput.ToString());
                    string statementResponse = aPICallHelper.DoHttpGetOnURI(uri, TokenRetriever.GetLongLivedQAToken(), false);
                    // A null result, or a missing Metadata, ResultData or ResultDetail, or an
                    // empty list in any of them, makes the next stage throw, which the catch turns
                    // into a 500.
                    StatementEntryResponse statementDeserializedResponse = JsonConvert.DeserializeObject<StatementEntryResponse>(statementResponse);

                    /*******************************/
                    /* Check the returned response
                    /*  then save
                    /*******************************/
                    exceptionComments = "Response_Check";
                    // Only the first ResultDetail of the first ResultData decides the outcome, and
                    // any later entries are ignored.
                    ResultDetail resultDetailStatus = statementDeserializedResponse.Metadata.ResultData[0].ResultDetail[0];
                    // The comparison is case-sensitive, so a status of Success takes the error
                    // branch.
                    if (resultDetailStatus != null &&
                        resultDetailStatus.Status == "SUCCESS")
                    {
                        // If Data is null, SaveNewStatements throws when it calls Select, and the
                        // request ends as a 500.
                        statements = statementDeserializedResponse.Data;

                        //Save statements
                        exceptionComments = "Response_SaveToDB";
                        SaveNewStatements(statements);
                    }
                    else if (resultDetailStatus != null)
                    {
                        //Continue flow 
                        exceptionComments = String.Format("Response_Check::ERROR={0}", resultDetailStatus.Status);
                    }
                    else
                    {
                        //Continue flow 
                        exceptionComments = String.Format("Response_Check::ERROR={0}", "NoResponse");
                    }
                }
            }
            catch (Exception ex)
            {
                exceptionComments += String.Format("GetNewStatements_ERROR::{0}", ex.Message);
            }

            // Every failure path puts ERROR into the text and no stage name contains it, so this
            // check alone decides between a 500 and the list.
            if (exceptionComments.Contains("ERROR"))
            {
                return StatusCode(StatusCodes.Status500InternalServerError, exceptionComments);
            }

            // The returned list holds the deserialized objects, not the saved copies. Their
            // StatementEntryId is therefore whatever the JSON carried, not the id the store
            // assigned.
            return statements;
        }

        /// <summary>
        /// Copies each entry field by field, leaving StatementEntryId unset so that
        /// ValueGeneratedOnAdd assigns it. Only the listed fields are stored. No existing rows are
        /// checked, so fetching an overlapping period again stores the same transactions again.
        /// </summary>
        private void SaveNewStatements(List<StatementEntry> inStatements)
        {
            List<StatementEntry> statements = inStatements.Select(s =>
            {
                return new StatementEntry
                {
                    Description = s.Description,
                    Currency = s.Currency,
                    Amount = s.Amount,
                    RunningBalance = s.RunningBalance,
                    Debit = s.Debit,
                    Account = s.Account,
                    PostedDate = s.PostedDate,
                    CategoryId = s.CategoryId,
                    TransactionId = s.TransactionId,
                    StatementDate = s.StatementDate,
                    StatementLineNumber = s.StatementLineNumber,
                    StatementNumber = s.StatementNumber,
                    ValueDate = s.ValueDate,
                    TotalUnits = s.TotalUnits,
                    PricePerUnit = s.PricePerUnit,
                    ProcessDate = s.ProcessDate,
                };
            }).ToList();

            _context.StatementEntries.AddRange(statements);
            // One SaveChanges writes the whole batch, so a failure here stores none of the
            // entries.
            _context.SaveChanges();
        }
    }
}
