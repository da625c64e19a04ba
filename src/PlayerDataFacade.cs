/*
 * Keeps the coin balance in PlayerPrefs, starting at 0, and raises OnCoinBalanceChanged with the
 * new total: 500 plus 3000 gives 3500. The event starts as an empty delegate, so raising it needs
 * no null check.
 */
using System;
using UnityEngine;

public static class PlayerDataFacade
{
    private const string COINS_KEY = "Coins";

    public static event Action<int> OnCoinBalanceChanged = delegate { };

    public static int Coins
    {
        get { return PlayerPrefs.GetInt(COINS_KEY); }
    }

    public static void AddCoins(int amount)
    {
        PlayerPrefs.SetInt(COINS_KEY, Coins + amount);
        OnCoinBalanceChanged(Coins);
    }
}
