/*
 * Serves read-only category lookups from the injected MoneyTrackerContext. One action returns
 * every Category row, and the other returns the row whose CategoryId matches the route value.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using DALTETEC.MoneyTracker.DAL;
using DALTETEC.MoneyTracker.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace DALTETEC.MoneyTracker.Controllers
{
    [Route("MoneyTracker/v1/Category")]
    [ApiController]
    public class CategoryController : ControllerBase
    {
        private readonly MoneyTrackerContext _context;

        [ExcludeFromCodeCoverage]
        public CategoryController(MoneyTrackerContext context)
        {
            _context = context;
        }

        [HttpGet]
        public async Task<ActionResult<IEnumerable<Category>>> GetDALTETECCategories()
        {
            var categories = await _context.Categories.ToListAsync();
            return categories;
        }

        [HttpGet("{inCategoryId}")]
        public async Task<ActionResult<Category>> GetCategory(int inCategoryId)
        {
            // FirstOrDefaultAsync yields null when no category has this id, and the null is
            // returned as an empty response rather than a 404.
            var category = await _context.Categories.Where(u => u.CategoryId == inCategoryId).FirstOrDefaultAsync();
            return category;
        }
    }
}
