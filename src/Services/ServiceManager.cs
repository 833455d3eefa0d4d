/*
 * Forwards revenue, payer, invoice and payment operations to the DataExchange. Most public methods
 * pass ForwardAsync a lambda: ForwardAsync finds the caller's access row by IP address through
 * ICustomDbContext, gets an internal token when the row needs one, runs the lambda with the row
 * and token, and turns a refusal, a null reply or any exception into an unsuccessful Response. The
 * lambdas build each URL from the row's ServiceUrl plus an AppConstants path. Local state lives in
 * AppDbContext: the credentials that ValidateCredentialsAsync checks, and the payment log that
 * InitializeAsync writes and PostPaymentProviderResponseAsync updates.
 */
using System.Globalization;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using RevenueDataExchange.WebApi.ApiNegotiator;
using RevenueDataExchange.WebApi.Constants;
using RevenueDataExchange.WebApi.Contexts;
using RevenueDataExchange.WebApi.Dtos;
using RevenueDataExchange.WebApi.Entities;
using RevenueDataExchange.WebApi.Helpers;
using RevenueDataExchange.WebApi.Interface;
using RevenueDataExchange.WebApi.Interface.Encryptions;
using RevenueDataExchange.WebApi.Model;
using RevenueDataExchange.WebApi.Model.Responses;

namespace RevenueDataExchange.WebApi.Services
{
    /// <summary>
    /// Checks the caller's access by IP address, then calls the DataExchange at the caller's
    /// ServiceUrl. Every failure comes back as an unsuccessful Response with its message.
    /// </summary>
    public class ServiceManager : IServiceManager
    {
        /// <summary>
        /// Entity Framework context used for the Authentications and ExternalPaymentLogs tables.
        /// </summary>
        private readonly AppDbContext _context;
        /// <summary>
        /// Supplies UserAccessDetails, the per-IP access lookup that ForwardAsync and
        /// GetUserPlatformCodeAsync rely on.
        /// </summary>
        private readonly ICustomDbContext _customDbContext;
        /// <summary>
        /// Used only by ForwardAsync, to get the internal communication token.
        /// </summary>
        private readonly IAccountService _accountService;
        private readonly IGenericHttpClientHandlerService _httpClient;
        /// <summary>
        /// Reads and rotates ApplicationEncryptionKey rows per external API code.
        /// </summary>
        private readonly IApplicationEncryptionKey _iApplicationEncryptionKey;
        /// <summary>
        /// Unwraps stored AES values with RSA and runs AES over payment notifications; Program
        /// resolves it to the same RsaEncryptionHelper instance that backs IRsaEncryptionHelper.
        /// </summary>
        private readonly IRsaAesEncryptionHelper _iRsaAesEncryptionHelper;
        private readonly IMapper _mapper;

        public ServiceManager(AppDbContext context, ICustomDbContext customDbContext, IAccountService accountService,
            IGenericHttpClientHandlerService httpClient, IApplicationEncryptionKey iApplicationEncryptionKey,
            IRsaAesEncryptionHelper iRsaAesEncryptionHelper, IMapper mapper)
        {
            _context = context;
            _customDbContext = customDbContext;
            _accountService = accountService;
            _httpClient = httpClient;
            _iApplicationEncryptionKey = iApplicationEncryptionKey;
            _iRsaAesEncryptionHelper = iRsaAesEncryptionHelper;
            _mapper = mapper;
        }

        public Task<Response<List<StatesData>>> GetStateListAsync(string ipAddress)
        {
            return ForwardAsync(ipAddress, async (client, token) =>
            {
                var result = await _httpClient.GetAsync<StateDto>(client.ServiceUrl + AppConstants.GetStateListsMethod, token);
                // AutoMapper converts Data with the StateData to StatesData map, and a null Data
                // becomes an empty list, which is AutoMapper's default for collections.
                return new Response<List<StatesData>>(_mapper.Map<List<StatesData>>(result.Data), enums.Successful);
            });
        }

