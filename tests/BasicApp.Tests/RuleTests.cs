/*
 * Checks single rules of the app: the voucher status flags and date texts, which exceptions the
 * request policy retries, and the clock offset taken from a response Date header. Only the
 * carousel indicator test needs the started phone.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BasicApp.Database;
using BasicApp.Policies;
using BasicApp.Policies.Exceptions;
using BasicApp.UI.Controls;
using BasicApp.Voucher.Models;
using BasicApp.Voucher.Services;
using HeadlessDevice;
using Refit;
using Xamarin.Forms;
using Xunit;

namespace BasicApp.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own empty data folder
        /// for BaseRepository.
        /// </summary>
        public RuleTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", System.IO.Directory.CreateTempSubdirectory().FullName);

        [Fact]
        public void EachStatusShowsOnlyItsPanelWithItsDate()
        {
            var date = new DateTime(2027, 1, 2, 3, 4, 0);
            var voucher = new Voucher.Models.Voucher { ActivationDate = date, ExpirationDate = date, UsedDate = date, CancelledDate = date, ExchangedDate = date };
            // ACTIVE has no date property, so its entry returns the expected string and only its
            // flag is checked.
            var panels = new (string Status, Func<bool> Shown, Func<string> Date)[]
            {
                ("ACTIVE", () => voucher.IsVoucherActive, () => "02/01/2027 03:04"),
                ("PENDING", () => voucher.IsVoucherPendingActivation, () => voucher.VoucherPendingActivationTextDate),
                ("EXPIRED", () => voucher.IsVoucherExpired, () => voucher.VoucherExpiredTextDate),
                ("USED", () => voucher.IsVoucherUsed, () => voucher.VoucherUsedTextDate),
                ("CANCELLED", () => voucher.IsVoucherCancelled, () => voucher.VoucherCancelledTextDate),
                ("EXCHANGED", () => voucher.IsVoucherExchanged, () => voucher.VoucherExchangedTextDate),
            };
            foreach (var panel in panels)
            {
                voucher.Status = panel.Status;
                // Setting one status must turn on exactly its own panel flag and no other.
                Assert.Equal(new[] { panel.Status }, panels.Where(p => p.Shown()).Select(p => p.Status));
                Assert.Equal("02/01/2027 03:04", panel.Date());
            }
        }

        [Fact]
        public async Task PolicyRetriesFailedRequestsOnly()
        {
            Environment.SetEnvironmentVariable("BASICAPP_API_URL", "http://localhost:1/api/");
            // The client points at localhost port 1, so the real GetEvents call below fails and
            // supplies the ApiRequestException that is fed to the policy.
            var events = RestService.For<IEventAPI>(Helper.APIClient(new BaseRepository<TokenOffset>(), 10));
            foreach (var (error, tries) in new (Exception, int)[]
            {
                (new NoInternetException(), 4),
                (await Assert.ThrowsAsync<ApiRequestException>(() => events.GetEvents(Guid.Empty, "", Guid.Empty)), 4),
                (new InvalidOperationException(), 1),
            })
            {
                var calls = 0;
                // Every attempt throws the same error: network and API errors are tried four
                // times, a first try plus three retries, while any other exception is tried once.
                await Assert.ThrowsAnyAsync<Exception>(() => new PolicyWrapper<object>().GetPolicies().ExecuteAsync(() =>
                {
                    calls++;
                    throw error;
                }));
                Assert.Equal(tries, calls);
            }
        }

        [Fact]
        public async Task ResponseDateHeaderStoresTheServerClockOffset()
        {
            var repository = new BaseRepository<TokenOffset>();
            // TokenOffsetHandler wraps a handler that answers without any network, so only the
            // Date header sets the stored offset.
            var client = new HttpClient(new TokenOffsetHandler(repository) { InnerHandler = new ServerAnHourAhead() });
            await client.GetAsync("http://server/");
            // Exactly one row must hold about 3600 seconds; the range allows for time passing
            // between setting the header and the handler reading its clock.
            Assert.InRange(Assert.Single(await repository.GetAllAsync()).Offset.TotalSeconds, 3598, 3601);
        }

        [Fact]
        public async Task IndicatorShowsTheSelectedImageAtThePosition()
        {
            await using var backend = await TestPhone.Start();
            Phone.Invoke(() =>
            {
                var indicator = new CarouselViewIndicator { SelectedIndicator = "on.png", UnselectedIndicator = "off.png", ItemsSource = new[] { 1, 2, 3 } };
                // Position is zero-based, so with three items position 1 marks only the second
                // image as selected.
                indicator.Position = 1;
                Assert.Equal(new[] { "off.png", "on.png", "off.png" }, indicator.Children.Select(c => ((FileImageSource)((Image)c).Source).File));
            });
        }

        class ServerAnHourAhead : HttpMessageHandler
        {
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var response = new HttpResponseMessage();
                response.Headers.Date = DateTimeOffset.UtcNow.AddHours(1);
                return Task.FromResult(response);
            }
        }
    }
}
