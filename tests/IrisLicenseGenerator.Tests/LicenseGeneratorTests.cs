/*
 * Calls the static LicenseGenerator API in-process: builds licences, decrypts and parses them
 * back, and runs the checks on app ID, version, dates and server. The Domain helper builds a
 * domain licence dated from today's UTC midnight with day offsets; PLICImporterTests also uses it,
 * along with App. Each key-gated generator is called with WrongKey and must return null. The
 * domain-side methods are checked on real values: parsing, validity, reading .plic folders, and
 * merging several licences into one user count, date range and feature list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace IrisLicenseGenerator.Tests
{
    /// <summary>
    /// Personal and trial licences and ProcessLicenses are made only behind the access key, which
    /// stays a placeholder here: the tests show them refused. Everything else runs on what the
    /// code builds without that key: domain licences (GenerateDomainLicense, the licence
    /// server's half), deactivation keys and strings.
    /// </summary>
    public class LicenseGeneratorTests
    {
        /// <summary>
        /// Every call that needs the access key gets this value and must return null.
        /// </summary>
        internal const string WrongKey = "not-the-access-key";
        internal const string App = "IRIS";
        const string Email = "someone@example.com";
        static readonly Version Iris9 = new Version(9, 2);

        /// <summary>
        /// Today at 00:00 UTC, built from UtcNow's parts, so it compares exactly with the whole-day
        /// dates parsing returns.
        /// </summary>
        internal static DateTime Today => new DateTime(DateTime.UtcNow.Year, DateTime.UtcNow.Month, DateTime.UtcNow.Day, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// By default the licence is valid from yesterday to 30 days ahead, with 5 users, version
        /// "9", and the features AD and CURIO. ServerID in the options binds it to one server.
        /// </summary>
        internal static string Domain(string code, string serverID, int fromDays = -1, int toDays = 30, int users = 5, string version = "9", string features = "AD;CURIO")
        {
            return LicenseGenerator.GenerateDomainLicense(Today.AddDays(fromDays), Today.AddDays(toDays), users, code, version, App, features, new ExtendedLicenseOptions { ServerID = serverID });
        }

        [Fact]
        public void PersonalAndTrialLicencesAreRefusedWithoutTheAccessKey()
        {
            // Every personal or trial generator returns null when given the wrong key, with or
            // without a feature list.
            Assert.Null(LicenseGenerator.GenerateLicense(Email, Today, Today.AddDays(30), WrongKey, Iris9));
            Assert.Null(LicenseGenerator.GenerateLicense(Email, Today, Today.AddDays(30), WrongKey, Iris9, "CURIO"));
            Assert.Null(LicenseGenerator.GenerateEmptyLicense(Email, WrongKey, Iris9));
            Assert.Null(LicenseGenerator.GenerateTrialLicense(Email, WrongKey));
            Assert.Null(LicenseGenerator.GenerateUnlimitedTrialLicense(Email, WrongKey));
            Assert.Null(LicenseGenerator.GenerateTrialLicenseKey(Email, WrongKey, Iris9));
            // Nothing was made, so nothing parses back.
            Assert.Null(LicenseGenerator.ParseLicense(LicenseGenerator.DecryptTrialLicense(null), Email, Iris9, App));
        }

        [Fact]
        public void DomainLicenceBoundToAServerParsesBack()
        {
            // AD appears twice in the features; FeaturesList below must come back as AD, CURIO, so
            // the duplicate is dropped and the first-seen order kept.
            string licence = LicenseGenerator.GenerateDomainLicense(Today, Today.AddDays(365), 5, "CODE-1", "9", App, "AD;CURIO;AD", new ExtendedLicenseOptions { ServerID = "SERVER-A" });

            string decrypted = null;
            // ParseLicenseData returns the fields and also hands back, through ref, the decrypted
            // text, which must equal a direct DecryptDomainLicense.
            LicenseData data = LicenseGenerator.ParseLicenseData(licence, ref decrypted);
            Assert.Equal(LicenseGenerator.DecryptDomainLicense(licence), decrypted);
            // The plain text opens with the start date in sDateFormat and then the separator, two
            // backslashes ("\\\\" in C# source).
            Assert.StartsWith(Today.ToString(LicenseGenerator.sDateFormat, CultureInfo.InvariantCulture) + "\\\\", decrypted);
            Assert.Equal(Today, data.StartDateUTC);
            Assert.Equal(Today.AddDays(365), data.EndDateUTC);
            Assert.Equal(5, data.NoOfUsers);
            Assert.Equal("CODE-1", data.ActivationCode);
            Assert.Equal("9", data.Version);
            Assert.Equal(App, data.AppID);
            Assert.Equal(new[] { "AD", "CURIO" }, data.FeaturesList);
            Assert.Equal("SERVER-A", data.extendedLicenseOptions.ServerID);

            // Licences for versions before 8 are made under the old key.
            string oldLicence = LicenseGenerator.GenerateDomainLicense(Today, Today.AddDays(365), 5, "CODE-1", "7", App, "AD", null);
            // With null options, the old-format text ends with users, code, version, app and
            // features joined by the same separator, with nothing after the features.
            Assert.EndsWith("\\\\5\\\\CODE-1\\\\7\\\\" + App + "\\\\AD", LicenseGenerator.DecryptOldDomainLicense(oldLicence));
        }

        [Fact]
        public void DeactivationKeyAndStringParseBack()
        {
            string key = LicenseGenerator.GenerateDeactivationKey(Email);
            Assert.NotEqual(Email, key);
            // The key is not the address in clear, yet it decrypts back to exactly the address.
            Assert.Equal(Email, LicenseGenerator.DecryptDeactivationKey(key));

            // The deactivation string is decrypted with the trial-licence routine before
            // ValidDeactivationString splits it, so both use the same encryption.
            DeactivatedLicenseDetails details = LicenseGenerator.ValidDeactivationString(LicenseGenerator.DecryptTrialLicense(LicenseGenerator.GenerateDeactivationString(Email, "CODE-1")));
            Assert.Equal(Email, details.Email);
            Assert.Equal("CODE-1", details.ActivationCode);
            // Text with no separator can't be split into address and code, so the result is null.
            Assert.Null(LicenseGenerator.ValidDeactivationString("no-separator"));
        }

        [Fact]
        public void ParseLicenseRefusesABadDateOrEmail()
        {
            string start = Today.ToString(LicenseGenerator.sDateFormat, CultureInfo.InvariantCulture), end = Today.AddDays(30).ToString(LicenseGenerator.sDateFormat, CultureInfo.InvariantCulture);
            // Builds plain licence text directly, with no encryption: address, start, end and
            // version "9" joined by the double-backslash separator.
            Func<string, string, LicenseDetails> parse = (email, from) => LicenseGenerator.ParseLicense(email + "\\\\" + from + "\\\\" + end + "\\\\9", Iris9, App);
            Assert.NotNull(parse(Email, start));
            // Month 13 doesn't parse under sDateFormat, so the whole licence is refused.
            Assert.Null(parse(Email, "13-45-2024 00:00"));
            // Text that isn't an email address in the first field is refused.
            Assert.Null(parse("no address", start));
        }

        [Fact]
        public void ValidDomainLicenseChecksVersionAppAndDates()
        {
            string licence = Domain("CODE-1", "SERVER-A");
            // true turns on the version and app ID checks; details carry the bound server and the
            // code.
            LicenseDetails2 details = LicenseGenerator.ValidDomainLicense(licence, Iris9, App, true);
            Assert.Equal("SERVER-A", details.serverID);
            Assert.Equal("CODE-1", details.ActivationCode);
            Assert.True(LicenseGenerator.DomainLicenseActive(details));

            // With the checks on, a version-9 licence fails for another app and for a null
            // version.
            Assert.Null(LicenseGenerator.ValidDomainLicense(licence, Iris9, "OTHER-APP", true));
            Assert.Null(LicenseGenerator.ValidDomainLicense(licence, null, App, true));
            // A version-8 licence fails when the running version is 9.2, while a version-9 licence
            // still passes on 8.0.
            Assert.Null(LicenseGenerator.ValidDomainLicense(Domain("CODE-1", "SERVER-A", version: "8"), Iris9, App, true));
            Assert.NotNull(LicenseGenerator.ValidDomainLicense(licence, new Version(8, 0), App, true));
            // Without the version check the app ID is not looked at.
            Assert.NotNull(LicenseGenerator.ValidDomainLicense(licence, Iris9, "OTHER-APP"));

            // Valid from 30 days ago to yesterday: expired. Valid from tomorrow on: not yet
            // active.
            Assert.True(LicenseGenerator.DomainLicenseExpired(LicenseGenerator.ValidDomainLicense(Domain("CODE-1", "SERVER-A", -30, -1), Iris9, App, true)));
            Assert.False(LicenseGenerator.DomainLicenseActive(LicenseGenerator.ValidDomainLicense(Domain("CODE-1", "SERVER-A", 1, 30), Iris9, App, true)));
        }

        [Fact]
        public void PLICFolderGivesThisServersLicences()
        {
            // A fresh folder per run, removed with its contents in finally.
            string dir = Path.Combine(Path.GetTempPath(), "plic-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string licenceA = Domain("CODE-A", "SERVER-A"), licenceB = Domain("CODE-B", "SERVER-B");
                string fileA = Path.Combine(dir, "a.plic"), fileB = Path.Combine(dir, "b.plic");
                // Blank CRLF lines around the licence are tolerated; the encrypted text handed
                // back below has none of them.
                File.WriteAllText(fileA, "\r\n" + licenceA + "\r\n");
                File.WriteAllText(fileB, licenceB);
                // c.txt holds a valid licence for SERVER-A but is never read: only .plic files
                // count, which is why the list below has two licences, not three.
                File.WriteAllText(Path.Combine(dir, "c.txt"), licenceA);

                string encrypted = null;
                // ProcessPLICFile returns the parsed licence and, through ref, the encrypted text
                // as it appears in the file, trimmed.
                Assert.Equal("CODE-A", LicenseGenerator.ProcessPLICFile(fileA, ref encrypted).ActivationCode);
                Assert.Equal(licenceA, encrypted);

                List<string> invalid = null;
                // For SERVER-A only a.plic is its own. b.plic is bound to SERVER-B, so it goes
                // into invalid and isn't returned.
                DomainLicense found = LicenseGenerator.GetServerLicenseFromFolder(dir, "SERVER-A", null, ref invalid).Single();
                Assert.Equal("CODE-A", found.domainCode);
                Assert.Equal(licenceA, found.domainLicenseDetails);
                Assert.Equal(fileA, found.licenseFile);
                Assert.Equal(new[] { fileB }, invalid);

                // A server listed as one that may use the licences takes every licence.
                Assert.Equal(2, LicenseGenerator.GetServerLicenseFromFolder(dir, "SERVER-C", new List<string> { "SERVER-C" }, ref invalid).Count);
                // invalid is rebuilt on each call, not appended to: fileB from the last call is
                // gone.
                Assert.Empty(invalid);

                // With CODE-B as the filter, a.plic fails on the code and b.plic on the server, so
                // nothing is returned and both files count as invalid.
                Assert.Empty(LicenseGenerator.GetServerLicenseFromFolder(dir, "SERVER-A", null, ref invalid, "CODE-B"));
                Assert.Equal(2, invalid.Count);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ProcessLicensesIsRefusedWithoutTheAccessKeyAndDomainLicencesMerge()
        {
            var licences = new List<DomainLicense>
            {
                new DomainLicense { domainCode = "CODE-1", domainLicenseDetails = Domain("CODE-1", "SERVER-A", -10, 10, 5, features: "CURIO") },
                new DomainLicense { domainCode = "CODE-2", domainLicenseDetails = Domain("CODE-2", "SERVER-A", -5, 40, 3, features: "AD") },
                new DomainLicense { domainCode = "EXPIRED", domainLicenseDetails = Domain("EXPIRED", "SERVER-A", -30, -1, 100) },
                new DomainLicense { domainCode = "ELSEWHERE", domainLicenseDetails = Domain("ELSEWHERE", "SERVER-B", -30, 30, 100) },
                new DomainLicense { domainCode = "NOT-ITS-CODE", domainLicenseDetails = Domain("CODE-3", "SERVER-A", -30, 30, 100) },
            };

            // Starting values that show which ref arguments a refused call changes.
            int users = 7;
            string domainCode = "unchanged";
            bool curio = true;
            // With the wrong key the result is null and users stays 7, but curio still comes back
            // false.
            Assert.Null(LicenseGenerator.ProcessLicenses(null, "SERVER-A", Email, null, licences, ref users, WrongKey, Iris9, App, ref domainCode, ref curio, false));
            Assert.False(curio);
            Assert.Equal(7, users);

            // The domain half of the merge, which ProcessLicenses runs after the key check.
            DateTime? start = null, end = null;
            string features = null;
            users = 0;
            // Only CODE-1 and CODE-2 count. EXPIRED has ended, ELSEWHERE is bound to SERVER-B, and
            // NOT-ITS-CODE carries CODE-3 instead of its list code. So users = 5 + 3 = 8, start is
            // the earliest (-10 days), end the latest (+40), features are joined in list order,
            // and domainCode is the last counted code.
            LicenseGenerator.ProcessLicenseDetails(null, "SERVER-A", licences, Iris9, App, ref start, ref end, ref features, ref users, ref domainCode, true);
            Assert.Equal(8, users);
            Assert.Equal(Today.AddDays(-10), start);
            Assert.Equal(Today.AddDays(40), end);
            Assert.Equal("CURIO;AD", features);
            Assert.Equal("CODE-2", domainCode);
        }
    }
}
