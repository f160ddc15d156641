/*
 * Redeems a coupon code and returns the resulting voucher.
 */
using System.Threading.Tasks;

namespace BasicApp.Voucher.Services
{
    public interface ICouponService
    {
        Task<Models.Voucher> Redeem(string CouponCode);
    }
}
