/*
 * Checks that LicenseConfig.Load still finds a saved licence in its XML file after the Windows
 * profile is deleted. Also checks how SerialNoInfo turns the fourth part of a serial into the
 * months remaining before expiry.
 */
using System;
using System.IO;
using GetKeyDotNet;
using Xunit;

namespace TimestampSupport.Tests
{
    [Collection("Host")]
    public class LicenceTests
    {
        private readonly HostFixture _host;

        public LicenceTests(HostFixture host)
        {
            // No Reset here, since these tests touch only licence storage and clean it up
            // themselves.
            _host = host;
        }

        [Fact]
        public void Load_WhenTheProfileHoldsNoCodeword_FallsBackToTheXmlFile()
        {
            new LicenseConfig("9901") { CpuID = "CPU-9901", Serial = "AAAA-BBBB-CCCC-203001", Codeword = "CW-9901" }.Save();
            try
            {
                // The profile (win.ini under WINDIR) is gone; only the XML file keeps the licence.
                File.Delete(Path.Combine(Environment.GetEnvironmentVariable("WINDIR"), "win.ini"));
                var loaded = new LicenseConfig("9901");
                loaded.Load();

                Assert.Equal("CW-9901", loaded.Codeword);
                Assert.Equal("CPU-9901", loaded.CpuID);
                Assert.Equal("AAAA-BBBB-CCCC-203001", loaded.Serial);
            }
            finally
            {
                // Deleting the XML file keeps product 9901's licence from reaching later tests in
                // the collection.
                File.Delete(LicenseConfigXml.GetLicenseXmlPath("9901"));
            }
        }

        [Fact]
        public void RemainingMonths_CountsToTheFourthPart_AndRejectsOtherForms()
        {
            var expiry = DateTime.Now.AddMonths(3);
            // The fourth part is today plus three months in yyyyMM form, so the count must come
            // out at exactly 3 whatever the current day.
            Assert.Equal(3, new SerialNoInfo($"AAAA-BBBB-CCCC-{expiry:yyyyMM}").GetRemainingMonthsBeforeExpirationDate());

            // A four-digit fourth part fails the yyyyMM check, and the reason arrives as the
            // InnerException of a plain Exception.
            var error = Assert.Throws<Exception>(() => new SerialNoInfo("AAAA-BBBB-CCCC-2030").GetRemainingMonthsBeforeExpirationDate());
            Assert.Equal("Part 4 string must be 'YYYYMM'", error.InnerException.Message);
        }
    }
}
