/*
 * A voucher as the server sends it and as the local table stores it, linked to its event by
 * EventId. Each Is… flag compares Status with one fixed string, case-sensitively, and each
 * …TextDate is null when its date is. QrCode and RefreshDate are not stored; they are screen state
 * that is set on each refresh.
 */
using System;
using Prism.Mvvm;
using SQLite;
using Xamarin.Forms;

namespace BasicApp.Voucher.Models
{
    public class Voucher : BindableBase
    {
        /// <summary>
        /// Day/month/year with 24-hour time, the same format the event list uses.
        /// </summary>
        const string DateFormat = "dd/MM/yyyy HH:mm";

        [PrimaryKey]
        public int Id { get; set; }

        public int EventId { get; set; }

        // ACTIVE, PENDING, EXPIRED, USED, CANCELLED or EXCHANGED, as the server sends it.
        public string Status { get; set; }

        public DateTime? ActivationDate { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public DateTime? UsedDate { get; set; }

        public DateTime? CancelledDate { get; set; }

        public DateTime? ExchangedDate { get; set; }

        public string Gate { get; set; }

        // The TOTP secret that the QR code's code is computed from.
        public string Secret { get; set; }

        public string Description1 { get; set; }

        public string Description2 { get; set; }

        public string Description3 { get; set; }

        public string ClientNameOwner { get; set; }

        public string ClientCPFOwner { get; set; }

        /// <summary>
        /// The comparison is exact: a lower-case "active" gives false.
        /// </summary>
        public bool IsVoucherActive => Status == "ACTIVE";

        public bool IsVoucherPendingActivation => Status == "PENDING";

        public bool IsVoucherExpired => Status == "EXPIRED";

        public bool IsVoucherUsed => Status == "USED";

        public bool IsVoucherCancelled => Status == "CANCELLED";

        public bool IsVoucherExchanged => Status == "EXCHANGED";

        public string VoucherPendingActivationTextDate => ActivationDate?.ToString(DateFormat);

        public string VoucherExpiredTextDate => ExpirationDate?.ToString(DateFormat);

        public string VoucherUsedTextDate => UsedDate?.ToString(DateFormat);

        public string VoucherCancelledTextDate => CancelledDate?.ToString(DateFormat);

        public string VoucherExchangedTextDate => ExchangedDate?.ToString(DateFormat);

        /// <summary>
        /// Only QrCode and RefreshDate raise change notifications, so a changed status reaches the
        /// screen only when the whole voucher is replaced, as a pushed one is.
        /// </summary>
        private ImageSource _qrCode;
        [Ignore]
        public ImageSource QrCode
        {
            get => _qrCode;
            set => SetProperty(ref _qrCode, value);
        }

        private string _refreshDate;
        [Ignore]
        public string RefreshDate
        {
            get => _refreshDate;
            set => SetProperty(ref _refreshDate, value);
        }
    }
}
