/*
 * Checks that AvailalbleNewContentObserver, on each coin change, writes to DeviceData the content
 * list for the tab last passed to Refresh. Nothing is recorded before the first Refresh, and
 * nothing while the observer is disabled.
 */
using UnityEngine;
using Xunit;

public class NewContentTests : PlayerTest
{
    [Fact]
    public void ACoinChangeRecordsTheContentOfTheTabLastShown()
    {
        AvailalbleNewContentObserver observer = new GameObject().AddComponent<AvailalbleNewContentObserver>();
        PlayerDataFacade.AddCoins(300);
        // No Refresh has run yet, so a coin change records nothing.
        Assert.Equal(string.Empty, DeviceData.AvailableGumsSeen + DeviceData.AvailableCharactersSeen + DeviceData.WorldsSeenInIndicator);

        observer.Refresh(0);
        PlayerDataFacade.AddCoins(300);
        Assert.Equal("0-1-2", DeviceData.AvailableGumsSeen);
        observer.Refresh(1);
        PlayerDataFacade.AddCoins(400);
        Assert.Equal("0-1", DeviceData.AvailableCharactersSeen);
        observer.Refresh(2);
        // The worlds tab reads the unlocked list from PlayerPrefs.
        PlayerPrefs.SetString("UnlockedWorlds", "0-1-2");
        PlayerDataFacade.AddCoins(1);
        Assert.Equal("0-1-2", DeviceData.WorldsSeenInIndicator);

        observer.Refresh(0);
        observer.enabled = false;
        PlayerDataFacade.AddCoins(5000);
        observer.enabled = true;
        observer.Refresh(5);
        PlayerDataFacade.AddCoins(1);
        // The 5000 coins added while disabled go unrecorded. After Refresh(5) the next coin change
        // still updates the gum list.
        Assert.Equal("0-1-2-3", DeviceData.AvailableGumsSeen);
    }
}
