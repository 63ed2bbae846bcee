/*
 * Drives the app through its transmitter and product screens, one scripted step at a time, and
 * checks both the view models and the records kept in AppDriver.Store. Each step sends a command
 * line to the driver and then waits for the expected screen. Go and AtHardwareAsync chain these
 * steps into reusable routes. Codes are typed with their checksum, while the store is expected to
 * keep only the bare digits. Dialog answers are queued with app.Answer before the command that
 * raises the dialog.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Lucy.Core.CI.Utilities;
using Lucy.Core.CI.ViewModels;
using Lucy.Core.CI.ViewModels.ProductsSelection;
using Lucy.Core.CI.ViewModels.Transmitter;
using Lucy.Core.CI.ViewModels.Transmitter.TestConnectivity;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.ViewModels;
using Lucy.Core.ViewModels.Help.Troubleshoot;
using Lucy.Core.ViewModels.Home;
using Lucy.Core.ViewModels.Menu;
using LucyApi;
using Xunit;

namespace Lucy.Tests.Jobs
{
    /// <summary>
    /// J15 set up, replace and disconnect the change-indicator transmitter; J18 choose the incontinence product.
    /// </summary>
    public class TransmitterTests
    {
        /// <summary>
        /// Always 12 digits: a four-digit prefix, a fifth digit of 1, then a random value
        /// zero-padded to seven places (e.g. Next returning 42 gives "0000042"), so parallel tests
        /// rarely collide on a code.
        /// </summary>
        private static string NewDigits() => "5555" + "1" + Random.Shared.Next(0, 10_000_000).ToString("D7");

        /// <summary>
        /// Builds the text a user would type: the label followed by the digits plus their checksum,
        /// split by GroupDigits into blocks of four, the same shape as the short "SN (21) 1234
        /// 5678" used to trigger the length error.
        /// </summary>
        private static string Typed(string digits) => "SN (21) " + TransmitterCodeHelper.GroupDigits(TransmitterCodeHelper.GetTransmitterCodeWithChecksum(digits), 4);

        /// <summary>
        /// Reads the texts from the app's own localization service, so assertions compare against
        /// whatever locale the app resolved rather than fixed strings.
        /// </summary>
        private static LocalizationData Texts(AppDriver app) => app.Host.IoC.Resolve<ILocalizationService>().Localized;

        private static Family FamilyOf(string email) => AppDriver.Store.FamilyOf(AppDriver.Store.FindUser(email));

        /// <summary>
        /// Runs the line first and only then waits for T, so the returned view model is the one the
        /// command navigated to.
        /// </summary>
        private static async Task<T> Go<T>(AppDriver app, string line) where T : class, MvvmCross.ViewModels.IMvxViewModel
        {
            await app.Do(line);
            return await app.Screen<T>();
        }

        /// <summary>
        /// Signs in a fresh account and opens hardware info from the menu's second group; the email
        /// is returned so the caller can look up the family in the store afterwards.
        /// </summary>
        private static async Task<(AppDriver App, string Email)> AtHardwareAsync()
        {
            var account = AppDriver.NewAccount();
            var app = await AppDriver.SignedInAsync(account);
            await app.Do("tab 3");
            await app.Screen<MenuViewModel>();
            await Go<HardwareInfoViewModel>(app, "do Items.1.Items.0.ItemTapCommand");
            return (app, account.Email);
        }

        private static async Task<string> PickProductAsync(AppDriver app, int market, int size)
        {
            await app.Screen<FindProductViewModel>();
            // Market selection is only allowed once CanSelectMarket turns true, so the first
            // picker must not be opened before it does.
            await AppDriver.Until(() => ((FindProductViewModel)app.Top).CanSelectMarket);
            // Market and size come from the arguments, while family and product always take the
            // first entry.
            foreach (var (picker, index) in new[] { ("PickMarketCommand", market), ("PickProductFamilyCommand", 0), ("PickProductCommand", 0), ("PickSizeCommand", size) })
            {
                // The command's task is held, not awaited, while its picker screen is open; it is
                // awaited only after an item has been chosen on that picker.
                var picking = app.Do("do " + picker);
                await app.Screen<PickerViewModel>();
                await app.Do($"do ItemSelectedCommand Items {index}");
                await picking;
            }

            // Returns the size shown on the confirmation screen so callers can compare it with
            // what the store saved.
            return (await Go<SelectedProductViewModel>(app, "do ContinueCommand")).IncontinenceProduct.Size;
        }

        [Fact]
        public async Task SetUpFromTheCardToTheProductAddedAndChanged()
        {
            var account = AppDriver.NewAccount();
            var app = await AppDriver.SignedInAsync(account);
            var home = await app.Screen<HomeViewModel>();
            await AppDriver.Until(() => home.IntroCards.OfType<ChangeIndicatorIntroCard>().Any());
            // The card's position in IntroCards is looked up because the command path addresses it
            // by index.
            await app.Do($"do IntroCards.{home.IntroCards.ToList().FindIndex(c => c is ChangeIndicatorIntroCard)}.SetupCommand");

            await app.Screen<IndicatorVideoViewModel>();
            Assert.Equal(VideoUrls.SetupGateway, (await Go<SetupGatewayViewModel>(app, "do NextCommand")).VideoUrl);
            var codeScreen = await Go<TransmitterCodeViewModel>(app, "do NextCommand");
            // Eight digits are too few: the screen must show the length error and stay put.
            await app.Do("set TransmitterCode SN (21) 1234 5678");
            await app.Do("do NextCommand");
            Assert.Equal(Texts(app).ValidationErrors.TransmitterCodeLength, codeScreen.TransmitterCodeErrorMessage);
            var digits = NewDigits();
            await app.Do("set TransmitterCode " + Typed(digits));
            await Go<CodeRegisteredViewModel>(app, "do NextCommand");
            // The store holds the digits without the checksum that Typed appended.
            Assert.Equal(digits, FamilyOf(account.Email).Transmitter.Code);

            Assert.Equal(VideoUrls.InsertBattery, (await Go<InsertBatteryViewModel>(app, "do PrimaryCommand")).VideoUrl);
            await Go<AssembleIndicatorViewModel>(app, "do NextCommand");
            await Go<AttachIndicatorViewModel>(app, "do NextCommand");
            await Go<TestConnectivityViewModel>(app, "do NextCommand");
            // Choosing the first test light leads to the connected screen and a successful test.
            await app.Do("set TestLightSelected TestLights 0");
            await Go<TransmitterConnectedViewModel>(app, "do NextCommand");
            Assert.True(FamilyOf(account.Email).Transmitter.LastTestSucceeded);

            await Go<AddProductViewModel>(app, "do PrimaryCommand");
            await Go<FindProductViewModel>(app, "do ContinueCommand");
            var size = await PickProductAsync(app, 0, 1);
            await Go<ProductAddedViewModel>(app, "do AddProductCommand");
            Assert.Equal(size, FamilyOf(account.Email).Product.Size);

            // "Change product": another one is picked, and the set-up ends where it ends after the first.
            await Go<FindProductViewModel>(app, "do SecondaryCommand");
            var changed = await PickProductAsync(app, 0, 0);
            await Go<HomeViewModel>(app, "do AddProductCommand");
            Assert.Equal(changed, FamilyOf(account.Email).Product.Size);
        }

        /// <summary>
        /// Covers registering a code, keeping the known code while offline, replacing it, and
        /// disconnecting it.
        /// </summary>
        [Fact]
        public async Task HardwareConnectsReplacesAndDisconnects()
        {
            var (app, email) = await AtHardwareAsync();
            var first = NewDigits();
            var codeScreen = await Go<TransmitterCodeViewModel>(app, "do PrimaryCommand");
            await app.Do("set TransmitterCode SN (21) 12AB 1234 5678 130");
            await app.Do("do NextCommand");
            // Letters among the digits give the only-digits error after Next is pressed.
            Assert.Equal(Texts(app).ValidationErrors.OnlyDigits, codeScreen.TransmitterCodeErrorMessage);
            await app.Do("set TransmitterCode SN (2");
            // This error appears as soon as the field is set, without pressing Next.
            Assert.Equal(Texts(app).ValidationErrors.EmptyTransmitterCode, codeScreen.TransmitterCodeErrorMessage);
            await app.Do("set TransmitterCode " + Typed(first));
            await Go<CodeRegisteredViewModel>(app, "do NextCommand");
            await Go<MenuViewModel>(app, "do SecondaryCommand");

            var hardware = await Go<HardwareInfoViewModel>(app, "do Items.1.Items.0.ItemTapCommand");
            // Hardware info shows the code with its checksum, and it may load after the screen
            // appears, so the test waits for it.
            await AppDriver.Until(() => hardware.TransmitterCode == TransmitterCodeHelper.GetTransmitterCodeWithChecksum(first));

            // Without the network the status can't be read: the screen keeps the transmitter it knows.
            await Go<MenuViewModel>(app, "back");
            await app.Do("offline");
            hardware = await Go<HardwareInfoViewModel>(app, "do Items.1.Items.0.ItemTapCommand");
            await app.SettledAsync();
            await app.Do("online");
            // The failed status read is reported as a toast.
            Assert.Contains("[toast]", app.Output);
            Assert.Equal(TransmitterCodeHelper.GetTransmitterCodeWithChecksum(first), hardware.TransmitterCode);
            var second = NewDigits();
            await Go<TransmitterCodeViewModel>(app, "do PrimaryCommand");
            await app.Do("set TransmitterCode " + Typed(second));
            // Queued before Next so the confirmation dialog raised by the replacement gets its
            // answer.
            app.Answer("1");
            await Go<HardwareInfoViewModel>(app, "do NextCommand");
            Assert.Contains(Texts(app).RegisterTransmitter.ConnectedDialogTitle, app.Output);
            Assert.Equal(second, FamilyOf(email).Transmitter.Code);

            // Answers the dialog raised by SecondaryCommand before disconnecting, after which the
            // screen falls back to offering Connect.
            app.Answer("1");
            await app.Do("do SecondaryCommand");
            Assert.Null(FamilyOf(email).Transmitter);
            Assert.False(hardware.ChangeIndicatorAvailable);
            Assert.Equal(Texts(app).HardwareInfo.Connect, hardware.PrimaryButtonText);
        }

        [Fact]
        public async Task ProductsFindReplaceAndRemove()
        {
            var account = AppDriver.NewAccount();
            var app = await AppDriver.SignedInAsync(account);
            await app.Do("tab 3");
            await app.Screen<MenuViewModel>();
            var products = await Go<ProductsViewModel>(app, "do Items.2.Items.1.ItemTapCommand");
            await Go<FindProductViewModel>(app, "do FindProductCommand");
            var size = await PickProductAsync(app, 0, 0);
            await Go<ProductsViewModel>(app, "do AddProductCommand");
            // The products screen and the store must agree on the picked size.
            Assert.Equal((size, size), (products.IncontinenceProduct.Size, FamilyOf(account.Email).Product.Size));
            var first = FamilyOf(account.Email).Product;

            // Confirms the dialog on EditProductCommand, which then opens the finder in replace
            // mode.
            app.Answer("1");
            Assert.Equal(Texts(app).FindProduct.Replace, (await Go<FindProductViewModel>(app, "do EditProductCommand")).ButtonText);
            await PickProductAsync(app, 1, 1);
            await Go<MenuViewModel>(app, "do AddProductCommand");
            var second = FamilyOf(account.Email).Product;
            Assert.NotEqual(first.EcpProductId, second.EcpProductId);
            // The second pick used market index 1, so the stored market code must be that
            // reference market's.
            Assert.Equal(second.MarketCode, AppDriver.Store.ReferenceData.Markets[1].Code);

            products = await Go<ProductsViewModel>(app, "do Items.2.Items.1.ItemTapCommand");
            await AppDriver.Until(() => products.HasSelectedProduct);
            // Two dialogs follow in order: the first answered with 2 and the second with 1, which
            // ends with the product removed.
            app.Answer("2", "1");
            await app.Do("do EditProductCommand");
            Assert.Null(FamilyOf(account.Email).Product);
            Assert.False(products.HasSelectedProduct);
        }

        /// <summary>
        /// The first row's code is held by another family; the second row's differs at the fifth
        /// digit and is expected to raise the other alert.
        /// </summary>
        [Theory]
        [InlineData("555512345678", true)]
        [InlineData("555522345678", false)]
        public async Task RefusedCodeShowsItsAlertAndStays(string digits, bool heldByAnother)
        {
            if (heldByAnother)
            {
                // Gives the code to a new, unrelated account's family; ??= leaves that family's
                // transmitter untouched if it already has one.
                FamilyOf(AppDriver.NewAccount().Email).Transmitter ??= new TransmitterRecord { Code = digits };
            }

            var (app, email) = await AtHardwareAsync();
            await Go<TransmitterCodeViewModel>(app, "do PrimaryCommand");
            await app.Do("set TransmitterCode " + Typed(digits));
            app.Answer("1");
            await app.Do("do NextCommand");

            var texts = Texts(app).RegisterTransmitter;
            Assert.Contains(heldByAnother ? texts.CodeInUseDialogTitle : texts.GatewayCodeUsedDialogTitle, app.Output);
            // A refused code keeps the user on the code screen and stores nothing.
            Assert.IsType<TransmitterCodeViewModel>(app.Top);
            Assert.Null(FamilyOf(email).Transmitter);
        }

        /// <summary>
        /// Light 0 with answer 1 leads to the connection-error troubleshooting; light 1 with answer
        /// 1 leads to change-indicator troubleshooting; light 2 with answer 2 gives up and goes to
        /// the menu.
        /// </summary>
        [Theory]
        [InlineData(0, "1", true)]
        [InlineData(1, "1", false)]
        [InlineData(2, "2", false)]
        public async Task FailedConnectivityTestOffersTroubleshootOrLater(int light, string answer, bool connectionErrors)
        {
            var (app, email) = await AtHardwareAsync();
            var digits = NewDigits();
            await Go<TransmitterCodeViewModel>(app, "do PrimaryCommand");
            await app.Do("set TransmitterCode " + Typed(digits));
            await Go<CodeRegisteredViewModel>(app, "do NextCommand");
            await Go<InsertBatteryViewModel>(app, "do PrimaryCommand");
            await Go<AssembleIndicatorViewModel>(app, "do NextCommand");
            await Go<AttachIndicatorViewModel>(app, "do NextCommand");
            var test = await Go<TestConnectivityViewModel>(app, "do NextCommand");
            // Marked offline after registration but before a light is chosen, so the test run that
            // follows fails.
            AppDriver.Store.SetTransmitterOnline(digits, false);
            await app.Do($"set TestLightSelected TestLights {light}");
            var texts = Texts(app);
            // Only the first light keeps the normal button title; any other light turns it into
            // the skip button.
            Assert.Equal(light == 0 ? texts.TestConnectivity.ButtonTitle : texts.TestConnectivity.ButtonSkip, test.ButtonTitle);

            app.Answer(answer);
            await app.Do("do NextCommand");

            Assert.False(FamilyOf(email).Transmitter.LastTestSucceeded);
            Assert.Contains(light == 0 ? texts.TestConnectivity.ConnectionFailedDialogTitle : texts.TestConnectivity.TransmitterErrorDialogTitle, app.Output);
            // Answer 2 leaves for the menu, so there is no troubleshooting screen to check.
            if (answer == "2")
            {
                await app.Screen<MenuViewModel>();
                return;
            }

            var troubleshoot = await app.Screen<TroubleshootViewModel>();
            Assert.Equal(connectionErrors ? texts.Troubleshoot.ConnectionErrorSection : texts.Troubleshoot.ChangeIndicatorTitle, troubleshoot.Title);
        }
    }
}
