/*
 * Drives the dashboard through its server-backed jobs: application update, the features and
 * partners carousels, online support and e-mail alerts. Each test opens a PageCalls, either on its
 * default server or on a TestServer whose answer function shapes the replies. It then calls Nav
 * methods on page.Dashboard and waits for the page calls those should produce. Effects outside the
 * page are checked in the browser, setup, lead and e-mail records under PageCalls.Record, and in
 * registry values under m_key. The partners, lead and subscribe helpers hold the polling that
 * several tests share.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace DorsaLia.Tests
{
    /// <summary>
    /// Update, features, partners, support and e-mail alerts, against the server stand-in.
    /// </summary>
    public class ServerTests
    {
        /// <summary>
        /// Each URL the dashboard is expected to open outside itself is looked for in this log
        /// through WaitForFile.
        /// </summary>
        private static readonly string m_browser = Path.Combine(PageCalls.Record, "browser.log");
        /// <summary>
        /// Registry.GetValue returns null when this key or value is absent, so a missing
        /// CurrentEmail or ea_drive_full fails the equality asserts rather than throwing.
        /// </summary>
        private const string m_key = @"HKEY_CURRENT_USER\Software\NORVENOR\DorsaLia";

        [Fact]
        public void TheStartDrawsTheHomePageAndRunsTheBackgroundChecks()
        {
            using (PageCalls page = PageCalls.Window())
            {
                // The device list, the update notification layer and the features carousel are all
                // expected with no navigation from the test, only from the start itself.
                page.WaitFor("PutInnerJS(DeviceList", "NORVENOR SSD 870 PRO 1TB");
                page.WaitFor("toggleLayerJS(UpdateNotification, True");
                page.WaitFor("PutInnerJS(learnFeatures", "features-carousel");
                page.WaitFor("featuresLoadCarouselJS(");
                page.WaitFor("readXML: isv");
                // The partners are awaited after moving to the tools panel, where the
                // ToolsPartners element is filled.
                page.Nav(dashboard => dashboard.NavTools());
                page.WaitFor("PutInnerJS(ToolsPartners", "PartnersButton5");
                page.WaitFor(25, "featuresScrollCarouselJS(");
                // Checked once every wait has passed, so any recorded line reporting a timeout
                // during the start fails the test.
                Assert.DoesNotContain(page.Lines, l => l.Contains("timed out"));
            }
        }

        [Fact]
        public void ANewerVersionIsFoundDownloadedAndStarted()
        {
            using (PageCalls page = new PageCalls())
            {
                Dashboard dashboard = page.Dashboard;
                dashboard.NavapplicationUpdate();
                dashboard.NavApplicationUpdateCheck();
                page.WaitFor(30, "showLightBox(", dashboard.getText("application_update_new_version"));
                page.WaitFor("PutInnerJS(SettingsSubPanel", "1.1.0.0", "external.NavUpdateApplication()");
                dashboard.NavUpdateApplication();
                page.WaitFor("showLightBox(", dashboard.getText("text_update_completed"), "external.NavInstallUpdate()");
                // NavInstallUpdate is called only after the completed box with its install button
                // has appeared, so the download has finished first.
                dashboard.NavInstallUpdate();
                // The installer's run is proven by its own log under Record gaining "started", not
                // by anything on the page.
                PageCalls.WaitForFile(Path.Combine(PageCalls.Record, "setup.log"), "started");
                dashboard.NavDashboardReleaseNotes();
                PageCalls.WaitForFile(m_browser, PageCalls.Server + "dashboard/release_notes.html");
            }
        }

        /// <summary>
        /// The same version is up to date; a newer one of fewer parts is found.
        /// </summary>
        [Theory]
        [InlineData("1.0.0.0", "application_update_up_to_date", false)]
        [InlineData("2.0", "application_update_new_version", true)]
        public void TheListVersionIsComparedAsAVersion(string version, string text, bool notified)
        {
            using (TestServer server = new TestServer(request => "<lista><Application_Installer><version>" + version + "</version><url>setup/x.exe</url></Application_Installer></lista>"))
            using (PageCalls page = new PageCalls(null, server.Url))
            {
                page.Dashboard.NavApplicationUpdateCheck();
                page.WaitFor(30, "showLightBox(", page.Dashboard.getText(text));
                // The notification layer is checked apart from the box text: it must be toggled
                // when a newer version was found and not otherwise.
                Assert.Equal(notified, page.Lines.Any(l => l.StartsWith("toggleLayerJS(UpdateNotification")));
            }
        }

        [Fact]
        public void AFailedInstallerDownloadIsShownAsFailed()
        {
            using (TestServer server = new TestServer(request => request.Url.AbsolutePath.EndsWith(".exe") ? null
                : "<lista><Application_Installer><version>1.1.0.0</version><url>setup/x.exe</url></Application_Installer></lista>"))
            using (PageCalls page = new PageCalls(null, server.Url))
            {
                Dashboard dashboard = page.Dashboard;
                dashboard.NavApplicationUpdateCheck();
                page.WaitFor(30, "showLightBox(", dashboard.getText("application_update_new_version"));
                dashboard.NavUpdateApplication();
                page.WaitFor("showLightBox(" + dashboard.getText("text_failed"), dashboard.getText("text_update_download_failed"));
                // No install button may appear once the download has failed.
                Assert.DoesNotContain(page.Lines, l => l.Contains("external.NavInstallUpdate()"));
            }
        }

        [Fact]
        public void AFailedListDownloadShowsItsErrorBox()
        {
            // Every request, the list included, answers 500, so the check is expected to end in
            // the download error box rather than in any version result.
            using (TestServer server = new TestServer(request => null))
            using (PageCalls page = new PageCalls(null, server.Url))
            {
                page.Dashboard.NavApplicationUpdateCheck();
                page.WaitFor("showLightBox(" + page.Dashboard.getText("text_failed"), page.Dashboard.getText("error_download"));
            }
        }

        /// <summary>
        /// A language choice fetches the partners again, as the start does.
        /// </summary>
        private static string partners(PageCalls page)
        {
            page.Dashboard.NavLanguage("en-US");
            // The loop moves to tools every half second, up to 40 times, about 20 seconds, until a
            // ToolsPartners call shows up. The last WaitFor hands that call's text back to the
            // caller.
            for (int i = 0; i < 40 && !page.Lines.Any(l => l.StartsWith("PutInnerJS(ToolsPartners")); i++)
            {
                page.Dashboard.NavTools();
                System.Threading.Thread.Sleep(500);
            }
            return page.WaitFor("PutInnerJS(ToolsPartners");
        }

        [Fact]
        public void FivePartnersMakeACarouselWithTheSelfEncryptingOneOnlyForSuchADrive()
        {
            using (PageCalls page = new PageCalls())
            {
                // With the default server's five partners and the first device selected, the
                // carousel is expected without the third button.
                string carousel = partners(page);
                Assert.Contains("partners-carousel", carousel);
                Assert.Contains("Backup Partner One", carousel);
                Assert.DoesNotContain("PartnersButton3", carousel);
                page.WaitFor("partnersLoadCarouselJS(");

                // Clearing first keeps the earlier ToolsPartners call, which lacks button three,
                // from satisfying the wait after device 1 is selected.
                page.Clear();
                page.Dashboard.NavSelectDevice(1);
                page.Dashboard.NavTools();
                Assert.Contains("PartnersButton3", page.WaitFor("PutInnerJS(ToolsPartners"));

                // A partner link must open its URL outside the dashboard, as the browser log
                // shows.
                page.Dashboard.NavPartner(PageCalls.Server + "dashboard/partners/partner1/url.html");
                PageCalls.WaitForFile(m_browser, PageCalls.Server + "dashboard/partners/partner1/url.html");
            }
        }

        [Fact]
        public void FourPartnersOrFewerAreButtons()
        {
            // One active entry in isv.xml, with the same plain text for every other file, keeps
            // the count at one, below the five that the test names expect to make a carousel.
            using (TestServer server = new TestServer(request => request.Url.AbsolutePath.EndsWith("isv.xml")
                ? "<isv><isv_position_1><active>yes</active><type>all</type><info>one</info></isv_position_1></isv>" : "Only Partner"))
            using (PageCalls page = new PageCalls(null, server.Url))
            {
                string buttons = partners(page);
                Assert.Contains("partnersButtons", buttons);
                Assert.Contains("PartnersButton1", buttons);
            }
        }

        [Fact]
        public void TenPartnersMakeACarouselOnceTheirTextsHaveArrived()
        {
            // Ten active entries, isv_position_1 to isv_position_10, each of type all with info p1
            // to p10.
            string list = string.Concat(Enumerable.Range(1, 10).Select(i => "<isv_position_" + i + "><active>yes</active><type>all</type><info>p" + i + "</info></isv_position_" + i + ">"));
            using (TestServer server = new TestServer(request =>
            {
                if (request.Url.AbsolutePath.EndsWith("isv.xml"))
                {
                    return "<isv>" + list + "</isv>";
                }
                // The last tooltip is still downloading when the check has started every download.
                System.Threading.Thread.Sleep(request.HttpMethod == "GET" && request.Url.AbsolutePath.EndsWith("p10/en-US/tooltip.txt") ? 2000 : 0);
                // Every other file answers with its own path, so the asserts can tell which
                // partner's title or tooltip reached the page. Only the GET for the tenth tooltip
                // is delayed.
                return "Text " + request.Url.AbsolutePath;
            }))
            using (PageCalls page = new PageCalls(null, server.Url))
            {
                string carousel = partners(page);
                Assert.Contains("Text /dashboard/partners/p1/en-US/title.txt", carousel);
                Assert.Contains("Text /dashboard/partners/p10/en-US/title.txt", carousel);
                // The tenth tooltip, held back two seconds, must still be attached by
                // createTooltip once it arrives.
                Assert.Contains("Text /dashboard/partners/p10/en-US/tooltip.txt", page.WaitFor(1, "createTooltip(PartnersButton10,"));
            }
        }

        [Fact]
        public void OnlineSupportListsTheChatsAndOpensTheChosenOneAndTheManual()
        {
            using (PageCalls page = new PageCalls())
            {
                page.Dashboard.NavonlineSupport();
                page.Dashboard.NavChatLive();
                // The chat list box is expected to hold the English entry with its link.
                page.WaitFor("showLightBox(", "English", "external.NavUrl('https://support.norvenor.example/chat/en')");
                // The chat request is done once its list is shown and the request cleared.
                System.Threading.Thread.Sleep(1000);
                page.Dashboard.NavAskQuestion();
                page.WaitFor("showLightBox(", "external.NavUrl('https://support.norvenor.example/ask/en')");
                page.Dashboard.NavUrl("https://support.norvenor.example/chat/en");
                PageCalls.WaitForFile(m_browser, "https://support.norvenor.example/chat/en");
                // The English manual is expected to open from the server's um folder.
                page.Dashboard.NavManual();
                PageCalls.WaitForFile(m_browser, PageCalls.Server + "dashboard/um/um-en.html");
            }
        }

        /// <summary>
        /// Waits for the server stand-in to hold the lead with the alerts flag given.
        /// </summary>
        private static void lead(string address, bool alerts)
        {
            // The text is matched against the file with all whitespace stripped, so the JSON's
            // layout does not matter. It needs unsubscribed true and subscribedSSDDashboard equal
            // to alerts.
            string text = "\"email\":\"" + address + "\",\"unsubscribed\":true,\"subscribedSSDDashboard\":" + (alerts ? "true" : "false");
            string file = Path.Combine(PageCalls.Record, "leads.json");
            // Polls 100 times, 100 ms apart, about 10 seconds. The final Assert reads the file
            // again and fails with the expected text, or File.ReadAllText throws if the file was
            // never written.
            for (int i = 0; i < 100 && !(File.Exists(file) && System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(file), "\\s", "").Contains(text)); i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            Assert.Contains(text, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(file), "\\s", ""));
        }

        private static void subscribe(PageCalls page, string address)
        {
            // Waits up to about 10 seconds while the e-mail alerts server URL is an empty string.
            // A null result is not equal to "" and ends the wait at once.
            for (int i = 0; i < 100 && page.Dashboard.getEmailAlertsServerUrl() == ""; i++)
            {
                System.Threading.Thread.Sleep(100);
            }
            page.Dashboard.NavemailAlerts();
            page.WaitFor("setEmailAlertsDefaultJS(emailAlertsDefault, emailAlertsDefault2)");
            // The address is marked valid and selected before NavSubscribe. NavStartSubscribe
            // follows only once the box showing the address and its start button has appeared.
            page.Dashboard.NavEmailIsValid(1);
            page.Dashboard.NavEmailIsSelected(1);
            page.Dashboard.NavSubscribe(address);
            page.WaitFor("showLightBox(", address, "external.NavStartSubscribe()");
            page.Dashboard.NavStartSubscribe();
        }

        [Fact]
        public void SubscribingCreatesTheLeadAndSendsTheConfirmationAndUnsubscribingEndsIt()
        {
            // Ticks make the address new on each run, so a lead or mail left by an earlier run
            // cannot satisfy the waits.
            string address = "alice" + DateTime.Now.Ticks + "@example.com";
            using (PageCalls page = new PageCalls())
            {
                subscribe(page, address);
                Assert.Equal(address, Registry.GetValue(m_key, "CurrentEmail", null));
                lead(address, true);
                // The records file holds one mail per line, so the last line naming this address
                // is taken as the confirmation just sent.
                string mail = PageCalls.WaitForFile(Path.Combine(PageCalls.Record, "emails.jsonl"), address).Split('\n').Last(l => l.Contains(address));
                Assert.Contains("DorsaLia e-mail alerts confirmation", mail);
                // The backslash-n and escaped quotes show that the mail body is stored
                // JSON-escaped in the record.
                Assert.Contains("</h2>\\n<p>", mail);
                Assert.Contains("<p style=\\\"font-size:small\\\">", mail);
                Assert.Contains(PageCalls.Server + "dashboard/email_alerts/en-US/unsubscribe.html", mail);

                page.Dashboard.NavEmailAlertsOptions();
                page.WaitFor("showLightBox(", "external.NavEmailAlertsChangeOption(3);");
                // The test expects option 3 to set ea_drive_full to 0.
                page.Dashboard.NavEmailAlertsChangeOption(3);
                Assert.Equal(0, Registry.GetValue(m_key, "ea_drive_full", null));

                // Deselecting the address leads to the unsubscribe box. After it is confirmed,
                // CurrentEmail must be empty and the lead must show alerts off.
                page.Dashboard.NavEmailIsSelected(0);
                page.WaitFor("showLightBox(", "NavStartUnsubscribe(1)");
                page.Dashboard.NavStartUnsubscribe(1);
                Assert.Equal("", Registry.GetValue(m_key, "CurrentEmail", null));
                lead(address, false);

                // The EULA is expected inside the settings panel, while the privacy statement
                // opens outside the dashboard.
                page.Dashboard.CallEmailEULA();
                page.WaitFor("PutInnerJS(SettingsSubPanel", "End User Licence Agreement");
                page.Dashboard.CallPrivacyStatement();
                PageCalls.WaitForFile(m_browser, "https://www.norvenor.example/privacy");
            }
        }

        [Fact]
        public void APhoneNumberAddressIsNormalisedAndGetsTheTextConfirmation()
        {
            // Ticks modulo 10000000 leave at most seven digits, padded to exactly seven, so number
            // is always ten digits starting 555; ticks ending in 0012345 give 5550012345.
            string number = "555" + (DateTime.Now.Ticks % 10000000).ToString("0000000");
            using (PageCalls page = new PageCalls())
            {
                // Typed with a +1 prefix, the address is expected to be stored without it and to
                // get the other subject and link of the text confirmation.
                subscribe(page, "+1" + number + "@sms.example");
                Assert.Equal(number + "@sms.example", Registry.GetValue(m_key, "CurrentEmail", null));
                string mail = PageCalls.WaitForFile(Path.Combine(PageCalls.Record, "emails.jsonl"), number + "@sms.example").Split('\n').Last(l => l.Contains(number));
                Assert.Contains("\"Subject\": \"Hello\"", mail);
                Assert.Contains(PageCalls.Server + "us.htm", mail);
            }
        }

        [Theory]
        [InlineData("a@example.com")]
        [InlineData("a1b2@example.com")]
        public void AnOrdinaryAddressStaysAsTyped(string address)
        {
            // Letters alone, or letters mixed with digits, before the @ must be stored unchanged,
            // unlike the phone-number form.
            using (PageCalls page = new PageCalls())
            {
                subscribe(page, address);
                Assert.Equal(address, Registry.GetValue(m_key, "CurrentEmail", null));
            }
        }

        [Fact]
        public void AFailedConfirmationDownloadShowsTheFailure()
        {
            // Only subject.html fails. Every other request gets an alerts config whose url points
            // back at this server, so the failure is expected at the confirmation download.
            using (TestServer server = new TestServer(request => request.Url.AbsolutePath.EndsWith("subject.html") ? null
                : "<email_alerts><url>http://" + request.Url.Authority + "/email/send</url></email_alerts>"))
            using (PageCalls page = new PageCalls(null, server.Url))
            {
                subscribe(page, "dave@example.com");
                page.WaitFor("showLightBox(" + page.Dashboard.getText("text_failed"), page.Dashboard.getText("email_alerts_failed"));
            }
        }

        [Fact]
        public void WithTheServerStoppedEachJobShowsItsErrorBox()
        {
            // Every job fetches from this one address. Clear between jobs keeps one job's failure
            // box from satisfying the next job's wait.
            using (PageCalls page = new PageCalls(null, "http://127.0.0.1:9/"))
            {
                Dashboard dashboard = page.Dashboard;
                dashboard.NavApplicationUpdateCheck();
                // The update check is checked only for the failure title, while the chat and the
                // subscription must also show the no-network message.
                page.WaitFor("showLightBox(" + dashboard.getText("text_failed"));
                page.Clear();
                dashboard.NavChatLive();
                page.WaitFor("showLightBox(" + dashboard.getText("text_failed"), dashboard.getText("error_no_network"));
                page.Clear();
                subscribe(page, "carol@example.com");
                page.WaitFor("showLightBox(" + dashboard.getText("text_failed"), dashboard.getText("error_no_network"));
            }
        }
    }
}
