/*
 * Stores the ToString("-") form of the buyable gum, buyable character or unlocked-world list in
 * DeviceData as seen, for the index last given to Refresh, and repeats this on each coin balance
 * change while enabled.
 */
using UnityEngine;

public class AvailalbleNewContentObserver : MonoBehaviour
{
	#region Constants
	#endregion

	#region Static Things

	#endregion

	#region InspectorVariables

	#endregion

	#region Variables
	/// <summary>
	/// -1 matches no branch, so a coin change before any Refresh stores nothing.
	/// </summary>
	private int currentIndex = -1;
	#endregion

	#region UnityMethods
	private void OnEnable()
	{
		PlayerDataFacade.OnCoinBalanceChanged += OnCoinsBalanceChanged;
	}

	private void OnDisable()
	{
		PlayerDataFacade.OnCoinBalanceChanged -= OnCoinsBalanceChanged;
	}
	#endregion

	#region Events
	private void OnCoinsBalanceChanged(int coins)
	{
		Refresh(currentIndex);
	}

	public void Refresh(int index)
	{
		currentIndex = index;

		// Any index other than 0, 1 or 2 is only remembered.
		if (currentIndex == 0)//gum
			DeviceData.AvailableGumsSeen = StoredDataHelper.GetAvailableToBuyGums().ToString("-");
		else if (currentIndex == 1)//character
			DeviceData.AvailableCharactersSeen = StoredDataHelper.GetAvailableToBuyCharacters().ToString("-");
		else if (currentIndex == 2)//world
			DeviceData.WorldsSeenInIndicator = StoredDataHelper.GetUnlockedWorldsList().ToString("-");
	}

	#endregion

	#region Functionality

	#endregion
}