        public Task<Response<List<LgasData>>> GetAllLgaListByStateIdAsync(int stateId, string ipAddress)
        {
            return ForwardAsync(ipAddress, async (client, token) =>
            {
                // stateId is appended directly to the path constant with no separator added here,
                // so for stateId 5 the URL is ServiceUrl + the constant + "5".
                var result = await _httpClient.GetAsync<LgaDto>(client.ServiceUrl + AppConstants.GetAllLgaListByStateIdMethod + stateId, token);
                return new Response<List<LgasData>>(_mapper.Map<List<LgasData>>(result.Data), enums.Successful);
            });
        }

        public Task<Response<List<GenderData>>> GetGenderListAsync(string ipAddress)
        {
            return ForwardAsync(ipAddress, async (client, token) =>
            {
                var result = await _httpClient.GetAsync<GenderDto>(client.ServiceUrl + AppConstants.GetGenderListMethod, token);
                // These lists need no mapping, and a null Data is swapped for an empty list so
                // that a successful reply never carries null data.
                return new Response<List<GenderData>>(result.Data ?? new List<GenderData>(), enums.Successful);
            });
        }

        public Task<Response<List<MaritalStatusData>>> GetMaritalStatusListAsync(string ipAddress)
        {
            return ForwardAsync(ipAddress, async (client, token) =>
            {
                var result = await _httpClient.GetAsync<MaritalStatusDto>(client.ServiceUrl + AppConstants.GetMaritalStatusListMethod, token);
                return new Response<List<MaritalStatusData>>(result.Data ?? new List<MaritalStatusData>(), enums.Successful);
            });
        }

        public Task<Response<List<CollectionAgenciesRevenueData>>> GetAllAgenciesRevenueAsync(string ipAddress)
        {
            return ForwardAsync(ipAddress, async (client, token) =>
            {
                var result = await _httpClient.GetAsync<CollectionAgenciesRevenueDto>(client.ServiceUrl + AppConstants.GetAllAgenciesRevenueMethod, token);
                return new Response<List<CollectionAgenciesRevenueData>>(result.Data ?? new List<CollectionAgenciesRevenueData>(), enums.Successful);
            });
        }

        public Task<Response<string>> CreateCorporatePayerAsync(CreateCorporatePayerRequest request, string ipAddress)
        {
            // Payer creation posts the request unchanged and returns the DataExchange's own
            // Response<string> envelope, whether it reports success or refusal.
            return PostAsync<CreateCorporatePayerRequest, string>(ipAddress, AppConstants.CreateCorporatePayerMethod, request);
        }

        public Task<Response<string>> CreateIndividualPayerAsync(CreateIndividualPayerRequest request, string ipAddress)
        {
            return PostAsync<CreateIndividualPayerRequest, string>(ipAddress, AppConstants.CreateIndividualPayerMethod, request);
        }

        public Task<Response<string>> CreateOthersPayerAsync(CreateOthersPayerRequest request, string ipAddress)
        {
            return PostAsync<CreateOthersPayerRequest, string>(ipAddress, AppConstants.CreateOthersPayerMethod, request);
        }

        public Task<Response<PayerInfo>> GetPayerIdDetailsAsync(string payerId, string ipAddress)
        {
            // The id is escaped before it goes into the path, so AB/12 becomes AB%2F12 and cannot
            // add a path segment.
            return GetAsync<PayerInfo>(ipAddress, AppConstants.GetPayerIdDetailsMethod + Uri.EscapeDataString(payerId));
        }

        public Task<Response<CreateInvoiceResponse>> CreateInvoiceRequestAsync(CreateInvoiceRequest request, string ipAddress)
        {
            return PostAsync<CreateInvoiceRequest, CreateInvoiceResponse>(ipAddress, AppConstants.CreateInvoiceMethod, request);
        }

