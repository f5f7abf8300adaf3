/*
 * Tests the statement-entry endpoints against an HttpListener on a free loopback port, which the
 * app reaches through the BankApiUrl setting. Each test sets the canned body that the listener
 * returns. It then calls the app and checks what the listener received and what the app answered
 * and stored. xUnit builds a new instance per test, with its own listener and host, and disposes
 * it afterwards, so _bankRequest starts as null in every test.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace DALTETEC.MoneyTracker.Tests
{
    public class StatementEntryTests : IDisposable
    {
        /// <summary>
        /// Two entries in the bank's JSON shape, with five fields set each. The day count in the
        /// request never filters them, because the listener returns the same body for any path.
        /// </summary>
        private const string TwoEntries = "[{\"Description\":\"Rent\",\"Amount\":800.5,\"Debit\":true,\"TransactionId\":\"T-A\",\"PostedDate\":\"2026-12-12T00:00:00\"},"
            + "{\"Description\":\"Refund\",\"Amount\":12.25,\"Debit\":false,\"TransactionId\":\"T-B\",\"PostedDate\":\"2026-12-13T00:00:00\"}]";

        private readonly HttpListener _bank = new HttpListener();
        private readonly WebApplicationFactory<Program> _factory;
        private readonly HttpClient _client;
        private string _bankAnswer;
        private string _bankRequest;

        public StatementEntryTests()
        {
            // Binding to port 0 lets the OS choose a free port. The port is read and then released
            // so the HttpListener can take it.
            TcpListener freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            string bankUrl = String.Format("http://127.0.0.1:{0}", ((IPEndPoint)freePort.LocalEndpoint).Port);
            freePort.Stop();

            _bank.Prefixes.Add(bankUrl + "/");
            _bank.Start();
            // Runs in the background for the test's lifetime.
            Task.Run(ServeBank);

            // UseSetting overrides BankApiUrl, so the app sends its bank calls to this listener.
            _factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseSetting("BankApiUrl", bankUrl));
            _client = _factory.CreateClient();
        }

        private async Task ServeBank()
        {
            // Closing the listener in Dispose makes the pending GetContextAsync throw, which ends
            // this loop.
            while (_bank.IsListening)
            {
                HttpListenerContext context = await _bank.GetContextAsync();
                // Only the latest request is kept. The failure test makes two bank calls and
                // checks only that one happened.
                _bankRequest = context.Request.Headers["Authorization"] + " " + context.Request.Url.AbsolutePath;
                // _bankAnswer must be set before the app calls the bank. If it is null, GetBytes
                // throws and the loop ends.
                byte[] body = Encoding.UTF8.GetBytes(_bankAnswer);
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Wraps data in the envelope the app parses, with the status at
        /// Metadata.ResultData[0].ResultDetail[0].Status. For example, BankAnswer("FAILED", "[]")
        /// yields empty data with status FAILED.
        /// </summary>
        private static string BankAnswer(string inStatus, string inData)
        {
            return "{\"Data\":" + inData + ",\"Metadata\":{\"ResultData\":[{\"ResultDetail\":[{\"OperationReference\":\"op-1\",\"Result\":\"\",\"Status\":\""
                + inStatus + "\",\"Reason\":\"\"}]}]}}";
        }

        [Fact]
        public async Task GetNewStatements_AnswersAndSavesTheBanksEntries()
        {
            _bankAnswer = BankAnswer("SUCCESS", TwoEntries);

            JArray fetched = JArray.Parse(await _client.GetStringAsync("MoneyTracker/v1/StatementEntry/statemententries/2"));

            // The app is expected to send its token with the Bearer scheme and put the day count,
            // 2, at the end of the bank path.
            Assert.Equal("Bearer YOUR_ACCESS_TOKEN /transactions/v3/statemententries/2", _bankRequest);
            Assert.Equal(new[] { "T-A", "T-B" }, fetched.Select(e => (string)e["transactionId"]));
            JArray saved = JArray.Parse(await _client.GetStringAsync("MoneyTracker/v1/StatementEntry"));
            // Fetching also saves both entries. Each gets its own positive id.
            Assert.Equal(2, saved.Count);
            Assert.NotEqual((long)saved[0]["statementEntryId"], (long)saved[1]["statementEntryId"]);
            Assert.All(saved, e => Assert.True((long)e["statementEntryId"] > 0));

            JObject one = JObject.Parse(await _client.GetStringAsync("MoneyTracker/v1/StatementEntry/" + (long)saved[1]["statementEntryId"]));
            Assert.Equal((string)saved[1]["transactionId"], (string)one["transactionId"]);
            // The bank's 800.5 must survive storage as a decimal amount.
            Assert.Equal(800.5m, (decimal)saved.First(e => (string)e["transactionId"] == "T-A")["amount"]);
        }

        [Fact]
        public async Task GetNewStatements_AnswersAnErrorAndSavesNothingWhenTheBankDoesNotSucceed()
        {
            _bankAnswer = BankAnswer("FAILED", TwoEntries);
            // The count is taken before the failing calls, so the test checks that nothing was
            // added, not that the table is empty.
            int before = JArray.Parse(await _client.GetStringAsync("MoneyTracker/v1/StatementEntry")).Count;

            HttpResponseMessage failed = await _client.GetAsync("MoneyTracker/v1/StatementEntry/statemententries/2");
            Assert.Equal(HttpStatusCode.InternalServerError, failed.StatusCode);
            Assert.Contains("FAILED", await failed.Content.ReadAsStringAsync());

            // A body with no Metadata at all must also count as a failure.
            _bankAnswer = "{\"Data\":" + TwoEntries + "}";
            HttpResponseMessage noMetadata = await _client.GetAsync("MoneyTracker/v1/StatementEntry/statemententries/2");
            Assert.Equal(HttpStatusCode.InternalServerError, noMetadata.StatusCode);

            // This proves the bank was really called, so the unchanged count is not just a request
            // that never left the app.
            Assert.NotNull(_bankRequest);
            Assert.Equal(before, JArray.Parse(await _client.GetStringAsync("MoneyTracker/v1/StatementEntry")).Count);
        }

        [Fact]
        public async Task GetNewStatements_OtherRequestTypeDoesNotCallTheBank()
        {
            _bankAnswer = BankAnswer("SUCCESS", TwoEntries);

            // Only the statemententries type calls the bank. Another type, such as balances, is
            // expected to give an empty array.
            Assert.Equal("[]", await _client.GetStringAsync("MoneyTracker/v1/StatementEntry/balances/2"));

            Assert.Null(_bankRequest);
        }

        public void Dispose()
        {
            _client.Dispose();
            _factory.Dispose();
            // Closing the listener also stops the ServeBank loop.
            _bank.Close();
        }
    }
}
