/*
 * Checks that WaitNoticeForm shows its trial strip while the manager is unregistered, and hides it
 * once Registered is set and UpdateColors is applied.
 */
using Xunit;

namespace AlneNex.SlimKeys.Tests
{
    public class SdkTests
    {
        [Fact]
        public void TrialStripShowsWhileNotRegistered()
        {
            TestManager manager = new TestManager();
            using (WaitNoticeForm form = new WaitNoticeForm(manager))
            {
                form.Show();
                Assert.True(form.DisplayTrial);
                manager.Registered = true;
                manager.UpdateColors(form);
                Assert.False(form.DisplayTrial);
                form.Close();
            }
        }
    }
}
