/*
 * Relative endpoint paths for a payer registration, payment collection, payment and invoice API
 * are held as named strings, so request code can refer to a route by name rather than repeat the
 * literal. Most routes are complete paths. Some end in a query key and "=", and those need a value
 * appended to form the final address.
 */
namespace RevenueDataExchange.WebApi.Constants
{
    public static class AppConstants
    {
        /// <summary>
        /// Unlike the other entries, this value has no leading slash and no "/api" prefix.
        /// </summary>
        public const string GetAuthorizationKeyMethod = "get-authKey";
        public const string CreateCorporatePayerMethod = "/api/v1/PayerRegistration/get-payerId-corporate";
        public const string CreateIndividualPayerMethod = "/api/v1/PayerRegistration/get-payerId-individual";
        public const string CreateOthersPayerMethod = "/api/v1/PayerRegistration/get-payerId-others";
        /// <summary>
        /// Ends in "?payerId=", so the payer id must be appended, e.g. a payer id "P1" gives
        /// ".../get-payerId-details?payerId=P1".
        /// </summary>
        public const string GetPayerIdDetailsMethod = "/api/v1/PayerRegistration/get-payerId-details?payerId=";
        public const string GetStateListsMethod = "/api/v1/PayerRegistration/get-state-lists";
        /// <summary>
        /// The state id taken from the state list route is appended after "stateId=".
        /// </summary>
        public const string GetAllLgaListByStateIdMethod = "/api/v1/PayerRegistration/get-lga-lists?stateId=";
        public const string GetGenderListMethod = "/api/v1/PayerRegistration/get-gender-lists";
        public const string GetMaritalStatusListMethod = "/api/v1/PayerRegistration/get-maritalStatus-lists";
        public const string GetReceiptDetailsMethod = "/api/v1/PaymentCollections/get-receipts-details";
        public const string PushRoadTaxesCollectionsMethod = "/api/v1/PaymentCollections/road-taxes-collection";
        public const string GetAllAgenciesRevenueMethod = "/api/v1/PaymentCollections/get-all-agencies-revenue";
        public const string DownloadPaymentCollectionsMethod = "/api/v1/PaymentCollections/download-payments";

        public const string CreateVehicleProofOfOwnershipMethod = "/api/v1/PaymentCollections/create-vehicle-ownership";

        public const string NotifyPaymentsFromExternalProviders = "/api/v1/PaymentCollections/payment-notification";
        public const string ValidatePaymentRestrictionForExternalProviders = "/api/v1/PaymentCollections/validate-payment-restrictions";
        public const string ModifyPayment = "/api/v1/PaymentCollections/modify-payment";

        /// <summary>
        /// These two routes sit under "/api/Payments" with no version segment, unlike the "/api/v1"
        /// groups.
        /// </summary>
        public const string InitializePaymentMethod = "/api/Payments/Initialize";
        public const string VerifyPaymentPaymentMethod = "/api/Payments/VerifyPayment";

        /// <summary>
        /// From here down the values are static fields rather than const, so they are read at run
        /// time and are not copied into calling assemblies at compile time.
        /// </summary>
        public static string  CreateInvoiceMethod = "/api/v1/Invoice/getInvoiceNo";
        /// <summary>
        /// The transaction id is appended after "transactionId=".
        /// </summary>
        public static string GetInvoiceDetailsMethod = "/api/v1/Invoice/getInvoiceDetails?transactionId=";
        public static string WithDrawInvoiceMethod = "/api/v1/Invoice/withDrawInvoice";
        public static string ValidateInvoiceNoMethod = "/api/v1/Invoice/validateInvoiceNo";
        /// <summary>
        /// Ends in a bare "?", so the caller supplies the whole query string, keys included.
        /// </summary>
        public static string GetAllInvoiceDetailsMethod = "/api/v1/Invoice/getAllInvoiceDetails?";
        public static string GetAllInvoiceDetailMethod = "/api/v1/Invoice/getAllInvoiceDetail?";

        public static string DownloadPaymentBatchMethod = "/api/v1/Invoice/download-payment-batch";
        public static string SearchPaymentRecordMethod = "/api/v1/Invoice/search-payment-Record";
    }
}