        public Task<Response<CreateInvoiceResponse>> GetIssuedPaymentCodeAsync(string transactionId, string ipAddress)
        {
            // Looks up an already issued invoice by its transaction id, which is escaped like the
            // payer id.
            return GetAsync<CreateInvoiceResponse>(ipAddress, AppConstants.GetInvoiceDetailsMethod + Uri.EscapeDataString(transactionId));
        }

        public Task<Response<string>> WithDrawInvoiceAsync(WithDrawInvoiceRequest request, string ipAddress)
        {
            return PostAsync<WithDrawInvoiceRequest, string>(ipAddress, AppConstants.WithDrawInvoiceMethod, request);
        }

        public Task<Response<ValidateInvoiceResponse>> ValidateInvoiceByPaymentCodeAsync(ValidateInvoiceRequest request, string ipAddress)
        {
            return PostAsync<ValidateInvoiceRequest, ValidateInvoiceResponse>(ipAddress, AppConstants.ValidateInvoiceNoMethod, request);
        }

        /// <summary>
        /// The date strings are forwarded in whatever format the caller sent; they are only
        /// escaped.
        /// </summary>
        public Task<Response<List<AssessmentsListDto>>> GetAllInvoiceDetailsAsync(string merchantCode, string platformCode, string startDate, string endDate, string ipAddress)
        {
            return ForwardAsync(ipAddress, async (client, token) =>
            {
                var result = await _httpClient.GetAsync<AssessmentsListDto>(client.ServiceUrl + AppConstants.GetAllInvoiceDetailMethod
                    + InvoiceQuery(merchantCode, platformCode, startDate, endDate), token);

                // The single DTO carries its own Succeeded flag: a success is wrapped as a
                // one-item list, and a refusal keeps only its Message.
                return result.Succeeded
                    ? new Response<List<AssessmentsListDto>>(new List<AssessmentsListDto> { result }, enums.Successful)
                    : new Response<List<AssessmentsListDto>>(result.Message);
            });
        }

        /// <summary>
        /// Returns the bare DTO instead of a Response, so a failure before or during the call is
        /// reported through the DTO's own Succeeded and Message.
        /// </summary>
        public async Task<AssessmentsListDto> GetAllInvoiceDetailsAsync(GetAllInvoiceDetailsRequest request, string ipAddress)
        {
            var response = await ForwardAsync(ipAddress, async (client, token) =>
            {
                // Dates are formatted as yyyy-MM-dd before escaping, and this overload uses a
                // different path constant from the string overload.
                var result = await _httpClient.GetAsync<AssessmentsListDto>(client.ServiceUrl + AppConstants.GetAllInvoiceDetailsMethod
                    + InvoiceQuery(request.MerchantCode, request.PlatFormCode, request.StartDate.ToString("yyyy-MM-dd"), request.EndDate.ToString("yyyy-MM-dd")), token);

                return new Response<AssessmentsListDto>(result, enums.Successful);
            });

            // When ForwardAsync fails, Data is null, so its message is moved into a new DTO with
            // Succeeded set to false.
            return response.Data ?? new AssessmentsListDto { Succeeded = false, Message = response.Message! };
        }

        public Task<Response<CollectionReportOutput>> ProcessPaymentNotificationTestAsync(CollectionReportInput request, string ipAddress)
        {
            return ForwardAsync(ipAddress, (client, token) =>
            {
                // Overwrites the caller's values with the request IP and the access row's
                // PlatFormCode, so whatever the client sent in these two fields never reaches the
                // DataExchange.
                request.ClientIpAddress = ipAddress;
                request.ColProviderCode = client.PlatFormCode;
                // The DataExchange's Response<CollectionReportOutput> is returned directly,
                // without rewrapping.
                return _httpClient.PostAsync<CollectionReportInput, Response<CollectionReportOutput>>(client.ServiceUrl + AppConstants.NotifyPaymentsFromExternalProviders, request, token);
            });
        }

