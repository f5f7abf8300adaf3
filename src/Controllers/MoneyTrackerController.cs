/*
 * Exposes one GET action under MoneyTracker/v1 and two helpers that run the stored procedure
 * dbo.sp_TestStuff. The action copies the category with CategoryId 1 into a new Category row,
 * saves it through EF Core, and returns the whole Categories set. The helpers do not use the EF
 * context. Each opens its own ADO.NET connection from a fixed local SQL Server connection string
 * and passes its string argument as @inStatementEntryDescription. Both helpers discard any
 * exception and return whatever they filled.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using DALTETEC.MoneyTracker.DAL;
using DALTETEC.MoneyTracker.Helpers.API;
using DALTETEC.MoneyTracker.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace DALTETEC.MoneyTracker.Controllers
{
    [Route("MoneyTracker/v1")]
    [ApiController]
    public class MoneyTrackerController : ControllerBase
    {
        private readonly MoneyTrackerContext _context;

        [ExcludeFromCodeCoverage]
        public MoneyTrackerController(MoneyTrackerContext context)
        {
            _context = context;
        }

        [HttpGet("{inTestStuff}")]
        public ActionResult<List<Category>> TestStuff(string inTestStuff)
        {
            List<Category> categoryList = new List<Category>();
            try
            {
                // If no category has id 1, category is null and reading its properties below
                // throws, which ends in the 500 response from the catch.
                Category category = _context.Categories.Where(c => c.CategoryId == 1).FirstOrDefault();

                // Only three fields are copied, so CategoryId keeps its default and EF adds a
                // separate entity instead of the one it already tracks.
                Category storageCategory = new Category
                {
                    IsDebit = category.IsDebit,
                    CategoryDescription = category.CategoryDescription,
                    CategoryName = category.CategoryName
                };

                _context.Categories.Add(storageCategory);
                // Saving before reading the list makes the new copy part of the response, so each
                // call grows the table by one row.
                _context.SaveChanges();

                categoryList = _context.Categories.ToList();
            }
            catch (Exception ex)
            {
                // Any failure, including the null case above, becomes a 500 whose body is just the
                // exception message.
                return StatusCode(StatusCodes.Status500InternalServerError, ex.Message);
            }

            return categoryList;
        }

        /// <summary>
        /// Fills a DataSet from dbo.sp_TestStuff. Because the catch is empty, a connection or
        /// procedure failure returns the DataSet with whatever tables were filled before the error,
        /// possibly none.
        /// </summary>
        private DataSet GetDataSet(string paramValue)
        {
            // Pooling = False makes every call open a new physical connection instead of reusing a
            // pooled one.
            string connectionString = "Data Source = localhost; Initial Catalog = TrackerData; Integrated Security = True; Pooling = False";
            SqlConnection sqlConnection = new SqlConnection(connectionString);
            SqlCommand sqlCommand = new SqlCommand();
            DataSet dataSet = new DataSet();

            sqlCommand.Connection = sqlConnection;

            // The using disposes the connection when the block exits, and SqlDataAdapter.Fill
            // opens and closes it itself because it starts closed.
            using (sqlConnection)
            {
                try
                {
                    using (SqlDataAdapter sqlDataAdapter = new SqlDataAdapter())
                    {
                        sqlCommand.Parameters.AddWithValue("@inStatementEntryDescription", paramValue);
                        sqlCommand.CommandText = "dbo.sp_TestStuff";
                        sqlDataAdapter.SelectCommand = sqlCommand;
                        // StoredProcedure makes CommandText a procedure name, so the parameter is
                        // bound by name rather than inlined.
                        sqlDataAdapter.SelectCommand.CommandType = CommandType.StoredProcedure;
                        sqlDataAdapter.Fill(dataSet);
                    }
                }
                catch (Exception)
                { }
            }

            return dataSet;
        }

        /// <summary>
        /// Runs the same procedure as GetDataSet but fills one DataTable. Connection, command and
        /// adapter each sit in a using, so all three are disposed. Errors are swallowed, leaving an
        /// empty or partly filled table.
        /// </summary>
        public DataTable GetDataTable(string paramValue)
        {
            DataTable dataTable = new DataTable();

            string connectionString = "Data Source = localhost; Initial Catalog = TrackerData; Integrated Security = True; Pooling = False";


            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                {
                    using (SqlCommand sqlCommand = new SqlCommand("dbo.sp_TestStuff", sqlConnection))
                    {
                        using (SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlCommand))
                        {
                            sqlCommand.Parameters.AddWithValue("@inStatementEntryDescription", paramValue);
                            sqlCommand.CommandType = CommandType.StoredProcedure;
                            sqlDataAdapter.Fill(dataTable);
                        }
                    }
                }
            }
            catch (Exception)
            { }

            return dataTable;
        }
    }
}
