/*
 * Serves read-only user lookups from MoneyTrackerContext. One action lists every UserDetail, and
 * the other returns the one whose UserDetailId matches the route value.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using DALTETEC.MoneyTracker.DAL;
using DALTETEC.MoneyTracker.Model;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

namespace DALTETEC.MoneyTracker.Controllers
{
    [Route("MoneyTracker/v1/user")]
    [ApiController]
    public class UserDetailController : ControllerBase
    {
        private readonly MoneyTrackerContext _context;

        [ExcludeFromCodeCoverage]
        public UserDetailController(MoneyTrackerContext context)
        {
            _context = context;
        }

        [HttpGet]
        public async Task<ActionResult<IEnumerable<UserDetail>>> GetUsers()
        {
            return await _context.UserDetails.ToListAsync();
        }

        [HttpGet("{inUserDetailId}")]
        public async Task<ActionResult<UserDetail>> GetUser(long inUserDetailId)
        {
            // No match gives null, which is returned as an empty response rather than a 404. A
            // non-numeric id fails binding and gets a 400 from [ApiController].
            var userDetail = await _context.UserDetails.Where(u => u.UserDetailId == inUserDetailId).FirstOrDefaultAsync();
            return userDetail;
        }
    }
}