        public Task<Response<CollectionReportOutput>> ValidatePaymentRestrictionsAsync(CollectionValidationRequest request, string ipAddress)
        {
            return ForwardAsync(ipAddress, (client, token) =>
            {
                // Fills in the same two fields as ProcessPaymentNotificationTestAsync before
                // posting to the restriction-validation path.
                request.ClientIpAddress = ipAddress;
                request.ColProviderCode = client.PlatFormCode;
                return _httpClient.PostAsync<CollectionValidationRequest, Response<CollectionReportOutput>>(client.ServiceUrl + AppConstants.ValidatePaymentRestrictionForExternalProviders, request, token);
            });
        }

        public Task<Response<string>> PaymentModificationAsync(ModifyPaymentRequestDto request, string ipAddress)
        {
            return PostAsync<ModifyPaymentRequestDto, string>(ipAddress, AppConstants.ModifyPayment, request);
        }

        public Task<Response<List<PaymentSearchResultDto>>> DownloadPaymentBatchAsync(string ipAddress)
        {
            // The caller supplies no input; the body carries only the access row's PlatFormCode.
            return ForwardAsync(ipAddress, (client, token) =>
                _httpClient.PostAsync<DownloadPaymentRequest, Response<List<PaymentSearchResultDto>>>(client.ServiceUrl + AppConstants.DownloadPaymentBatchMethod,
                    new DownloadPaymentRequest { PlatFormCode = client.PlatFormCode! }, token));
        }

        public Task<Response<List<PaymentSearchResultDto>>> SearchPaymentsAsync(string searchParameter, string ipAddress)
        {
            // Wraps the search text in a SearchPaymentRequest body.
            return PostAsync<SearchPaymentRequest, List<PaymentSearchResultDto>>(ipAddress, AppConstants.SearchPaymentRecordMethod, new SearchPaymentRequest { SearchParameter = searchParameter });
        }

        public Task<Response<DownloadPaymentsResponse>> GetCollectionReportDownloadAsync(DownloadPaymentsRequest request, string ipAddress)
        {
            return PostAsync<DownloadPaymentsRequest, DownloadPaymentsResponse>(ipAddress, AppConstants.DownloadPaymentCollectionsMethod, request);
        }

        public Task<Response<string>> PushRoadTaxesCollectionsAsync(RoadTaxesRecordCollectionsRequest request, string ipAddress)
        {
            return PostAsync<RoadTaxesRecordCollectionsRequest, string>(ipAddress, AppConstants.PushRoadTaxesCollectionsMethod, request);
        }

        public Task<Response<List<CreateVehicleOwnershipResponse>>> CreateVehicleOwnershipAsync(List<VehicleOwnershipRequest> request, string ipAddress)
        {
            // The whole list is posted in a single call, and the reply is a list of results that
            // each carry a ReferenceNo.
            return PostAsync<List<VehicleOwnershipRequest>, List<CreateVehicleOwnershipResponse>>(ipAddress, AppConstants.CreateVehicleProofOfOwnershipMethod, request);
        }

