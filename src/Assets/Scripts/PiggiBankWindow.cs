/*
 * Works out and pays the offline coin bank. Each second since LastLoginDate, up to the cap for the
 * bank level, earns IncomePerSecond, and seconds inside a double-coins boost earn double. OnEnable
 * splits the time into plain and boosted seconds and stores both in fields. Both claim methods pay
 * from those stored values and reset LastLoginDate so counting restarts.
 */
using UnityEngine;
using System;

public class PiggiBankWindow : MonoBehaviour
{
    public UILabel timeLabel;
    public UILabel goldLabel;

    int totalSeconds;
    int secondsNoBoost;
    int secondsDoubleCoinsBoost;
    int totalCoins;

    private void OnEnable()
    {
        totalSeconds = (int) Mathf.Clamp((float)(DateTime.Now.Subtract(Account.LastLoginDate).TotalSeconds), 0f, Account.PIGGIBANK_SECONDS_PER_LEVEL[Account.PiggiBankLevel]);
        secondsNoBoost = totalSeconds;


        // Boosted seconds are the overlap between the time since login and the boost window,
        // counting only time already elapsed. For example, with a login 2 h ago and a 5400 s boost
        // that began 1 h ago, there are 5400 s to the boost's end with 1800 s still to run. That
        // gives 3600 boosted seconds and, with a 7200 s cap, 3600 plain ones.
        var boostFrom = Account.DoubleCoinsStartDate > Account.LastLoginDate ? Account.DoubleCoinsStartDate : Account.LastLoginDate;
        secondsDoubleCoinsBoost = (int)(Account.DoubleCoinsStartDate.AddSeconds(Account.DOUBLE_COINS_TIME) - boostFrom).TotalSeconds;
        secondsDoubleCoinsBoost = (secondsDoubleCoinsBoost > 0 ? secondsDoubleCoinsBoost : 0);
        var secondsBoostLeft = (int)(boostFrom.AddSeconds(secondsDoubleCoinsBoost) - DateTime.Now).TotalSeconds;
        secondsDoubleCoinsBoost = (secondsBoostLeft > 0 ? secondsDoubleCoinsBoost - secondsBoostLeft : secondsDoubleCoinsBoost);
        secondsDoubleCoinsBoost = Mathf.Clamp(secondsDoubleCoinsBoost, 0, totalSeconds);
        secondsNoBoost = secondsNoBoost - secondsDoubleCoinsBoost;

        var t = TimeSpan.FromSeconds(totalSeconds);
        timeLabel.text = t.ToString("hh\\:mm\\:ss") + "/\n" + TimeSpan.FromSeconds(Account.PIGGIBANK_SECONDS_PER_LEVEL[Account.PiggiBankLevel]).ToString("hh\\:mm\\:ss");
        goldLabel.text = Account.FormatCoins(Account.IncomePerSecond * secondsNoBoost + Account.IncomePerSecond * secondsDoubleCoinsBoost * 2);
    }


    public void ClameReward()
    {
        Account.Coins += Account.IncomePerSecond * secondsNoBoost + Account.IncomePerSecond * secondsDoubleCoinsBoost * 2;
        Account.LastLoginDate = DateTime.Now;
        HUD.Instance().OnPiggiBank();
    }


    public void DoubleRewardAds()
    {
        AdsController.Instance().ShowRewardedAds(() => {
            Account.Coins += (Account.IncomePerSecond * secondsNoBoost + Account.IncomePerSecond * secondsDoubleCoinsBoost * 2) * 2;
            Account.LastLoginDate = DateTime.Now;
            HUD.Instance().OnPiggiBank();
            AnalyticsController.CallRewardedAdPiggiBank();
        });
    }
}
