/*
 * Builds the web host: loads modules starting from VcpBatchingHttpApiModule, keeps one shared
 * batch service so in-memory batches persist across requests, and enables bearer tokens and
 * problem-details errors.
 */
using System.Security.Claims;
using Ixtetor.Vcp.Batching;
using Ixtetor.Vcp.Batching.EntityBatches;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddApplication<VcpBatchingHttpApiModule>();
builder.Services.AddSingleton<IEntityBatchesAppService, EntityBatchesAppService>();
builder.Services.AddAuthentication().AddBearerToken();
builder.Services.AddProblemDetails();

var app = builder.Build();
// KeyNotFoundException gives 404, UnauthorizedAccessException gives 403, and any other exception,
// including a refused state change, gives 400.
app.UseExceptionHandler(new ExceptionHandlerOptions
{
    StatusCodeSelector = exception => exception switch { KeyNotFoundException => 404, UnauthorizedAccessException => 403, _ => 400 }
});
// Sign-in stand-in: signs the named user in and returns a bearer token.
app.MapPost("/connect/token", (string userName) =>
    Results.SignIn(new ClaimsPrincipal(new ClaimsIdentity([new Claim(ClaimTypes.Name, userName)], "token"))));
app.MapControllers();
app.Run();
