using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Xunit;
using static BriroVia.Tests.ScreenText;

namespace BriroVia.Tests
{
    /// <summary>
    /// The autosave and the load at start (through the app's own provider), the setup reply to the other
    /// apps, a room opened from another app's link, the logs and crash reports, the install ping and the news banner.
    /// </summary>
    public class SaveAndSetupTests
    {
        // The rooms i12_left (column 120) and i12_right (121); a block on the floor of i12_left.
        const string Play = "wait 2\ntap 824 568\nwait 3\n";
        const string MoveBlock = "drag 430 720 700 720\nwait 1\n";
        const string Right = "tap 994 300\nwait 3\n";
        const string Left = "tap 30 300\nwait 3\n";
        // Back to the title, Back again: the app leaves (to the background), and its worker saves the house.
        const string Quit = "back\nwait 1\nback\nwait 1\n";
        const string Provider = "content://com.brirovia.school.provider";


        static bool BlockAt(HostRun run, int x) => run.LastScreen.Any(l => l.Contains("\"i12_block.png\" at (" + x + ",720)"));

        [Fact]
        public void AMovedObjectIsWhereItWasLeftAfterARestart()
        {
            // the house is saved at the start; the room change comes less than 15 s after that and saves nothing;
            // leaving the app after 15 s (by the clock) saves it
            var first = new HostRun().StartIn(120, 0).Run(Play + MoveBlock + Right + "sleep 16\n" + Quit);
            Assert.Equal(0, first.ExitCode);
            string log = AppLog(first);
            int tooRecent = log.IndexOf("Saved too recently", StringComparison.Ordinal);
            Assert.True(tooRecent > 0, log);
            Assert.Contains("Saved the house diff", log.Substring(tooRecent));

            var second = new HostRun(first.DataDir).Run(Play + Left + "show\n");
            Assert.True(BlockAt(second, 700), string.Join("\n", second.LastScreen));
            // read back through this app's provider
            Assert.Contains("Reading diff: " + Provider + "/Content.0.dmp.gzip", AppLog(second));
        }

        [Fact]
        public void AChangeMadeWithin15SecondsOfTheLastSaveIsNotSaved()
        {
            var first = new HostRun().StartIn(120, 0).Run(Play + MoveBlock + Right + Quit);
            var second = new HostRun(first.DataDir).Run(Play + Left + "show\n");
            Assert.True(BlockAt(second, 430), string.Join("\n", second.LastScreen));
        }

        [Fact]
        public void AtTheStartTheLoaderWaitsUntilAFreshWriteLockIs15SecondsOld()
        {
            var first = new HostRun().StartIn(120, 0).Run(Play);
            // a save in progress (of this app or a sibling) 13 s ago left its lock
            File.WriteAllText(Path.Combine(first.DataDir, "files", "timestamp.txt"),
                DateTime.Now.AddSeconds(-13).ToString(new CultureInfo("en-US")) + "\n");
            // (the loader waits by the clock: the game runs that long by the clock too)
            var second = new HostRun(first.DataDir).Run("sleep 3\n" + Play + "show\n");
            string log = AppLog(second);
            Assert.Contains("Sleep: ", log);
            Assert.Contains("Diff data size", log.Substring(log.LastIndexOf("Sleep: ", StringComparison.Ordinal)));
            Assert.Contains(second.LastScreen, l => l.Contains("\"i12_block.png\""));
        }

        [Fact]
        public void TheSetupActivityAnswersOkWithTheProviderAndBringsBackTheAppThatAsked()
        {
            // this app asks (the request's last part names the app to return to)
            var run = new HostRun().Run("wait 2\nshow\n",
                "--activity", "com.brirovia.school.SETUP_PROVIDER_ACTIVITY", "--extra", "targetApp=setup/com.brirovia.school");
            Assert.Equal(0, run.ExitCode);
            Assert.Contains("result: Ok " + Provider, run.LastScreen);
            Assert.Contains(run.LastScreen, l => l.Contains("\"play_button.png\""));
        }

        [Fact]
        public void AnotherAppsLinkOpensItsRoomWithoutTheTitleScreen()
        {
            var run = new HostRun().Run("wait 3\nshow\n", "--extra", "launchData=room/121/0/0");
            Assert.Contains(run.LastScreen, l => l.Contains("\"i12_right.png\""));
            Assert.DoesNotContain(run.LastScreen, l => l.Contains("\"play_button.png\""));
        }

        [Fact]
        public void TheLogIsKeptForTheNextStartAndACrashIsReportedWithIt()
        {
            // a link with a room that is no number: the app crashes at its start
            var crashed = new HostRun().Run("wait 1\n", "--extra", "launchData=room/x/0");
            Assert.NotEqual(0, crashed.ExitCode);
            Assert.Contains("appcenter: event App Started", crashed.Log);
            string crashedLog = AppLog(crashed);
            Assert.Contains("Launched mytaltevio", crashedLog);

            var next = new HostRun(crashed.DataDir).Run("wait 1\n");
            // the last run's log moved aside for the report; the report carries it
            Assert.Equal(crashedLog, AppLog(next, "Log.txt"));
            Assert.Contains("appcenter: crash System.FormatException", next.Log);
            Assert.Contains("attachments=Log.txt (" + crashedLog.Length + " chars)", next.Log);
            Assert.Contains("appcenter: event Crash reported", next.Log);
        }

        [Fact]
        public void TheInstallPingIsSentOnceAndTheBannerFadesInOnWifi()
        {
            byte[] banner = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Assets", "Content", "Objects", "i12_block.png"));
            var requests = new List<string>();
            int port = 18000 + new Random().Next(2000);
            using (var server = new HttpListener())
            {
                server.Prefixes.Add("http://*:" + port + "/");
                server.Start();
                var serving = new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            HttpListenerContext context = server.GetContext();
                            lock (requests)
                            {
                                requests.Add("http://" + context.Request.Url.Host + context.Request.Url.PathAndQuery);
                            }
                            byte[] body = context.Request.Url.Host.StartsWith("news") ? banner : new byte[] { (byte)'o', (byte)'k' };
                            context.Response.OutputStream.Write(body, 0, body.Length);
                            context.Response.Close();
                        }
                    }
                    catch (HttpListenerException)
                    {
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                });
                serving.Start();
                var first = new HostRun();
                first.Environment["http_proxy"] = "http://127.0.0.1:" + port;
                // (the answer comes by the clock: the game runs by the clock too, a screen every 0.2 s)
                first.Run(string.Concat(Enumerable.Repeat("sleep 0.2\nshow\n", 10)) + "wait 2\nshow\n", "--wifi");
                var second = new HostRun(first.DataDir);
                second.Environment["http_proxy"] = "http://127.0.0.1:" + port;
                second.Run("wait 2\n", "--wifi");
                server.Stop();

                lock (requests)
                {
                    Assert.Single(requests, r => r.StartsWith("http://install.brirovia.example/ping?"));
                    Assert.Equal(2, requests.Count(r => r.StartsWith("http://news.brirovia.example/banner?locale=en-US&")));
                }
                // the banner's sprite: fading in, then shown
                Assert.Contains(first.Screens, screen => screen.Any(l => l.Contains("CCSprite at ") && l.Contains("size 60x60 opacity=")));
                Assert.Contains(first.LastScreen, l => l.Contains("CCSprite at ") && l.EndsWith("size 60x60"));
            }
        }
    }
}
