/*
 * Checks the transmitter code helpers and validator against the English texts. A twelve-digit code
 * gets its checksum appended, and the checksum function is pinned to one known input. The
 * validator accepts the grouped, prefixed code but refuses empty, short, non-digit and
 * wrong-checksum codes, each with the message of the rule it breaks. The texts are loaded once and
 * shared by every case.
 */
using Braritra.Shared.Logging;
using Lucy.Core.CI.Utilities;
using Lucy.Core.CI.Validators;
using Lucy.Core.Common.Models.ValidationInterfaces;
using Lucy.Core.Common.Services.Localization;
using Lucy.Core.Common.Utilities;
using Xunit;

namespace Lucy.Tests.CI
{
    /// <summary>
    /// The rules for the code printed on a transmitter: a prefix of 8 characters, then 12 digits and a 3-digit checksum.
    /// </summary>
    public class TransmitterCodeTests
    {
        private const string Prefix = "SN (21) ";

        private static readonly Lucy.Host.HostLocalizationService Texts = CreateTexts();

        private static Lucy.Host.HostLocalizationService CreateTexts()
        {
            var service = new Lucy.Host.HostLocalizationService(new LogService());
            service.Initialize(Localization.LocalizationPath);
            return service;
        }

        [Fact]
        public void CodeWithItsChecksumIsValid()
        {
            var code = TransmitterCodeHelper.GetTransmitterCodeWithChecksum("123412345678");

            // D3 writes the checksum as three digits, e.g. 7 as 007, which makes the full code
            // fifteen digits.
            Assert.Equal("123412345678" + CRC8.ComputeChecksum("123412345678").ToString("D3"), code);
            // A fixed input with a fixed result, so a changed checksum function fails here even if
            // the helper and validator changed with it.
            Assert.Equal(0xF4, CRC8.ComputeChecksum("123456789"));
            Assert.True(new TransmitterCodeValidator(Texts).Validate(new Code(Prefix + TransmitterCodeHelper.GroupDigits(code, 4))).IsValid);
        }

        [Theory]
        [InlineData(null, nameof(Localization.ValidationErrors.EmptyTransmitterCode))]
        [InlineData("", nameof(Localization.ValidationErrors.EmptyTransmitterCode))]
        [InlineData("1234 5678 9012", nameof(Localization.ValidationErrors.TransmitterCodeLength))]
        [InlineData("1234 5678 90AB 123", nameof(Localization.ValidationErrors.OnlyDigits))]
        [InlineData("1234 1234 5678 000", nameof(Localization.ValidationErrors.InvalidTransmitterCode))]
        public void BrokenCodeShowsItsRule(string typed, string expectedText)
        {
            // Null stays null, while the empty string becomes the prefix alone, so the empty-code
            // rule is checked on both.
            var result = new TransmitterCodeValidator(Texts).Validate(new Code(typed == null ? null : Prefix + typed));

            Assert.False(result.IsValid);
            Assert.Equal(typeof(Localization.ValidationErrors).GetProperty(expectedText).GetValue(Texts.Localized.ValidationErrors), result.Errors[0].ErrorMessage);
        }

        private class Code : IHasTransmitterCode
        {
            public Code(string transmitterCode)
            {
                TransmitterCode = transmitterCode;
            }

            public string TransmitterCode { get; }
        }
    }
}
