/*
 * Starts the web API. It binds AppSettings and JwtSettings, registers the MariaDB context, the
 * encryption, token, account and DataExchange services, JWT bearer authentication, versioned
 * controllers and Swagger, creates the database if it is missing, and then runs the pipeline.
 * Scoped registrations live for one request, so ServiceManager and the services it uses share one
 * AppDbContext per request.
 */
using System.Text;
using Asp.Versioning;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using Pomelo.EntityFrameworkCore.MySql.Infrastructure;
using RevenueDataExchange.WebApi.ApiNegotiator;
using RevenueDataExchange.WebApi.Contexts;
using RevenueDataExchange.WebApi.Filters;
using RevenueDataExchange.WebApi.Helpers;
using RevenueDataExchange.WebApi.Helpers.Encryptions;
using RevenueDataExchange.WebApi.Interface;
using RevenueDataExchange.WebApi.Services;
using RevenueDataExchange.WebApi.Swaggers;
using RevenueDataExchange.WebApi.TokenGenerations;

var builder = WebApplication.CreateBuilder(args);

builder.Services.Configure<AppSettings>(builder.Configuration.GetSection(nameof(AppSettings)));
builder.Services.Configure<JwtSettings>(builder.Configuration.GetSection(nameof(JwtSettings)));
// Read here at startup because the bearer options below need the values while services are
// registered; a missing section falls back to the JwtSettings defaults.
var jwtSettings = builder.Configuration.GetSection(nameof(JwtSettings)).Get<JwtSettings>() ?? new JwtSettings();

// SchemaBehavior Ignore drops the dbo schema named in the entities' Table attributes, since MySQL
// and MariaDB have no schemas inside a database.
builder.Services.AddDbContext<AppDbContext>(options => options.UseMySql(
    builder.Configuration.GetConnectionString("DefaultConnection"),
    new MariaDbServerVersion(new Version(10, 11)),
    mySql => mySql.SchemaBehavior(MySqlSchemaBehavior.Ignore)));

builder.Services.AddHttpContextAccessor();
// Registers IHttpClientFactory without named clients, so the DefaultClient name that
// GenericHttpClientHandlerService uses gets a default client.
builder.Services.AddHttpClient();
// Scans this assembly for AutoMapper profiles, which includes MappingProfile.
builder.Services.AddAutoMapper(cfg => cfg.AddMaps(typeof(Program).Assembly));

builder.Services.AddScoped<IRsaEncryption, RsaEncryption>();
builder.Services.AddScoped<IAesEncryption, AesEncryption>();
builder.Services.AddScoped<RsaEncryptionHelper>();
// RsaEncryptionHelper is registered once, and through these factory lambdas both of its interfaces
// resolve to that same scoped instance.
builder.Services.AddScoped<IRsaEncryptionHelper>(sp => sp.GetRequiredService<RsaEncryptionHelper>());
builder.Services.AddScoped<RevenueDataExchange.WebApi.Interface.Encryptions.IRsaAesEncryptionHelper>(sp => sp.GetRequiredService<RsaEncryptionHelper>());
builder.Services.AddScoped<IApplicationEncryptionKey, ApplicationEncryptionKeyService>();
builder.Services.AddScoped<ITokenService, TokenService>();
builder.Services.AddScoped<IAccountService, AccountService>();
builder.Services.AddScoped<ICustomDbContext, CustomDbContext>();
builder.Services.AddScoped<IGenericHttpClientHandlerService, GenericHttpClientHandlerService>();
builder.Services.AddScoped<IServiceManager, ServiceManager>();
// As a singleton, ApiKeyValidator reads the key once when it is first built, so a changed ApiKey
// takes effect only after a restart.
builder.Services.AddSingleton<IApiKeyValidator, ApiKeyValidator>();

builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
    .AddJwtBearer(JwtBearerDefaults.AuthenticationScheme, options =>
    {
        options.TokenValidationParameters = new TokenValidationParameters
        {
            ValidateIssuer = true,
            ValidateAudience = true,
            ValidateLifetime = true,
            ValidateIssuerSigningKey = true,
            ValidIssuer = jwtSettings.Issuer,
            ValidAudience = jwtSettings.Audience,
            IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(jwtSettings.Key)),
            ClockSkew = TimeSpan.Zero
        };
    });
builder.Services.AddAuthorization();

builder.Services.AddControllers();
builder.Services.AddApiVersioning(options =>
{
    options.DefaultApiVersion = new ApiVersion(1, 0);
    // A request with no version is served as 1.0, and ReportApiVersions lists the supported
    // versions in the response headers.
    options.AssumeDefaultVersionWhenUnspecified = true;
    options.ReportApiVersions = true;
}).AddMvc().AddApiExplorer(options =>
{
    // 'v'VVV names version 1.0 v1, which matches the single Swagger document;
    // SubstituteApiVersionInUrl fills the version route value in the documented paths.
    options.GroupNameFormat = "'v'VVV";
    options.SubstituteApiVersionInUrl = true;
});

builder.Services.AddSwaggerGen(options =>
{
    options.SwaggerDoc("v1", new Microsoft.OpenApi.Models.OpenApiInfo { Title = "RevenueDataExchange.WebApi", Version = "v1" });
    options.EnableAnnotations();
    options.DocumentFilter<RoleDocumentFilter>();
});

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    // EnsureCreated builds the schema from the model only when the database does not exist; it
    // applies no migrations and does not change an existing database.
    scope.ServiceProvider.GetRequiredService<AppDbContext>().Database.EnsureCreated();
}

// Swagger and its UI are served in every environment.
app.UseSwagger();
app.UseSwaggerUI(options => options.SwaggerEndpoint("/swagger/v1/swagger.json", "RevenueDataExchange.WebApi v1"));

// Authentication has to run before authorization so that the bearer identity exists when
// authorization rules are evaluated.
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();

app.Run();

public partial class Program { }
