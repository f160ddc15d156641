/*
 * Declares the Refit redeem call, an empty-route POST with the coupon code as body.
 */
using System;
using System.Threading.Tasks;
using BasicApp.Voucher.Models;
using Refit;

namespace BasicApp.Voucher.Services
{
    public interface ICouponAPI
    {
        [Post("")]
        Task<Models.Voucher> Redeem([Body]string CouponCode, Guid userToken, string appVersion, Guid deviceToken);
    }
}
