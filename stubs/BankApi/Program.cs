// Stand-in for the bank's transactions API, which can't be reached here: it answers
// GET /transactions/v3/statemententries/{days} from a JSON ledger file read on each request.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BankApi
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            var app = builder.Build();
            string ledger = app.Configuration["Ledger"] ?? Path.Combine(AppContext.BaseDirectory, "statemententries.json");

            app.MapGet("/transactions/v3/statemententries/{days}", (HttpRequest inRequest, long days) =>
            {
                if (!inRequest.Headers.ContainsKey("Authorization"))
                {
                    return Answer(null, "UNAUTHORIZED", "No Authorization header");
                }
                if (days < 1)
                {
                    return Answer(null, "FAILED", "The day period must be 1 or more");
                }

                DateTime today = DateTime.Today;
                DateTime from = today.AddDays(1 - days);
                JsonNode[] entries = JsonNode.Parse(File.ReadAllText(ledger)).AsArray()
                    .Where(e => e["PostedDate"].GetValue<DateTime>().Date is DateTime posted && posted >= from && posted <= today)
                    .Select(e => e.DeepClone())
                    .ToArray();
                return Answer(new JsonArray(entries), "SUCCESS", null);
            });

            app.Run();
        }

        private static IResult Answer(JsonArray inData, string inStatus, string inReason)
        {
            var resultDetail = new
            {
                OperationReference = Guid.NewGuid().ToString(),
                Result = inStatus == "SUCCESS" ? "OK" : "ERROR",
                Status = inStatus,
                Reason = inReason
            };
            var response = new
            {
                Data = inData,
                Metadata = new { ResultData = new[] { new { ResultDetail = new[] { resultDetail } } } }
            };
            return Results.Json(response, new JsonSerializerOptions());
        }
    }
}