        /// <summary>
        /// Checks the three credential headers against the Authentications table. It does not go
        /// through ForwardAsync, so the caller's IP address plays no part here.
        /// </summary>
        public async Task<Response<MessageClass>> ValidateCredentialsAsync(string merchantCode, string secretKey, string accessKey)
        {
            // The Include chain loads the grants and their endpoints in the same query, so the
            // Select below can read ServiceUrl in memory. SecretKey and MerchantCode are matched
            // in SQL, and the access key is checked afterwards against the BCrypt hash.
            var authentication = await _context.Authentications
                .Include(a => a.ApplicationAccesses).ThenInclude(a => a.EndPointName)
                .FirstOrDefaultAsync(a => a.IsActive && a.SecretKey == secretKey && a.Merchant.MerchantCode == merchantCode);

            // An unknown merchant, a wrong secret key, an inactive row and a wrong access key all
            // get the same message.
            if (authentication is null || !EncryptionHelper.CheckPassword(accessKey, authentication.PasswordHash))
                return new Response<MessageClass>("Invalid MerchantCode, SecretKey or AccessKey.");

            // The first non-empty ServiceUrl in the loaded grants is returned, so when several
            // endpoints are granted, only one URL comes back.
            var serviceUrl = authentication.ApplicationAccesses.Select(a => a.EndPointName.ServiceUrl).FirstOrDefault(url => !string.IsNullOrEmpty(url));

            if (serviceUrl is null)
                return new Response<MessageClass>($"No Endpoint Was Granted To [{authentication.UserName}].");

            // The URL appears twice in the reply: once in Data.Message and once in Message.
            return new Response<MessageClass>(new MessageClass { Message = serviceUrl }, enums.Successful) { Message = serviceUrl };
        }

        /// <summary>
        /// Skips the access lookup and the token: the caller passes the base URL, and because
        /// authToken keeps its empty default, the post carries no Authorization header.
        /// </summary>
        public async Task<Response<GetReceiptsDetailsResponse>> GetReceiptsDetailsRequestAsync(GetReceiptsDetailsRequest request, string serviceUrlPath)
        {
            try
            {
                return await _httpClient.PostAsync<GetReceiptsDetailsRequest, Response<GetReceiptsDetailsResponse>>(serviceUrlPath + AppConstants.GetReceiptDetailsMethod, request);
            }
            catch (Exception ex)
            {
                // Any exception, including the HttpRequestException raised for a reply without
                // JSON, comes back as an unsuccessful Response carrying its message.
                return new Response<GetReceiptsDetailsResponse>(ex.Message);
            }
        }

        public Task<Response<ApplicationEncryptionKeyResponse>> RenewSecretKeyAsync(bool renew, string ipAddress, CancellationToken cancellationToken = default)
        {
            return ForwardAsync(ipAddress, async (client, token) =>
            {
                var code = client.ExternalApiCode ?? string.Empty;
                var name = client.ExternalApiName ?? string.Empty;
                var key = await _iApplicationEncryptionKey.GetActiveEncryptionKey(code, cancellationToken);

                // There are three cases. With no active key, a full RSA and AES set is created.
                // With an active key and renew set, PublicKey, PrivateKey and Version are kept and
                // a new AES key and IV are requested. With an active key and renew not set,
                // nothing changes.
                if (key is null)
                    await _iApplicationEncryptionKey.DoPrivatePublicKeyRotation(code, name, string.Empty);
                else if (renew)
                    await _iApplicationEncryptionKey.UpdateAesKeyIVForRotation(code, name, key.PublicKey, key.PrivateKey, key.Version);

                // The key is read again so the reply shows what the rotation stored; if there is
                // still none, the creation is reported as failed.
                key = await _iApplicationEncryptionKey.GetActiveEncryptionKey(code, cancellationToken);
                if (key is null)
                    return new Response<ApplicationEncryptionKeyResponse>($"Secret Key For [{code}] Could Not Be Created.");

                // AESKey and AESIv are sent still wrapped with RSA, and the caller opens them with
                // the PrivateKey sent alongside.
                return new Response<ApplicationEncryptionKeyResponse>(new ApplicationEncryptionKeyResponse
                {
                    EncryptedAesKey = key.AESKey,
                    EncryptedAesIv = key.AESIv,
                    PrivateKey = key.PrivateKey,
                    Version = key.Version,
                    ExpiresAt = key.ExpiresAt
                }, enums.Successful) { Message = "Secret Key Retrieved Successfully." };
            });
        }

