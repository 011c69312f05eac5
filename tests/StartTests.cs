/*
 * Plays a new game, saves it on quit and then checks, after Fresh.Restart, that SavedGameComesBack
 * finds the same state. The first part taps the starting character and sets coins. The second part
 * starts the host again and reads them back.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void NewGameStartsWithHudAndPrivacyWindowAndIsSavedOnQuit()
    {
        if (Fresh.Isolate(this)) return;
        Host.Start();
        Assert.True(Account.IsNewGame);
        Assert.True(HUD.Instance().privacyPolicyWindow.activeSelf);
        Assert.Equal("0", HUD.Instance().nekosLabel.text);
        // A tap on the first character gives 1 neko.
        Host.Run("tap 0");
        Assert.Equal("1", HUD.Instance().nekosLabel.text);
        Assert.Equal("1/s", HUD.Instance().coinsIncomeLabel.text);
        Account.Coins = 1234;
        Host.Run("quit");
        Assert.True(File.Exists(Application.persistentDataPath + "/kawaii.clicker"));
        Fresh.Restart(this, nameof(SavedGameComesBack));
    }

    /// <summary>
    /// Runs after the restart: the saved game opens with the piggy bank shown and without the
    /// privacy window.
    /// </summary>
    public void SavedGameComesBack()
    {
        Host.Start();
        Assert.False(Account.IsNewGame);
        Assert.Equal(1234, Account.Coins);
        Assert.Equal(1, GameController.Instance().location[0].level);
        Assert.False(HUD.Instance().privacyPolicyWindow.activeSelf);
        Assert.True(HUD.Instance().piggiBank.activeSelf);
    }
}
