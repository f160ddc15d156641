/*
 * Redeems a coupon code through a Refit-generated REST client, running the call under the policy
 * set supplied for vouchers while a loading indicator is shown. The session supplies the user and
 * device tokens sent with each request, and the indicator is hidden on every exit path.
 */
using System;
using System.Threading.Tasks;
using BasicApp.Connectivity;
using BasicApp.Database;
using BasicApp.Policies;
using BasicApp.Policies.Exceptions;
using BasicApp.Session;
using BasicApp.UI.Services;
using BasicApp.Voucher.Models;
using Polly;
using Refit;
namespace BasicApp.Voucher.Services
{
    /// <summary>
    /// Redeem hands every failure, including no connection, on to its caller, which tells the user.
    /// </summary>
    public class CouponService : ICouponService
    {
        private readonly ICouponAPI _couponAPI;
        private readonly ISessionManager _sessionManager;
        private readonly IConnectivityService _connectivityService;
        private readonly IPolicyWrapper<Models.Voucher> _voucherPolicies;
        private readonly IUIServices _uiServices;
        private readonly IBaseRepository<Event> _eventRepository;
        private readonly IBaseRepository<Models.Voucher> _voucherRepository;

        public CouponService(
            ISessionManager sessionManager,
            IConnectivityService connectivityService,
            IPolicyWrapper<Models.Voucher> voucherPolicies,
            IUIServices uiServices,
            IBaseRepository<Event> eventRepository,
            IBaseRepository<Models.Voucher> voucherRepository,
            IBaseRepository<TokenOffset> tokenOffsetRepository)
        {
            // The client is built here rather than injected, and its HTTP setup comes from
            // Helper.APIClient with the token offset repository.
            _couponAPI = RestService.For<ICouponAPI>(Helper.APIClient(tokenOffsetRepository, 10));
            _sessionManager = sessionManager;
            _voucherPolicies = voucherPolicies;
            _uiServices = uiServices;
            _eventRepository = eventRepository;
            _connectivityService = connectivityService;
            _voucherRepository = voucherRepository;
        }

        public async Task<Models.Voucher> Redeem(string CouponCode)
        {
            try
            {
                _uiServices.ShowLoading("Processando, aguarde...");
                // The connectivity check sits inside the policy delegate, so it runs on every
                // execution the policies make, and those policies see NoInternetException like any
                // API failure.
                var voucher = await _voucherPolicies.GetPolicies().ExecuteAsync(async () =>
                {
                    if (!_connectivityService.IsConnected())
                        throw new NoInternetException();
                    return await _couponAPI.Redeem(CouponCode, _sessionManager.GetUserToken(), Helper.AppVersion, _sessionManager.GetDeviceToken());
                });

                return voucher;
            }
            catch (Exception)
            {
                // A bare throw keeps the original stack trace, and the finally block still hides
                // the indicator.
                throw;
            }
            finally
            {
                _uiServices.HideLoading();
            }

        }
    }
}
