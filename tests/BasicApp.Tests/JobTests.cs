using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BasicApp.Database;
using BasicApp.Voucher.Models;
using BasicApp.Voucher.ViewModels;
using HeadlessDevice;
using SkiaSharp;
using Xamarin.Forms;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using static BasicApp.Tests.TestPhone;

namespace BasicApp.Tests
{
    public class JobTests
    {
        [Fact]
        public async Task MainMenuTilesOpenCouponsAndEvents()
        {
            await using var backend = await Start();
            await Run("tap CUPONS", "Resgate de Cupom");
            // Restarts the app on the same backend and data folder, so EVENTOS is tapped after a
            // fresh launch rather than from the coupon screen.
            Phone.Start();
            await Run("tap EVENTOS", "Eventos");
        }

        [Fact]
        public async Task SideMenuShowsTheUserUntilLogout()
        {
            await using var backend = await Start();
            var menu = await WaitFor("Versão " + Helper.AppVersion);
            // The name, the labels, the CPF and the e-mail must appear as consecutive lines of the
            // screen text, in this order.
            Assert.Contains(string.Join(Environment.NewLine, "Maria Silva", "Cpf:", "123.456.789-09", "E-mail:", "maria.silva@example.com"), menu);

            Phone.Run("tap Sair");
            await Shows(screen => !screen.Contains("Maria Silva"), "no user");
            Phone.Run("tap EVENTOS");
            // After logout, the events request carries Guid.Empty as its user token, and the
            // server's line for it must end by naming no user.
            Assert.EndsWith("user: unknown", await Printed("GET /api/events?userToken=" + Guid.Empty));
            await Shows(screen => screen.Contains("Nenhum evento disponível") && !screen.Contains("Carregando"), "no events");
        }

        [Fact]
        public async Task RedeemedCouponShowsUnderItsEvent()
        {
            await using var backend = await Start();
            await Run("tap CUPONS", "Resgate de Cupom");
            // Typing 26 letters shows only the first 20, upper-cased, so the entry caps its length
            // and changes the case.
            await Run("type abcdefghijklmnopqrstuvwxyz", "[ABCDEFGHIJKLMNOPQRST]");
            // The opening bracket right before VERAO2027 shows that a second type replaces the
            // entry text instead of appending to it.
            await Run("type verao2027", "[VERAO2027]");
            await Run("tap Resgatar Cupom", "alert: Sucesso!");
            await WaitFor("Menu Principal");

            await Run("tap EVENTOS", "Loja Centro");
            await Run("tap Festival de Verão", "Cortesia");
        }

        [Fact]
        public async Task FailedRedemptionKeepsTheCouponScreen()
        {
            await using var backend = await Start();
            await Run("tap CUPONS", "Resgate de Cupom");
            foreach (var code in new[] { "NAOEXISTE", "", "VERAO2027" })
            {
                // The first two codes fail with the server running; the valid code fails only
                // because the backend is stopped just before it.
                if (code == "VERAO2027")
                    await backend.StopAsync();
                Phone.Run("type " + code);
                Phone.Run("tap Resgatar Cupom");
                var screen = await Shows(s => s.Contains("alert: Atenção! | Ocorreu um erro") && s.Contains("(Resgatar Cupom)"), "the error");
                // The screen must still start with the coupon title, so each failure leaves the
                // coupon page open.
                Assert.StartsWith("Resgate de Cupom", screen);
            }
        }

        [Fact]
        public async Task EventListKeepsStoredEventsWhenTheServerFails()
        {
            await using var backend = await Start();
            Assert.DoesNotContain("Nenhum evento disponível", await Run("tap EVENTOS", "Loja Praia"));
            await backend.StopAsync();

            // With the server stopped, a restarted app must fall back to the events stored by the
            // first load once its refresh ends.
            Phone.Start();
            Phone.Run("tap EVENTOS");
            await WaitFor("Carregando eventos");
            var screen = await Shows(s => !s.Contains("Carregando"), "the end of the refresh");
            Assert.Contains("Festival de Verão", screen);
            Assert.Contains("Loja Praia", screen);
        }

