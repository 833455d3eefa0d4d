using System.Net;
using Asp.Versioning;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Primitives;
using RevenueDataExchange.WebApi.Filters;
using RevenueDataExchange.WebApi.Helpers;
using RevenueDataExchange.WebApi.Interface;
using RevenueDataExchange.WebApi.Model;
using RevenueDataExchange.WebApi.Model.Responses;
using RevenueDataExchange.WebApi.TokenGenerations;
using Swashbuckle.AspNetCore.Annotations;

namespace RevenueDataExchange.WebApi.Controllers.v1
{
    /// <summary>
    /// Every action except GetReceiptsDetailsAsync first resolves the caller address and returns
    /// 400 when it is null. That address string is forwarded with each service call. A null service
    /// result is treated the same as Succeeded == false: read and lookup routes answer 404,
    /// creation and authentication routes answer 400.
    /// </summary>
    [ApiVersion("1.0")]
    [ApiController]
    [Route("api/v{version:apiVersion}/[controller]")]
    [Produces("application/json")]
    [Consumes("application/json")]
    public class RevenueDataManagementController : ControllerBase
    {
        private readonly IAccountService _accountService;
        private readonly IServiceManager _iServiceManager;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly ICustomDbContext _customDbContext;

        /// <summary>
        /// All four dependencies come from dependency injection. _customDbContext is also what
        /// resolves the caller address for every action.
        /// </summary>
        public RevenueDataManagementController(IAccountService accountService, IServiceManager iServiceManager, IHttpContextAccessor httpContextAccessor
            , ICustomDbContext customDbContext)
        {
            _accountService = accountService;
            _iServiceManager = iServiceManager;
            _httpContextAccessor = httpContextAccessor;
            _customDbContext = customDbContext;
        }
        /// <summary>
        /// Carries no [Authorize]: this is where a caller obtains its bearer key, so it must be
        /// reachable without one.
        /// </summary>
        [HttpPost("get-authKey")]
        [SwaggerResponse(StatusCodes.Status200OK, "Authentication Key Generated Successfully.", typeof(Response<AuthenticationResponse>))]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [SwaggerResponse(StatusCodes.Status500InternalServerError, "Internal server error", typeof(Response<object>))]
        public async Task<IActionResult> AuthenticateAsync(AuthenticationRequest request)
        {
            // With [ApiController], an invalid model is normally rejected before the action runs.
            // This branch shapes the 400 only when that automatic response does not fire.
            if (!ModelState.IsValid)
            {
                // Field errors are flattened into one list. For example, two failing fields with
                // one error each give two strings in Errors.
                return BadRequest(new Response<AuthenticationResponse>() { StatusCode = StatusCodes.Status400BadRequest.ToString(), Message = "Invalid input data.", Errors = ModelState.Values.SelectMany(v => v.Errors.Select(e => e.ErrorMessage)).ToList() }); // Model validation failed
            }

            // Binding failures are handled above, so this only catches a body that bound to null.
            if (request == null)
            {
                return BadRequest("Invalid client request");
            }

            // The address is resolved before the credentials are checked. It is passed to the
            // account service as a string, so authentication is tied to the caller address as well
            // as the request body.
            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Validate User info by App Id, UserName and Password from the DB.
            var response = await _accountService.AuthenticateAsync(request, remoteIP.ToString());

            // BAD REQUEST Invalid Login Account
            if (response == null || !response.Succeeded)
            {
                // A failed login is returned as 400, not 401, and the body is whatever the service
                // returned.
                return BadRequest(response);
            }

            // Return Authentication Info To User
            return Ok(response);
        }

