/*
 * xUnit cases that drive the Dashboard through PageCalls, which records the page's script calls as
 * text lines. A local TestServer stands in for the web service. Each case covers one edge: debug
 * printing when stack frames carry no file name, an identify word with only its top bit set, a
 * volume of zero bytes, a failed request during subscription, and an access token close to expiry.
 */
using System.Diagnostics;
using System.Threading;
using Xunit;

namespace DorsaLia.Tests
{
    /// <summary>
    /// The faults that comments told of, and others found since, each failing before its mend.
    /// </summary>
    public class FaultTests
    {
        [Fact]
        public void DebugPrintPrintsWithoutSymbols()
        {
            using (PageCalls page = new PageCalls())
            {
                DebugPrint debug = new DebugPrint();
                debug.enable();
                // This confirms the build gives no file name for stack frames, so print is
                // exercised on the path where that information is missing.
                Assert.Null(new StackFrame(0, true).GetFileName());
                debug.print("a message");
                Assert.Contains("a message", page.Lines);
            }
        }

        [Fact]
        public void IdentifyWord88WithOnlyHighBitsShowsTheDriveDetails()
        {
            // Word 88 here has only bit 15 set and its low bits clear, yet the full identify table
            // must still render.
            using (PageCalls page = new PageCalls(PageCalls.DrivesFile("drive", "model HIGH", "serial H1", "lba 1000000", "identify 53=0x0006 88=0x8000")))
            {
                page.Dashboard.NavdriveDetails();
                page.Dashboard.NavDriveDetailsShowOption();
                page.WaitFor("PutInnerJS(ToolsSubPanel", "Ultra-DMA Mode Supported");
            }
        }

        [Fact]
        public void AZeroByteVolumeHasNoNaNInItsTooltip()
        {
            // Total and free are both 0, so a used share computed as 0/0 would be NaN. The tooltip
            // must show 0.0% instead.
            using (PageCalls page = new PageCalls(PageCalls.DrivesFile("drive", "model ZERO", "serial Z1", "lba 1000000", "volume C: | Zero | NTFS | simple | 0 | 0")))
            {
                page.Dashboard.NavHome();
                string tooltip = page.WaitFor("createTooltip2(Volume3Used,");
                Assert.DoesNotContain("NaN", tooltip);
                Assert.Contains("(0.0%)", tooltip);
            }
        }

        [Theory]
        [InlineData("/rest/v1/leads.json")]
        [InlineData("/identity/oauth/token")]
        public void AFailedLeadUpdateOrTokenRequestEndsTheSubscriptionInProgress(string failing)
        {
            // The handler answers the token path with JSON unless that path is the one failing.
            // Every other request gets null, so the path named by failing never receives JSON.
            using (TestServer marketo = new TestServer(request => request.Url.AbsolutePath.Contains("token") && !failing.Contains("token")
                ? "{\"access_token\":\"t\",\"token_type\":\"bearer\",\"expires_in\":\"3599\",\"scope\":\"\"}" : null))
            using (PageCalls page = new PageCalls())
            {
                Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\NORVENOR\DorsaLia", "MARKETOURL", marketo.Url);
                page.Dashboard.getMarketoInstance().init(page.Dashboard);
                page.Dashboard.getEmailAlertsInstance().init(page.Dashboard);
                page.Dashboard.NavemailAlerts();
                page.Dashboard.NavEmailIsValid(1);
                page.Dashboard.NavEmailIsSelected(1);
                page.Dashboard.NavSubscribe("bob@example.com");
                page.Dashboard.NavStartSubscribe();
                marketo.WaitFor(failing);
                // Polls for up to 50 × 100 ms, about five seconds, until the subscription stops
                // processing. Only then is the Settings panel checked for its default view.
                for (int i = 0; i < 50 && page.Dashboard.getMarketoInstance().isProcessing(); i++)
                {
                    Thread.Sleep(100);
                }
                page.Clear();
                page.Dashboard.NavemailAlerts();
                Assert.Contains("emailAlertsDefault2", page.WaitFor("PutInnerJS(SettingsSubPanel"));
            }
        }

        [Fact]
        public void ATokenWithFiveSecondsLeftStillReadsTheSubscription()
        {
            // The token expires in 5 seconds. Every other request gets a lead with id 7, which
            // matches the user_id stored below.
            using (TestServer marketo = new TestServer(request => request.Url.AbsolutePath.Contains("token")
                ? "{\"access_token\":\"t\",\"token_type\":\"bearer\",\"expires_in\":\"5\",\"scope\":\"\"}"
                : "{\"requestId\":\"r\",\"success\":true,\"result\":[{\"id\":7,\"email\":\"bob@example.com\",\"unsubscribed\":true,\"subscribedSSDDashboard\":true}]}"))
            using (PageCalls page = new PageCalls())
            {
                Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\NORVENOR\DorsaLia", "MARKETOURL", marketo.Url);
                Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\NORVENOR\DorsaLia", "CurrentEmail", "bob@example.com");
                Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\Software\NORVENOR\DorsaLia", "user_id", 7);
                page.Dashboard.getMarketoInstance().init(page.Dashboard);
                page.Dashboard.getEmailAlertsInstance().init(page.Dashboard);
                page.Dashboard.NavemailAlerts();
                // emailCurrent shows the stored subscription was read even though the token was
                // that close to expiry.
                Assert.Contains("emailCurrent", page.WaitFor("PutInnerJS(SettingsSubPanel"));
            }
        }
    }
}
