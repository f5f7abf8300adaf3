/*
 * Builds the web app, registers the MoneyTrackerContext database context and the controllers, maps
 * the controllers' routes, and runs until shutdown.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using DALTETEC.MoneyTracker.DAL;

namespace DALTETEC.MoneyTracker
{
    public class Program
    {
        public static void Main(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);

            builder.Services.AddDbContext<MoneyTrackerContext>();
            // Controllers serialize with Newtonsoft.
            builder.Services.AddControllers().AddNewtonsoftJson();

            var app = builder.Build();
            app.MapControllers();
            app.Run();
        }
    }
}
