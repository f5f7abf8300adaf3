/*
 * Integration tests that host the whole app in memory and check the JSON from the category, user,
 * copy and table endpoints. Every test in the class shares one factory and one client. Unknown ids
 * are expected to return 204 with an empty body.
 */
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace DALTETEC.MoneyTracker.Tests
{
    public class MoneyTrackerApiTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly HttpClient _client;

        /// <summary>
        /// xUnit creates the factory once for the class, so every test here talks to the same
        /// running app. A category added by the copy test stays visible to the other tests.
        /// </summary>
        public MoneyTrackerApiTests(WebApplicationFactory<Program> inFactory)
        {
            _client = inFactory.CreateClient();
        }

        [Fact]
        public async Task Categories_ListsSeededRows_FindsOneById_AnswersNoContentForUnknownId()
        {
            JArray categories = JArray.Parse(await _client.GetStringAsync("MoneyTracker/v1/Category"));
            // The category checks use Contains rather than an exact count, so an extra copied row
            // does not break them.
            Assert.Contains(categories, c => (int)c["categoryId"] == 1 && (bool)c["isDebit"]);
            Assert.Contains(categories, c => (int)c["categoryId"] == 2 && !(bool)c["isDebit"]);

            JObject category = JObject.Parse(await _client.GetStringAsync("MoneyTracker/v1/Category/2"));
            Assert.Equal("Salary", (string)category["categoryName"]);

            HttpResponseMessage unknown = await _client.GetAsync("MoneyTracker/v1/Category/999");
            Assert.Equal(HttpStatusCode.NoContent, unknown.StatusCode);
            Assert.Empty(await unknown.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Users_ListsSeededRows_FindsOneById_AnswersNoContentForUnknownId()
        {
            JArray users = JArray.Parse(await _client.GetStringAsync("MoneyTracker/v1/user"));
            // The ids are sorted before comparing, so row order does not matter. Exactly ids 1, 2
            // and 3 must come back.
            Assert.Equal(new long[] { 1, 2, 3 }, users.Select(u => (long)u["userDetailId"]).OrderBy(id => id));

            JObject user = JObject.Parse(await _client.GetStringAsync("MoneyTracker/v1/user/3"));
            Assert.Equal(3, (long)user["userDetailId"]);

            HttpResponseMessage unknown = await _client.GetAsync("MoneyTracker/v1/user/999");
            Assert.Equal(HttpStatusCode.NoContent, unknown.StatusCode);
            Assert.Empty(await unknown.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task TestStuff_CopiesCategoryOneUnderANewId()
        {
            // Category 1 is read first so the copy created by the "anything" endpoint can be
            // compared with it field by field.
            JObject first = JObject.Parse(await _client.GetStringAsync("MoneyTracker/v1/Category/1"));

            JArray categories = JArray.Parse(await _client.GetStringAsync("MoneyTracker/v1/anything"));

            // The copy must have an id greater than 3 and match category 1 in name, description
            // and debit flag.
            Assert.Contains(categories, c => (int)c["categoryId"] > 3
                && (string)c["categoryName"] == (string)first["categoryName"]
                && (string)c["categoryDescription"] == (string)first["categoryDescription"]
                && (bool)c["isDebit"] == (bool)first["isDebit"]);
        }

        [Fact]
        public async Task GetDataTable_AnswersAnEmptyTableWithoutSqlServer()
        {
            // The query value is arbitrary. Without SQL Server the endpoint is expected to answer
            // 200 with an empty JSON array, not an error.
            HttpResponseMessage response = await _client.GetAsync("MoneyTracker/v1?paramValue=x");

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("[]", await response.Content.ReadAsStringAsync());
        }
    }
}
