/*
 * Carries a login request and two token responses. The response types start every string empty and
 * Roles as an empty list, so a new instance never exposes null there.
 */
namespace RevenueDataExchange.WebApi.Model;

using System;

public class AuthenticationRequest
{
	/// <summary>
	/// required forces both credentials to be set in an object initializer and, with
	/// System.Text.Json, to be present in the JSON.
	/// </summary>
	public required string UserName { get; set; }
	public required string Password { get; set; }
}

public class AuthenticationResponse
{
	public string Id { get; set; } = string.Empty;
	public string Email { get; set; } = string.Empty;
	public string IPV6SingleAddress { get; set; } = string.Empty;
	public List<string> Roles { get; set; } = new();
	public string UserName { get; set; } = string.Empty;
	public DateTime? TokenExpiryTime { get; set; }
	public string AuthKey { get; set; } = string.Empty;
	public string RefreshToken { get; set; } = string.Empty;
	public DateTime? RefreshTokenExpiryTime { get; set; }
	public bool IsVerified { get; set; }
}
public class AuthenticationRefreshTokenResponse
{
	public string UserName { get; set; } = string.Empty;
	/// <summary>
	/// Expiration is not nullable, so an unset value reads as DateTime.MinValue, while the refresh
	/// expiry is null when unset.
	/// </summary>
	public DateTime Expiration { get; set; }
	public string AuthKey { get; set; } = string.Empty;
	public string RefreshToken { get; set; } = string.Empty;
	public DateTime? RefreshTokenExpiryTime { get; set; }
	public bool IsVerified { get; set; }
}
