/*
 * Contract for the service's business operations: invoices and payment codes, payer records,
 * lookups of states, LGAs, genders, marital statuses and agency revenue, payment initialisation,
 * notifications and searches, vehicle ownership, and secret key renewal. Most methods take the
 * caller's IP address and return their result inside a Response wrapper.
 */
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using RevenueDataExchange.WebApi.Constants;
using RevenueDataExchange.WebApi.Dtos;
using RevenueDataExchange.WebApi.Entities;
using RevenueDataExchange.WebApi.Helpers;
using RevenueDataExchange.WebApi.Helpers.Encryptions;
using RevenueDataExchange.WebApi.Interface.Encryptions;
using RevenueDataExchange.WebApi.Model;
using RevenueDataExchange.WebApi.Model.Responses;
using RevenueDataExchange.WebApi.TokenGenerations;

namespace RevenueDataExchange.WebApi.Interface
{
    public interface IServiceManager
    {
        /// <summary>
        /// Returns a CreateInvoiceResponse, the same type GetIssuedPaymentCodeAsync returns for a
        /// transaction ID.
        /// </summary>
        Task<Response<CreateInvoiceResponse>> CreateInvoiceRequestAsync(CreateInvoiceRequest request, string ipAddress);

        Task<Response<CreateInvoiceResponse>> GetIssuedPaymentCodeAsync(string transactionId, string ipAddress);

        Task<Response<PayerInfo>> GetPayerIdDetailsAsync(string payerId, string ipAddress);

        Task<Response<List<StatesData>>> GetStateListAsync(string ipAddress);

        /// <summary>
        /// Of the list lookups, the only one filtered by a parameter, an integer state ID.
        /// </summary>
        Task<Response<List<LgasData>>> GetAllLgaListByStateIdAsync(int stateId, string ipAddress);

        Task<Response<List<GenderData>>> GetGenderListAsync(string ipAddress);

        Task<Response<List<CollectionAgenciesRevenueData>>> GetAllAgenciesRevenueAsync(string ipAddress);

        Task<Response<List<MaritalStatusData>>> GetMaritalStatusListAsync(string ipAddress);

        /// <summary>
        /// Takes three credential strings and no IP address.
        /// </summary>
        Task<Response<MessageClass>> ValidateCredentialsAsync(string merchantCode, string secretKey, string accessKey);

        Task<Response<string>> WithDrawInvoiceAsync(WithDrawInvoiceRequest request, string ipAddress);

        Task<Response<string>> CreateCorporatePayerAsync(CreateCorporatePayerRequest request, string ipAddress);

        Task<Response<string>> CreateIndividualPayerAsync(CreateIndividualPayerRequest request, string ipAddress);

        Task<Response<string>> CreateOthersPayerAsync(CreateOthersPayerRequest request, string ipAddress);

        Task<Response<ValidateInvoiceResponse>> ValidateInvoiceByPaymentCodeAsync(ValidateInvoiceRequest request, string ipAddress);

        /// <summary>
        /// Takes a service URL path in place of the caller's IP address.
        /// </summary>
        Task<Response<GetReceiptsDetailsResponse>> GetReceiptsDetailsRequestAsync(GetReceiptsDetailsRequest request, string serviceUrlPath);

        Task<Response<string>> PushRoadTaxesCollectionsAsync(RoadTaxesRecordCollectionsRequest request, string ipAddress);

        /// <summary>
        /// Overloaded by name: this form takes the filters as separate strings and wraps a list,
        /// while the next takes a request object and returns one unwrapped AssessmentsListDto.
        /// </summary>
        Task<Response<List<AssessmentsListDto>>> GetAllInvoiceDetailsAsync(string merchantCode, string platformCode, string startDate, string endDate, string ipAddress);

        Task<AssessmentsListDto> GetAllInvoiceDetailsAsync(GetAllInvoiceDetailsRequest request, string ipAddress);

        /// <summary>
        /// The singular and plural forms differ only in request type, InitializePayment versus
        /// InitializePayments, and both return a TransactionResponse.
        /// </summary>
        Task<Response<TransactionResponse>> PostToPaymentProviderAsync(InitializePayment request, string ipAddress);

        Task<Response<CollectionReportOutput>> ProcessPaymentNotificationAsync(NotificationRequest request, string ipAddress);

        Task<Response<CollectionReportOutput>> ValidatePaymentRestrictionsAsync(CollectionValidationRequest request, string ipAddress);

        /// <summary>
        /// Takes a CollectionReportInput rather than the NotificationRequest that
        /// ProcessPaymentNotificationAsync takes; the AES-key variant further down takes the same
        /// input but returns a NotificationRequest.
        /// </summary>
        Task<Response<CollectionReportOutput>> ProcessPaymentNotificationTestAsync(CollectionReportInput request, string ipAddress);

        Task<Response<TransactionResponse>> PostToPaymentsProviderAsync(InitializePayments request, string ipAddress);

        Task<Response<string>> PostPaymentProviderResponseAsync(InitializePaymentResponse request, string ipAddress);

        Task<Response<DownloadPaymentsResponse>> GetCollectionReportDownloadAsync(DownloadPaymentsRequest request, string ipAddress);
        Task<Response<List<CreateVehicleOwnershipResponse>>> CreateVehicleOwnershipAsync(List<VehicleOwnershipRequest> request, string ipAddress);
        /// <summary>
        /// The renew flag is passed with the IP address, and this is the only member here that also
        /// accepts a cancellation token.
        /// </summary>
        Task<Response<ApplicationEncryptionKeyResponse>> RenewSecretKeyAsync(bool renew, string ipAddress, CancellationToken cancellationToken = default);
        Task<Response<NotificationRequest>> ProcessPaymentNotificationAESKeyTestAsync(CollectionReportInput request, string ipAddress);
        Task<Response<List<PaymentSearchResultDto>>> DownloadPaymentBatchAsync(string ipAddress);
        Task<Response<List<PaymentSearchResultDto>>> SearchPaymentsAsync(string searchParameter, string ipAddress);
        /// <summary>
        /// Returns a UserPlatformResult directly, not inside a Response wrapper.
        /// </summary>
        Task<UserPlatformResult> GetUserPlatformCodeAsync(string ipAddress);
        Task<Response<string>> PaymentModificationAsync(ModifyPaymentRequestDto request, string ipAddress);
    }

}