        public Task<Response<NotificationRequest>> ProcessPaymentNotificationAESKeyTestAsync(CollectionReportInput request, string ipAddress)
        {
            // Produces the encrypted form that ProcessPaymentNotificationAsync expects: the
            // request is serialized with System.Text.Json default options, which keep PascalCase
            // names, and then AES-encrypted with the caller's unwrapped key and IV.
            return ForwardAsync(ipAddress, async (client, token) =>
            {
                var (aesKey, aesIv) = await GetAesKeyAsync(client);
                var encrypted = _iRsaAesEncryptionHelper.EncryptWithAes(System.Text.Json.JsonSerializer.Serialize(request), aesKey, aesIv);

                return new Response<NotificationRequest>(new NotificationRequest { MerchantCode = request.MerchantCode, EncryptedData = encrypted }, enums.Successful);
            });
        }

        public async Task<Response<CollectionReportOutput>> ProcessPaymentNotificationAsync(NotificationRequest request, string ipAddress)
        {
            // Decryption runs inside its own ForwardAsync so that a missing key or a decryption
            // error becomes a Response; ProcessPaymentNotificationTestAsync then runs a second
            // access lookup and the actual post.
            var decrypted = await ForwardAsync(ipAddress, async (client, token) =>
            {
                var (aesKey, aesIv) = await GetAesKeyAsync(client);
                var plainText = _iRsaAesEncryptionHelper.DecryptWithAes(request.EncryptedData, aesKey, aesIv);
                // Web defaults read property names without regard to case, so both the PascalCase
                // output of ProcessPaymentNotificationAESKeyTestAsync and camelCase JSON
                // deserialize.
                var input = System.Text.Json.JsonSerializer.Deserialize<CollectionReportInput>(plainText, new System.Text.Json.JsonSerializerOptions(System.Text.Json.JsonSerializerDefaults.Web));

                return new Response<CollectionReportInput>(input!, enums.Successful);
            });

            // The message keeps the cause, for example the missing-key error from GetAesKeyAsync
            // or a CryptographicException caused by a wrong key or IV.
            if (!decrypted.Succeeded)
                return new Response<CollectionReportOutput>($"Payment Notification Could Not Be Read With The Caller's Secret Key: {decrypted.Message}");

            return await ProcessPaymentNotificationTestAsync(decrypted.Data!, ipAddress);
        }

        public Task<Response<TransactionResponse>> PostToPaymentProviderAsync(InitializePayment request, string ipAddress)
        {
            // Builds a single metadata item. PaymentCode fills both revenue_item_reference and
            // invoice_no, and Amount becomes a double in the metadata while InitializeAsync sends
            // the decimal amount as text.
            var details = new PostPaymentMetadataDetails
            {
                amount = (double)request.Amount,
                agency_code = new AgencyCode { agency_code = request.AgencyCode, display_name = request.AgencyName },
                agency_name = request.AgencyName,
                revenue_code = request.RevenueCode,
                revenue_name = request.RevenueName,
                payment_reference = request.TransactionId,
                revenue_item_reference = request.PaymentCode,
                invoice_no = request.PaymentCode
            };

            return InitializeAsync(ipAddress, request.Amount, request.TransactionId, request.Email, request.Currency, request.Callbackurl, new List<PostPaymentMetadataDetails> { details });
        }

        public Task<Response<TransactionResponse>> PostToPaymentsProviderAsync(InitializePayments request, string ipAddress)
        {
            // Builds one metadata item per payment line, each sharing the request's agency,
            // TransactionId and PaymentCode as invoice_no; a null paymentDetails gives an empty
            // metadata list.
            var details = (request.paymentDetails ?? new List<InitializePaymentsDetails>()).Select(item => new PostPaymentMetadataDetails
            {
                amount = item.ItemAmount,
                agency_code = new AgencyCode { agency_code = request.AgencyCode, display_name = request.AgencyName },
                agency_name = request.AgencyName,
                revenue_code = item.RevenueCode,
                revenue_name = item.RevenueName,
                payment_reference = request.TransactionId,
                revenue_item_reference = item.ItemPaymentCode,
                invoice_no = request.PaymentCode
            }).ToList();

            // TotalAmount is sent exactly as the caller gave it and is not summed from the items,
            // so for items of 100 and 50 the caller sends 150.
            return InitializeAsync(ipAddress, request.TotalAmount, request.TransactionId, request.Email, request.Currency, request.Callbackurl, details);
        }