        /// <summary>
        /// Carries no [Authorize], so the refresh can be sent without presenting a bearer key. The
        /// new key is derived by the account service from the old key in the request and the caller
        /// address.
        /// </summary>
        [HttpPost("refresh-authKey")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> RefreshAuthenticationAsync(RefreshTokenRequest request)
        {
            if (request == null)
            {
                return BadRequest("Invalid client request");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Generate New Authentication Key from the old Authentication Key.
            var response = await _accountService.RefreshAuthenticationAsync(request, remoteIP.ToString());

            // BAD REQUEST Invalid Login Account
            if (response == null || !response.Succeeded)
            {
                return BadRequest(response);
            }

            // NEW AUTHENTICATION INFO
            return Ok(response);
        }


        [HttpGet("get-state-lists")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetStateListAsync()
        {
            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Validate & Get All State List from the DataExchange
            var response = await _iServiceManager.GetStateListAsync(remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        [HttpGet("get-lga-lists")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetAllLgaListByStateIdAsync(int stateId)
        {
            // A missing stateId binds to 0, and negative values are caught here too, so every
            // value up to 0 returns 400 before any address lookup.
            if (stateId <= 0)
            {
                return BadRequest("Request state Id cant be zero.");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Validate & Get All Lga List by StateId in the DataExchange
            var response = await _iServiceManager.GetAllLgaListByStateIdAsync(stateId, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        /// <summary>
        /// Same flow as GetAllLgaListByStateIdAsync, but it resolves the address directly from
        /// _customDbContext instead of through the private helper. The route carries no [Authorize]
        /// attribute of its own.
        /// </summary>
        [HttpGet("int/get-lga-lists-test-sample")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetAllLgaListByStateIdTestAsync(int stateId)
        {
            // Same rule as get-lga-lists: a missing or non-positive stateId is rejected.
            if (stateId <= 0)
            {
                return BadRequest("Request state Id can't be zero.");
            }

            var remoteIP = _customDbContext.GetRemoteIPAddress(_httpContextAccessor);

            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Get All Lga List by StateId in the DataExchange
            var response = await _iServiceManager.GetAllLgaListByStateIdAsync(stateId, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        [HttpGet("get-gender-lists")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetGenderListAsync()
        {
            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Validate & Get All Gender List from the DataExchange
            var response = await _iServiceManager.GetGenderListAsync(remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        [HttpGet("get-maritalStatus-lists")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetMaritalStatusListAsync()
        {
            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Validate & Get All MaritalStatus List from the DataExchange
            var response = await _iServiceManager.GetMaritalStatusListAsync(remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        [HttpGet("get-all-agencies-revenue")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetAllAgenciesRevenueAsync()
        {
            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Validate & Get All Agencies Revenue List from the DataExchange
            var response = await _iServiceManager.GetAllAgenciesRevenueAsync(remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }

        [HttpPost("get-payerId-corporate")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> CreateCorporatePayerAsync(CreateCorporatePayerRequest command)
        {
            if (command == null)
            {
                return BadRequest("Request cant be null.");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Create a new corporate payerId in the DataExchange
            var response = await _iServiceManager.CreateCorporatePayerAsync(command, remoteIP.ToString());

            // BAD REQUEST Failed Response
            if (response == null || !response.Succeeded)
            {
                return BadRequest(response);
            }

            return Ok(response);
        }


        [HttpPost("get-payerId-individual")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> CreateIndividualPayerAsync(CreateIndividualPayerRequest command)
        {
            if (command == null)
            {
                return BadRequest("Request cant be null.");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Create a new individual payerId in the DataExchange
            var response = await _iServiceManager.CreateIndividualPayerAsync(command, remoteIP.ToString());

            // BAD REQUEST Failed Response
            if (response == null || !response.Succeeded)
            {
                return BadRequest(response);
            }

            return Ok(response);
        }


        [HttpPost("get-payerId-others")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> CreateOthersPayerAsync(CreateOthersPayerRequest command)
        {
            if (command == null)
            {
                return BadRequest("Request cant be null.");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Create a new mda payerId in the DataExchange
            var response = await _iServiceManager.CreateOthersPayerAsync(command, remoteIP.ToString());

            // BAD REQUEST Failed Response
            if (response == null || !response.Succeeded)
            {
                return BadRequest(response);
            }

            return Ok(response);
        }

        [HttpGet("get-payerId-details")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetPayerIdDetailsAsync(string payerId)
        {
            // Null and empty are rejected. A whitespace-only payerId passes and is left to the
            // service.
            if (string.IsNullOrEmpty(payerId))
            {
                return BadRequest("Request cant be null.");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }
            var response = await _iServiceManager.GetPayerIdDetailsAsync(payerId, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        [HttpPost("get-invoiceNo")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> CreateInvoiceAndIssuePaymentCodeAsync(CreateInvoiceRequest request)
        {
            if (request == null)
            {
                return BadRequest("Request cant be null.");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // The platform lookup runs before the invoice is created, so a failed lookup or a
            // mismatched code never reaches CreateInvoiceRequestAsync. This call's result is
            // dereferenced without a null check, unlike the service results elsewhere in this
            // controller.
            var platformResult = await _iServiceManager.GetUserPlatformCodeAsync(remoteIP.ToString());
            if (!platformResult.Succeeded)
            {
                // A failed platform lookup returns 401 with the service's own message and
                // StatusCode "05". This keeps it apart from the "04" code used for a mismatch
                // below.
                return Unauthorized(new Response<object>
                {
                    Succeeded = false,
                    StatusCode = "05",
                    Message = platformResult.Message
                });
            }

            // The comparison is ordinal and ignores case, so "abc1" in the request matches "ABC1"
            // from the lookup. Any other difference, including extra spaces, is rejected.
            if (!string.Equals(request.PlatformCode, platformResult.PlatformCode, StringComparison.OrdinalIgnoreCase))
            {
                // The Errors entry is a collection initializer, so it calls Add on the list the
                // new Response already holds rather than assigning a new list.
                return BadRequest(new Response<object>
                {
                    Succeeded = false,
                    StatusCode = "04",
                    Message = "Invalid platform code",
                    Errors = { "PlatformCode does not match logged-in user platform" }
                });
            }

            // Creating an Invoice & Generate Payment Code in the DataExchange
            var response = await _iServiceManager.CreateInvoiceRequestAsync(request, remoteIP.ToString());

            // BAD REQUEST Failed Response
            if (response == null || !response.Succeeded)
            {
                return BadRequest(response);
            }

            return Ok(response);
        }


        [HttpGet("get-invoice-details")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetIssuedPaymentCodeAsync(string transactionId)
        {
            // Only null is rejected here. Any other value, including whitespace, goes to the
            // service.
            if (transactionId == null)
            {
                return BadRequest("Request cant be null.");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Get issued payment Code in the DataExchange
            var response = await _iServiceManager.GetIssuedPaymentCodeAsync(transactionId, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        [HttpPost("withdraw-invoice")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> WithDrawInvoiceAsync(WithDrawInvoiceRequest request)
        {
            if (request == null)
            {
                return BadRequest("Request cant be null.");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Cancel Created/Unpaid Invoice & Generated Payment Code in the DataExchange
            var response = await _iServiceManager.WithDrawInvoiceAsync(request, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        [HttpPost("validate-invoiceNo")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> ValidateInvoiceByPaymentCodeAsync(ValidateInvoiceRequest request)
        {
            if (request == null)
            {
                return BadRequest("Request cant be null.");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Validate & Get Getting Payment Info by PaymentCode in the DataExchange
            var response = await _iServiceManager.ValidateInvoiceByPaymentCodeAsync(request, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }



        /// <summary>
        /// The request is forwarded without a null check. Model binding and the service decide what
        /// an empty body means. A failed modification is reported as 404, not 400.
        /// </summary>
        [HttpPost("payment-modification")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [SwaggerResponse(StatusCodes.Status200OK, "Transaction received Successfully.", typeof(Response<CollectionReportOutput>))]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [SwaggerResponse(StatusCodes.Status500InternalServerError, "Internal server error", typeof(Response<object>))]
        public async Task<IActionResult> PaymentModificationAsync(ModifyPaymentRequestDto request)
        {
            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            var response = await _iServiceManager.PaymentModificationAsync(request, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        /// <summary>
        /// Takes no body: which payments are returned depends only on the bearer identity and the
        /// caller address passed to the service.
        /// </summary>
        [HttpPost("download-payments-batch")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> DownloadPaymentsBatchAsync()
        {
            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Download All Payments in the DataExchange
            var response = await _iServiceManager.DownloadPaymentBatchAsync(remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        /// <summary>
        /// Only SearchParameter from the request is passed to the service; other properties of
        /// SearchPaymentRequest are not read here.
        /// </summary>
        [HttpPost("search-payments")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> SearchPaymentsAsync(SearchPaymentRequest request)
        {
            if (request == null)
            {
                return BadRequest("Request cant be null.");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Search for Payments in the DataExchange
            var response = await _iServiceManager.SearchPaymentsAsync(request.SearchParameter, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        [HttpPost("get-all-invoice-details")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetAllInvoiceDetailsAsync(GetAllInvoiceDetailsRequest request)
        {
            if (request == null)
            {
                return BadRequest("Request cant be null.");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Get all invoice details associated with the payer's identification number in the DataExchange
            var response = await _iServiceManager.GetAllInvoiceDetailsAsync(request, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        [HttpPost("push-road-taxes-collection")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> PushRoadTaxesCollectionsProcessAsync(RoadTaxesRecordCollectionsRequest request)
        {
            if (request == null)
            {
                return BadRequest("Request cant be null.");
            }

            // Besides null or empty, the literal value "string" is rejected. That is the
            // placeholder Swagger UI puts into sample request bodies, so an unedited sample never
            // reaches the service.
            if (string.IsNullOrEmpty(request.TransactionRefNo) || request.TransactionRefNo == "string")
            {
                return BadRequest("Transaction Ref. No can't be null.");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Create and Push Road collection Records to the DataExchange
            var response = await _iServiceManager.PushRoadTaxesCollectionsAsync(request, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        /// <summary>
        /// Unlike the other actions, a success here returns only response.Data, not the whole
        /// Response wrapper. Callers of this route never see Succeeded or Message on a success. It
        /// is handled by ProcessPaymentNotificationTestAsync, not ProcessPaymentNotificationAsync.
        /// </summary>
        [HttpPost("int/payment-notification")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [SwaggerResponse(StatusCodes.Status200OK, "Transaction received Successfully.", typeof(Response<CollectionReportOutput>))]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [SwaggerResponse(StatusCodes.Status500InternalServerError, "Internal server error", typeof(Response<object>))]
        public async Task<IActionResult> ProcessPaymentsNotificationAsync(CollectionReportInput request)
        {
            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Add Payments Notification to the DataExchange
            var response = await _iServiceManager.ProcessPaymentNotificationTestAsync(request, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            // Return Processed Transaction Response To Agency
            return Ok(response.Data);
        }


        /// <summary>
        /// The request is forwarded without a null check. A failed validation is reported as 404,
        /// with the service response as the body.
        /// </summary>
        [HttpPost("validate-payment-restrictions")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [SwaggerResponse(StatusCodes.Status200OK, "Transaction received successfully. Kindly review status details.", typeof(Response<CollectionReportOutput>))]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [SwaggerResponse(StatusCodes.Status500InternalServerError, "Internal server error", typeof(Response<object>))]
        public async Task<IActionResult> ValidatePaymentRestrictionsAsync(CollectionValidationRequest request)
        {
            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            var response = await _iServiceManager.ValidatePaymentRestrictionsAsync(request, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            // Return Transaction status
            return Ok(response);
        }


        /// <summary>
        /// The size limit applies to this action only: 1073741824 bytes is 1024 × 1024 × 1024, that
        /// is 1 GiB. It lifts the server's default body limit so large notification batches can be
        /// accepted.
        /// </summary>
        [HttpPost("payment-notification")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [SwaggerResponse(StatusCodes.Status200OK, "Transaction received successfully. Kindly review status details.", typeof(Response<CollectionReportOutput>))]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [SwaggerResponse(StatusCodes.Status500InternalServerError, "Internal server error", typeof(Response<object>))]
        [RequestSizeLimit(1073741824)]
        public async Task<IActionResult> ProcessPaymentNotificationAsync(NotificationRequest request)
        {
            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Add Payments Notification to the DataExchange
            var response = await _iServiceManager.ProcessPaymentNotificationAsync(request, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            // Return Processed Transaction Response To Agency
            return Ok(response);
        }


        [HttpPost("payment-notification-test-sample")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [SwaggerResponse(StatusCodes.Status200OK, "Transaction received Successfully.", typeof(Response<CollectionReportOutput>))]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [SwaggerResponse(StatusCodes.Status500InternalServerError, "Internal server error", typeof(Response<object>))]
        public async Task<IActionResult> ProcessPaymentNotificationAESKeyTestAsync(CollectionReportInput request)
        {
            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Add Payments Notification to the DataExchange
            var response = await _iServiceManager.ProcessPaymentNotificationAESKeyTestAsync(request, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            // Return Processed Transaction Response To Agency
            return Ok(response);
        }



        /// <summary>
        /// renew binds from the query string, and a missing value binds to false. Per the existing
        /// comment, false retrieves the current key and true renews it.
        /// </summary>
        [HttpGet("get-secret-key")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [SwaggerResponse(StatusCodes.Status200OK, "Transaction retrieve Successfully.", typeof(Response<ApplicationEncryptionKeyResponse>))]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [SwaggerResponse(StatusCodes.Status404NotFound, "Transaction not found.", typeof(Response<ApplicationEncryptionKeyResponse>))]
        [SwaggerResponse(StatusCodes.Status500InternalServerError, "Internal server error", typeof(Response<object>))]
        public async Task<IActionResult> RenewSecretKeyAsync(bool renew)
        {
            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client: Missing Required ForwardedHeaders.");
            }

            // Get or Renew the Secret Key in the DataExchange
            var response = await _iServiceManager.RenewSecretKeyAsync(renew, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        [HttpPost("create-vehicle-ownership-record")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> CreateVehicleOwnershipAsync([FromBody] List<VehicleOwnershipRequest> request)
        {
            if (request == null)
            {
                return BadRequest("Request cant be null.");
            }

            // The cap is on the number of records, not on bytes: 100 records pass and 101 are
            // rejected. An empty list passes both checks and goes to the service.
            if (request.Count > 100)
            {
                return BadRequest($"Too many records {request.Count} in the request.");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Creation of a New Vehicle Ownership Record
            var response = await _iServiceManager.CreateVehicleOwnershipAsync(request, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        [HttpPost("download-payments-record")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> DownloadAllPaymentsAsync([FromBody] DownloadPaymentsRequest request)
        {
            if (request == null)
            {
                return BadRequest("Request cant be null.");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Download All Payments from the DataExchange
            var response = await _iServiceManager.GetCollectionReportDownloadAsync(request, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            // Return Download Payment To Agency
            return Ok(response);
        }



        ////////////////////////////////
        /// Added to Test Agency System
        ////////////////////////////////

        [HttpGet("int/get-lists")]
        [ApiKey]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetListAsync()
        {
            // Guarded by the [ApiKey] filter, not a bearer key. It returns the same state list as
            // get-state-lists through the same service call.
            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Validate & Get All State List from the DataExchange
            var response = await _iServiceManager.GetStateListAsync(remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        [HttpPost("int/initialize-payment")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> PostToPaymentProviderAsync(InitializePayment request)
        {
            if (request == null)
            {
                return BadRequest("Request cant be null.");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Initialize Payment with the Payment Provider
            var response = await _iServiceManager.PostToPaymentProviderAsync(request, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        [HttpPost("int/initialize-payments")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> PostToPaymentsProviderAsync(InitializePayments request)
        {
            if (request == null)
            {
                return BadRequest("Request cant be null.");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Initialize Payments with the Payment Provider
            var response = await _iServiceManager.PostToPaymentsProviderAsync(request, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        [HttpPost("int/initialize-payment-response")]
        [Authorize(AuthenticationSchemes = "Bearer")] // Authenticated User can use this endpoint
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> PostPaymentProviderResponseAsync(InitializePaymentResponse request)
        {
            if (request == null)
            {
                return BadRequest("Request cant be null.");
            }

            var remoteIP = GetRemoteIPAddress(_httpContextAccessor);

            // Check whether the Nginx server modify the actual client ipaddress inside header.RemoteIPAddress otherwise throw error and return badrequest
            if (remoteIP is null)
            {
                return BadRequest("Unauthorized Client : Missing Required ForwardedHeaders.");
            }

            // Process the Payment Provider Response (Testing Purpose)
            var response = await _iServiceManager.PostPaymentProviderResponseAsync(request, remoteIP.ToString());

            // NOT FOUND Failed Response
            if (response == null || !response.Succeeded)
            {
                return NotFound(response);
            }

            return Ok(response);
        }


        /// <summary>
        /// This action is guarded by the [AutheticationProcess] filter, not a bearer key, and it
        /// never resolves the caller address. The caller is identified only by the three headers
        /// read below and the check that follows.
        /// </summary>
        [HttpPost("int/get-receipts-details")]
        [AutheticationProcess] // External parties can consume this endpoint
        public async Task<IActionResult> GetReceiptsDetailsAsync(GetReceiptsDetailsRequest request)
        {
            // The null check runs before the headers are read, so an empty body is rejected
            // without a credential lookup.
            if (request == null)
            {
                return BadRequest("Request cant be null.");
            }

            // Get the headers (Merchant code, secret key, Access key from the header)
            HttpContext.Request.Headers.TryGetValue("MerchantCode", out StringValues merchantCodeValues);
            // A missing header leaves the StringValues empty, so FirstOrDefault returns null. The
            // "!" only silences the compiler warning, so null can still reach
            // ValidateCredentialsAsync for any absent header.
            string headerMerchantCode = merchantCodeValues.FirstOrDefault()!;
            HttpContext.Request.Headers.TryGetValue("SecretKey", out StringValues secretKeyValues);
            string headerSecretKey = secretKeyValues.FirstOrDefault()!;
            HttpContext.Request.Headers.TryGetValue("AccessKey", out StringValues accessKeyValues);
            // Header names are matched without regard to case by ASP.NET Core, so "accesskey" is
            // read the same as "AccessKey".
            string headerAccessKey = accessKeyValues.FirstOrDefault()!;

            // Perform validation by calling the ValidateCredentialsAsync Method from _iServiceManager
            var result = await _iServiceManager.ValidateCredentialsAsync(headerMerchantCode, headerSecretKey, headerAccessKey);

            // If the result of the validation is not succeeded, return Unauthorized response
            if (!result.Succeeded)
            {
                return Unauthorized(result);
            }

            // The Message of a successful credential check is passed on as the second argument.
            // Changing what ValidateCredentialsAsync puts in Message on success changes the input
            // to the receipt lookup.
            var response = await _iServiceManager.GetReceiptsDetailsRequestAsync(request, result.Message);

            // Check if the response is null or not succeeded, return BadRequest response
            if (response == null || !response.Succeeded)
            {
                return BadRequest(response);
            }

            // Return success response with the data
            return Ok(response);
        }



        /// <summary>
        /// Every action calls this before its service call, and a null result ends the request with
        /// a 400. The address is never parsed from headers here; it comes only from
        /// _customDbContext, so that is the single place to change how the caller address is found.
        /// </summary>
        private IPAddress GetRemoteIPAddress(IHttpContextAccessor context)
        {
            var remoteIPAddress = _customDbContext.GetRemoteIPAddress(context);

            return remoteIPAddress;
        }

        private async Task<Response<List<ClientCredentials>>> UserAccessDetail(string ipAddress)
        {
            var result = await _customDbContext.UserAccessDetails(ipAddress);

            return result;
        }
    }
}
