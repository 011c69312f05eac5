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
        totalSeconds = (int) Mathf.Clamp((float)(DateTime.Now.Subtract(Account.LastLoginDate).TotalSeconds), 0f, (float)Account.PIGGIBANK_SECONDS_PER_LEVEL[Account.PiggiBankLevel]);
        secondsNoBoost = totalSeconds;


        var boostFrom = Account.DoubleCoinsStartDate > Account.LastLoginDate ? Account.DoubleCoinsStartDate : Account.LastLoginDate;
        secondsDoubleCoinsBoost = (int)(Account.DoubleCoinsStartDate.AddSeconds(7200) - boostFrom).TotalSeconds;
        secondsDoubleCoinsBoost = (secondsDoubleCoinsBoost > 0 ? secondsDoubleCoinsBoost : 0);
        var aaa = (int)(boostFrom.AddSeconds(secondsDoubleCoinsBoost) - DateTime.Now).TotalSeconds;
        secondsDoubleCoinsBoost = (aaa > 0 ? secondsDoubleCoinsBoost - aaa : secondsDoubleCoinsBoost);
        secondsDoubleCoinsBoost = Mathf.Clamp(secondsDoubleCoinsBoost, 0, totalSeconds);
        secondsNoBoost = secondsNoBoost - secondsDoubleCoinsBoost;

        var t = TimeSpan.FromSeconds(totalSeconds);
        timeLabel.text = t.ToString("hh\\:mm\\:ss") + "/\n" + TimeSpan.FromSeconds(Account.PIGGIBANK_SECONDS_PER_LEVEL[Account.PiggiBankLevel]).ToString("hh\\:mm\\:ss");
        var sss = Account.FormatCoins(Account.IncomePerSecond * secondsNoBoost + Account.IncomePerSecond * secondsDoubleCoinsBoost * 2);
        goldLabel.text = sss;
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