        public Task<Response<string>> PostPaymentProviderResponseAsync(InitializePaymentResponse request, string ipAddress)
        {
            return ForwardAsync(ipAddress, async (client, token) =>
            {
                // InitializeAsync adds a log row on every call, so retries can leave several rows
                // with the same TransactionId; ordering by Id descending picks the newest.
                var log = await _context.ExternalPaymentLogs.OrderByDescending(l => l.Id).FirstOrDefaultAsync(l => l.TransactionId == request.TransactionId);

                if (log is null)
                    return new Response<string>($"Transaction [{request.TransactionId}] Was Not Found.");

                log.VerifyResponse = request.JsonResponse;
                log.VerifyResponseCode = request.ResponseCode;
                log.ModifiedBy = client.UserName;
                log.ModifiedOn = DateTime.UtcNow;
                // The row came from a tracked query, so setting its properties is enough for
                // SaveChangesAsync to write the update.
                await _context.SaveChangesAsync();

                // The (status, data) constructor puts TransactionId into Data; putting the string
                // first would choose the message constructor.
                return new Response<string>(enums.Successful, request.TransactionId) { Message = "Payment Response Recorded Successfully." };
            });
        }

        public async Task<UserPlatformResult> GetUserPlatformCodeAsync(string ipAddress)
        {
            // Applies the same first-row rule as ForwardAsync but has no try/catch, so an
            // exception from the lookup reaches the caller.
            var access = await _customDbContext.UserAccessDetails(ipAddress);

            // A refusal or an empty row list returns the lookup's message with no platform code.
            if (!access.Succeeded || access.Data is not { Count: > 0 })
                return new UserPlatformResult { Succeeded = false, Message = access.Message };

            return new UserPlatformResult { Succeeded = true, PlatformCode = access.Data.First().PlatFormCode };
        }

        private Task<Response<TransactionResponse>> InitializeAsync(string ipAddress, decimal amount, string transactionId, string? email, string currency,
            string callbackUrl, List<PostPaymentMetadataDetails> details)
        {
            // Shared by both payment initializers: it posts the PostPayment, logs the request and
            // the reply, and then maps the reply into a TransactionResponse.
            return ForwardAsync(ipAddress, async (client, token) =>
            {
                // The amount uses the invariant culture, so 1500.5m is sent as 1500.5 whatever the
                // server's culture; each metadata value is itself a JSON string inside the body.
                var payment = new PostPayment
                {
                    amount = amount.ToString(CultureInfo.InvariantCulture),
                    transactionid = transactionId,
                    email = email,
                    currency = currency,
                    callbackurl = callbackUrl,
                    metadata = details.Select(d => new PostPaymentMetadata { value = JsonConvert.SerializeObject(d) }).ToList()
                };

                var result = await _httpClient.PostAsync<PostPayment, Response<InitializePaymentsResponseData>>(client.ServiceUrl + AppConstants.InitializePaymentMethod, payment, token);

                // The log is written before the success check, so refused initializations are
                // logged too; an exception from the post skips the log, and ForwardAsync returns
                // its message.
                _context.ExternalPaymentLogs.Add(_mapper.Map<ExternalPaymentLog>(new ExternalPaymentLogDto
                {
                    SentRequest = JsonConvert.SerializeObject(payment),
                    TransactionId = transactionId,
                    InitializeResponse = JsonConvert.SerializeObject(result),
                    InitializeResponseCode = result.StatusCode!,
                    CreatedBy = client.UserName!
                }));
                await _context.SaveChangesAsync();

                // A successful envelope that has no Data still counts as a failure.
                if (!result.Succeeded || result.Data is null)
                    return new Response<TransactionResponse>(result.Message ?? "Payment Could Not Be Initialized.");

                return new Response<TransactionResponse>(new TransactionResponse
                {
                    TransactionId = transactionId,
                    PaymentUrl = result.Data.paymentUrl,
                    AccessCode = result.Data.accessCode
                }, enums.Successful) { Message = result.Message };
            });
        }