        [Fact]
        public async Task ActiveVoucherShowsTheTotpOfItsSecretAtTheServersTime()
        {
            await using var backend = await Start();
            await Run("tap EVENTOS", "Loja Centro");
            // Stores a server clock offset of two hours before the event opens, so the QR code
            // must be computed at device time plus two hours.
            await new BaseRepository<TokenOffset>().ReplaceAllAsync(new[] { new TokenOffset { Offset = TimeSpan.FromHours(2) } });
            Phone.Run("tap Festival de Verão");

            // Polls on the UI thread until the view model of the current detail page holds an
            // active voucher whose QR code has been made.
            var voucher = await Until(() => Phone.InvokeFunc(() =>
                (((NavigationPage)((FlyoutPage)Application.Current.MainPage).Detail).CurrentPage.BindingContext as EventVoucherListViewModel)
                ?.Event.Vouchers.FirstOrDefault(v => v.IsVoucherActive && v.QrCode != null)), "a QR code");
            using var jpeg = await ((StreamImageSource)voucher.QrCode).Stream(CancellationToken.None);
            using var bitmap = SKBitmap.Decode(jpeg);
            // Hands the raw pixel bytes of the decoded JPEG to ZXing as BGRA32, so the QR reader
            // can turn the image back into text.
            var pixels = new RGBLuminanceSource(bitmap.Bytes, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
            var code = new QRCodeReader().decode(new BinaryBitmap(new HybridBinarizer(pixels))).Text;

            var totp = new OtpNet.Totp(Encoding.UTF8.GetBytes(voucher.Secret));
            var serverTime = DateTime.UtcNow.AddHours(2);
            // Accepts the code for the server time now or five seconds earlier, which covers a
            // TOTP time step that ended between drawing the code and this check.
            Assert.Contains(code, new[] { totp.ComputeTotp(serverTime), totp.ComputeTotp(serverTime.AddSeconds(-5)) });
        }

        [Fact]
        public async Task PushedVoucherStatusIsStoredAndShown()
        {
            await using var backend = await Start();
            await Run("tap EVENTOS", "Loja Centro");
            // Voucher 1 starts as used; the push must switch its panel to cancelled, with the
            // pushed date shown as dd/MM/yyyy HH:mm.
            await Run("tap Festival de Verão", "Já utilizado");
            await Run("push {\"action\":\"VOUCHERSTATUS\",\"payload\":{\"id\":1,\"eventId\":1,\"status\":\"CANCELLED\",\"cancelledDate\":\"2026-12-13T10:00:00\"}}",
                      "O acesso foi cancelado em" + Environment.NewLine + "13/12/2026 10:00");
            Assert.Equal("CANCELLED", (await new BaseRepository<Voucher.Models.Voucher>().GetAllAsync()).Single(v => v.Id == 1).Status);
        }

        [Fact]
        public async Task PushTokenIsRegisteredAndMessagesConfirmedAndActedOn()
        {
            await using (await Start())
            {
                // Waits for the server to log the token that the app keeps in its Properties as
                // registered for the signed-in user.
                await Printed($"push token {Phone.InvokeFunc(() => Application.Current.Properties["firebaseToken"])} registered for Maria Silva");
                var identifier = Guid.NewGuid();
                await Run($"push {{\"identifier\":\"{identifier}\",\"action\":\"NEWDEVICE\",\"title\":\"Outro aparelho\"}}", "alert: Atenção | Outro aparelho");
                await Printed($"push {identifier} received by Maria Silva");
                Assert.DoesNotContain("Maria Silva", Phone.Text());
            }

            await using var backend = await Start();
            Phone.Run($"push {{\"identifier\":\"{Guid.Empty}\",\"action\":\"NEWPASSWORD\"}}");
            Assert.DoesNotContain("alert:", await Shows(screen => !screen.Contains("Maria Silva"), "logout"));
            // ServerOutput holds all output since the first start, so this proves that no receipt
            // for the NEWPASSWORD push was logged in either block.
            Assert.DoesNotContain($"push {Guid.Empty}", TestPhone.ServerOutput.ToString());
        }
    }
}
