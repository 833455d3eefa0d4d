/*
 * Defines the shapes for listing assessments and for payment search results. AssessmentsListDto
 * wraps a list of AssessmentsListData rows behind a success flag, a message and an errors field.
 * PaymentSearchResultDto is a flat record of one payment with its revenue, agency, bank, reversal
 * and assessment details. The types hold no logic and only carry values between serialization and
 * callers.
 */
namespace RevenueDataExchange.WebApi.Model
{
    /// <summary>
    /// One assessment row. Arrears, TotalAmount, AmountPaid and AssessmentBalance are strings, so
    /// any arithmetic on them needs parsing first. AssessmentAmount is an object and holds whatever
    /// value the JSON carries.
    /// </summary>
    public class AssessmentsListData
    {
        public string AssessmentRefNo { get; set; }
        public string PaymentCode { get; set; }
        public string TransactionId { get; set; }
        public string ItemPaymentCode { get; set; }
        public string ItemTransactionId { get; set; }
        public string PayerName { get; set; }
        public string Telephone { get; set; }
        public string Address { get; set; }
        public object AssessmentAmount { get; set; }
        public string Arrears { get; set; }
        public string TotalAmount { get; set; }
        public string AmountPaid { get; set; }
        public string AssessmentBalance { get; set; }
        public string Narration { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        /// <summary>
        /// DateCreated is a non-nullable DateTime, so a row without it keeps DateTime's default
        /// value. The audit, approval and reversal fields are objects and may be null.
        /// </summary>
        public DateTime DateCreated { get; set; }
        public object CreatedBy { get; set; }
        public object CreatedDate { get; set; }
        public object ApprovedBy { get; set; }
        public object DateApproved { get; set; }
        /// <summary>
        /// Null means the reversal state was not given, which is not the same as false.
        /// </summary>
        public Nullable<bool> IsReversed { get; set; }
        public object Reversedby { get; set; }
        public object DateReversed { get; set; }
        public string AgentUtin { get; set; }
        public string TaxYear { get; set; }
        public object PreviousYearAssessmentRefNo { get; set; }
        public string Status { get; set; }
    }

    /// <summary>
    /// Data has no initializer, so it is null unless set; check Succeeded and Data before
    /// iterating.
    /// </summary>
    public class AssessmentsListDto
    {
        public bool Succeeded { get; set; }
        public string Message { get; set; }
        public object Errors { get; set; }
        public List<AssessmentsListData> Data { get; set; }
    }

    /// <summary>
    /// Amounts here are decimals and dates are DateTime values, unlike the string amounts in
    /// AssessmentsListData. Only IsReversed and ReversedDate are nullable, so reversal state is
    /// unknown rather than false when absent.
    /// </summary>
    public class PaymentSearchResultDto
    {
        public string PaymentRefNumber { get; set; }
        public DateTime PaymentDate { get; set; }
        public decimal Amount { get; set; }
        public string PayerName { get; set; }
        public string PayerID { get; set; }
        public string PayerAddress { get; set; }
        public string DepositSlipNumber { get; set; }
        public string TelephoneNumber { get; set; }
        public string PaymentMethodCode { get; set; }
        public string PaymentValueStatusCode { get; set; }
        public string ValueStatus { get; set; }
        public DateTime ValueDate { get; set; }
        public string ReceiptNo { get; set; }
        public DateTime ReceiptDate { get; set; }
        public string RevenueCode { get; set; }
        public string RevenueName { get; set; }
        public string AgencyCode { get; set; }
        public string AgencyName { get; set; }
        public string BankName { get; set; }
        public string BranchName { get; set; }
        public string ChequeNumber { get; set; }
        public string ChequeBankName { get; set; }
        public string PostedBy { get; set; }
        public Nullable<bool> IsReversed { get; set; }
        public Nullable<DateTime> ReversedDate { get; set; }
        public string ReversalId { get; set; }
        public string PaymentPeriod { get; set; }
        public string ReversalReason { get; set; }
        public decimal TotalAmount { get; set; }
        public string Narration { get; set; }
        public string Platformcode { get; set; }
        public decimal AmountPaid { get; set; }
        public string TaxYear { get; set; }
        public string ItemPaymentCode { get; set; }
        public decimal AssessmentBalance { get; set; }
        public string AgencyPayerId { get; set; }
        public string TaxId { get; set; }
        public string AssessmentRef { get; set; }
        public string PaymentCode { get; set; }
        public string AssessmentNo { get; set; }
    }
}