        private async Task<(string Key, string Iv)> GetAesKeyAsync(ClientCredentials client)
        {
            // A null ExternalApiCode is looked up as an empty code. When no active key exists, the
            // KeyNotFoundException message becomes the reply through ForwardAsync.
            var key = await _iApplicationEncryptionKey.GetActiveEncryptionKey(client.ExternalApiCode ?? string.Empty)
                ?? throw new KeyNotFoundException($"No Active Secret Key For [{client.ExternalApiCode}]; Call get-secret-key First.");

            // Both values are RSA-decrypted with the stored private key and become the AES key and
            // IV for this call.
            return (_iRsaAesEncryptionHelper.DecryptWithRsa(key.AESKey, key.PrivateKey), _iRsaAesEncryptionHelper.DecryptWithRsa(key.AESIv, key.PrivateKey));
        }

        private static string InvoiceQuery(string merchantCode, string platformCode, string startDate, string endDate)
        {
            // Each value is escaped, so merchantCode A&B is sent as A%26B and cannot start a new
            // parameter. No ? or leading & is added here; the string is appended directly after
            // the path constant.
            return $"merchantCode={Uri.EscapeDataString(merchantCode)}&platformCode={Uri.EscapeDataString(platformCode)}"
                + $"&startDate={Uri.EscapeDataString(startDate)}&endDate={Uri.EscapeDataString(endDate)}";
        }

        private Task<Response<T>> GetAsync<T>(string ipAddress, string path)
        {
            // Generic forms for calls whose reply is already the DataExchange's Response<T>
            // envelope, which is returned unchanged.
            return ForwardAsync(ipAddress, (client, token) => _httpClient.GetAsync<Response<T>>(client.ServiceUrl + path, token));
        }

        private Task<Response<TR>> PostAsync<T, TR>(string ipAddress, string path, T request)
        {
            return ForwardAsync(ipAddress, (client, token) => _httpClient.PostAsync<T, Response<TR>>(client.ServiceUrl + path, request, token));
        }

        /// <summary>
        /// Runs a call for the caller's row (the first that UserAccessDetails returns), with the
        /// internal token where the row requires one.
        /// </summary>
        private async Task<Response<T>> ForwardAsync<T>(string ipAddress, Func<ClientCredentials, string, Task<Response<T>>> call)
        {
            try
            {
                // The lookup is keyed by the request IP; a refusal or an empty row list stops here
                // with the lookup's message.
                var access = await _customDbContext.UserAccessDetails(ipAddress);

                if (!access.Succeeded || access.Data is not { Count: > 0 })
                    return new Response<T>(access.Message ?? "API Access Refused.");

                var client = access.Data.First();
                // When the row needs no internal token, the empty string makes
                // GenericHttpClientHandlerService leave out the Authorization header.
                var token = client.InternalTokenRequired
                    ? _accountService.GetInternalCommunicationToken(client.UserName ?? string.Empty, client.ExternalApiName ?? string.Empty, client.InternalCommunicationToken ?? string.Empty)
                    : string.Empty;

                // A lambda that yields a null Response, for example from a JSON null body, becomes
                // an explicit failure.
                return await call(client, token) ?? new Response<T>("The DataExchange Gave No Answer.");
            }
            catch (Exception ex)
            {
                // Any exception from the lookup, the token, the HTTP call, decryption or the
                // database is returned as an unsuccessful Response carrying only ex.Message, and
                // nothing is rethrown.
                return new Response<T>(ex.Message);
            }
        }
    }
}
