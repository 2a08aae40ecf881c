/*
 * Checks that the app keeps its UI thread free while the service answers slowly. Each step runs on
 * a worker thread while the test thread keeps timing empty calls onto the UI thread. The longest
 * such wait must stay under 1 s, half of the 2 s service delay.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using static LoyaltyApp.Tests.TestPhone;

namespace LoyaltyApp.Tests
{
    public class SlowServiceTests
    {
        /// <summary>Runs the step while the service takes 2 s to answer; returns the longest the UI thread kept a tap waiting meanwhile.</summary>
        static long LongestWait(Func<string> step)
        {
            // Gecikme is the service's delay in milliseconds before it answers.
            Service.Gecikme = 2000;
            try
            {
                var run = Task.Run(step);
                long longest = 0;
                while (!run.IsCompleted)
                {
                    var watch = Stopwatch.StartNew();
                    // An empty action returns only once the UI thread is free, so its elapsed time
                    // is how long a tap would have waited.
                    Phone.Ui.Invoke(() => { });
                    longest = Math.Max(longest, watch.ElapsedMilliseconds);
                    Thread.Sleep(50);
                }
                Assert.Empty(Phone.Errors);
                return longest;
            }
            finally
            {
                // The delay is reset even when the step or an assertion fails, so later tests get
                // a prompt service.
                Service.Gecikme = 0;
            }
        }

        [Fact]
        public void A_slow_service_never_freezes_the_screen()
        {
            Start();
            Do("type PhoneNumberLabel 5321234567", "tap DEVAM");
            Do("type DogrulamaKodu " + SmsCode("5321234567"));
            Assert.InRange(LongestWait(() => Do("tap DEVAM")), 0, 1000);
            Assert.InRange(LongestWait(() => Start(keepAccount: true)), 0, 1000);
            Assert.InRange(LongestWait(() => Do("tap ic_action_person_pin.png")), 0, 1000);
            Do("tap ic_action_coinicon.png");
            Assert.InRange(LongestWait(() => Do("tap Kartlar")), 0, 1000);
            // The cards loaded during the slow step must still be on the screen afterwards.
            Assert.Contains("Kahve Kartı", Do("show"));
        }
    }
}
