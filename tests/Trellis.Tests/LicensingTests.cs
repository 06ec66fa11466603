using Mint.Client;
using Xunit;

namespace Trellis.Tests;

/// <summary>Licensing is static, so its tests run one after the other in this class, each from a fresh start.</summary>
public class LicensingTests
{
    [Fact]
    public void A_fresh_start_is_refused()
    {
        Licensing.Start(new MintClient());

        Assert.False(Licensing.Full);
        Assert.Equal(LicenceState.NotStarted, Licensing.Status.State);
        Assert.Equal("No licence", Licensing.ShortLabel(Licensing.Status));
    }

    [Fact]
    public async Task Activating_any_key_leaves_it_refused_without_raising_Changed()
    {
        Licensing.Start(new MintClient());
        var raised = 0;
        void Count() => raised++;
        Licensing.Changed += Count;
        try
        {
            // As the licence page does: the result's status is applied whether it worked or not.
            // Unchanged, it raises nothing, so the page's redraw does not wipe the refusal.
            var result = await Licensing.Client.ActivateAsync("TRELLIS-0000-0000-0000", CancellationToken.None);
            Licensing.Set(result.Status);

            Assert.False(result.Success);
            Assert.NotEqual("", result.Message);
            Assert.False(Licensing.Full);
            Assert.Equal(0, raised);
        }
        finally { Licensing.Changed -= Count; }
    }

    [Fact]
    public void Set_raises_Changed_and_Full_follows_the_new_status()
    {
        Licensing.Start(new MintClient());
        var raised = 0;
        void Count() => raised++;
        Licensing.Changed += Count;
        try
        {
            Licensing.Set(new LicenceStatus { State = LicenceState.Licensed, CanRun = true });
            Assert.True(Licensing.Full);
            Assert.Equal("Licensed", Licensing.ShortLabel(Licensing.Status));

            Licensing.Set(new LicenceStatus { State = LicenceState.TrialEnded, CanRun = false });
            Assert.False(Licensing.Full);
            Assert.Equal(2, raised);

            // Reload goes back to what the client says, and tells of it, as after a deactivation.
            Licensing.Reload();
            Assert.Equal(LicenceState.NotStarted, Licensing.Status.State);
            Assert.Equal(3, raised);
        }
        finally { Licensing.Changed -= Count; }
    }
}
