/*
 * Checks that a new Form1, started from reset settings, shows an image-bearing sign-in button,
 * hides sign-out and labels the account "Not signed in".
 */
using System.Windows.Forms;
using Xunit;

namespace MacAddress.Tests
{
    public class Form1Tests
    {
        [Fact]
        public void OpensSignedOutWithTheSignInButton()
        {
            // Mono's Reset clears only values already loaded, so load them before resetting.
            _ = MacAddress.Properties.Settings.Default.AccountName;
            MacAddress.Properties.Settings.Default.Reset();
            using (var form = new Form1())
            {
                // A child control's Visible reads false while its form is hidden, so the form must
                // be shown first.
                form.Show();
                var signInButton = form.Controls["signInButton"];
                Assert.True(signInButton.Visible);
                Assert.NotNull(((Button)signInButton).Image);
                Assert.False(form.Controls["signOutButton"].Visible);
                Assert.Equal("Not signed in", form.Controls["accountLabel"].Text);
            }
        }
    }
}
