using Prism.Events;
using VoucherModel = BasicApp.Voucher.Models.Voucher;

namespace BasicApp.UI.PubSubEvents
{
    public class VoucherEventArgs
    {
        public VoucherEventArgs(VoucherModel voucher) => Voucher = voucher;

        public VoucherModel Voucher { get; }
    }

    // A push changed the voucher.
    public class RefreshVoucherPushEvent : PubSubEvent<VoucherEventArgs> { }

    // The voucher's QR code is due for a new code.
    public class QrCodeRefreshEvent : PubSubEvent<VoucherEventArgs> { }
}
