/*
 * Backs a coupon redemption page. The bound CouponCode is sent to the coupon service by
 * RedeemCouponCommand. When a voucher comes back, a success alert is shown and the page navigates
 * back; when the call throws, a try-again alert is shown instead. IsActive is set to false while
 * the request runs and set back to true afterwards.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using BasicApp.UI.Services;
using BasicApp.Voucher.Models;
using BasicApp.Voucher.Services;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace BasicApp.Voucher.ViewModels
{
    public class RedeemCouponViewModel : BaseViewModel
    {
        private readonly ICouponService _couponService;
        private readonly IPageDialogService _pageDialogService;


        private IEnumerable<Event> _events;
        public IEnumerable<Event> Events
        {
            get => _events;
            private set
            {
                if (Equals(_events, value))
                    return;
                _events = value;
                RaisePropertyChanged();
            }
        }

        private ICommand _redeemCouponCommand;
        public ICommand RedeemCouponCommand
        {
            get => _redeemCouponCommand;
            private set
            {
                if (Equals(_redeemCouponCommand, value))
                    return;
                _redeemCouponCommand = value;
                RaisePropertyChanged();
            }
        }

        private string _couponCode;
        public string CouponCode
        {
            get => _couponCode;
            set
            {
                // An ordinal comparison, so only a real change in the code raises a notification,
                // and two nulls count as equal.
                if (string.Equals(_couponCode, value))
                    return;
                _couponCode = value;
                RaisePropertyChanged();
            }
        }

        public RedeemCouponViewModel(ICouponService couponService, INavigationService navigationService, IUIServices uiServices, IPageDialogService pageDialogService) : base(uiServices, navigationService)
        {
            _couponService = couponService;
            _pageDialogService = pageDialogService;

            // DelegateCommand does not await the lambda's task, so RedeemCoupon must catch its own
            // errors.
            RedeemCouponCommand = new DelegateCommand(async () => await RedeemCoupon());
        }

        private async Task RedeemCoupon()
        {
            // Each path below that completes sets IsActive back to true, including the early
            // return and the catch.
            IsActive = false;

            try
            {
                var voucher = await _couponService.Redeem(CouponCode);

                // A null voucher ends the call with no alert and leaves the page open.
                if(voucher == null)
                {
                    IsActive = true;
                    return;
                }

                await uiServices.GetPageDialogService().DisplayAlertAsync("Sucesso!", "Resgate efetuado com sucesso. Seu voucher já está disponível no menu \"Eventos\"", "OK");

                // Runs only after the success alert's task completes. Execution then falls through
                // past the try, which re-enables IsActive.
                GoBackCommand.Execute(null);
            }
            catch (System.Exception)
            {
                await uiServices.GetPageDialogService().DisplayAlertAsync("Atenção!", "Ocorreu um erro ao processar o seu voucher, tente novamente mais tarde", "OK");
            }

            IsActive = true;
        }
    }
}
