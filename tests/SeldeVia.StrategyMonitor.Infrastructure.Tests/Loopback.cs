using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace SeldeVia.StrategyMonitor.Infrastructure.Tests;

/// <summary>
/// A loopback HTTP server answering every request with the status code named by its path (/200, /503).
/// </summary>
internal static class Loopback
{
    public static async Task<WebApplication> StartAsync()
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:0");
        var app = builder.Build();
        app.Run(context =>
        {
            context.Response.StatusCode = int.Parse(context.Request.Path.Value!.Trim('/'));
            return Task.CompletedTask;
        });
        await app.StartAsync();
        return app;
    }
}
