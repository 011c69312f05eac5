/*
 * Shows the mission screen and runs a timed mission from start to reward. Starting a mission
 * stores its kind and start time on Account. Every later check works out the end as the start plus
 * 6 hours, or 12 for mission3, so progress survives the window closing. OnEnable and Update choose
 * between the mission list and the in-progress panel, and CompleteMission fills the reward screen.
 * ClaimReward pays out, sending mission2 and mission3 through SpawnRewardBox, which pays only
 * after a box is placed; each successful claim resets the mission to noMission.
 */
using UnityEngine;
using System.Linq;

public class MissionsWindow : MonoBehaviour
{
    /// <summary>
    /// Raised after the mission has been stored on Account and the in-progress panel shown; it may
    /// have no subscribers.
    /// </summary>
    public event System.Action OnMissionStarted;

    /// <summary>
    /// Reward sizes in seconds of income, 3 hours and 6 hours, multiplied by IncomePerSecond
    /// whenever they are shown or paid. With 10 coins per second, REWARD_GOLD_1 gives 108000 coins.
    /// </summary>
    private const int REWARD_GOLD_1 = 3 * 60 * 60;
    private const int REWARD_GOLD_2 = 6 * 60 * 60;
    /// <summary>
    /// Flat neko rewards for mission1 and mission3; mission2 gives none.
    /// </summary>
    private const int REWARD_NEKO_1 = 5;
    private const int REWARD_NEKO_2 = 10;

    public GameObject missionsList;
    public GameObject missionInProgress;
    public GameObject rewardScreen;
    public GameObject missionAdsButton;
    public GameObject missionCollectButton;
    public UILabel gold1;
    public UILabel gold2;
    public UILabel gold3;
    public UILabel rewardGold;
    public UILabel rewardNeko;
    public UILabel rewardBox;
    public UILabel timeLabel;

    private void OnEnable()
    {
        // The first two labels show the 3-hour amount and the third the 6-hour amount, the same
        // figures CompleteMission later shows for the matching missions.
        gold1.text = gold2.text = Account.FormatCoins(Account.IncomePerSecond * REWARD_GOLD_1);
        gold3.text = Account.FormatCoins(Account.IncomePerSecond * REWARD_GOLD_2);

        if (Account.MissionsInProgress == AccountStorableData.MissionsInProgress.noMission)
        {
            missionsList.SetActive(true);
            missionInProgress.SetActive(false);
            rewardScreen.SetActive(false);
        }
        else
        {
            float missionTimeHours;
            // The same duration rule appears in Update and GetRemainingSecondsMissionTime: 12
            // hours for mission3 and 6 for any other value. All three copies must stay in step.
            if (Account.MissionsInProgress == AccountStorableData.MissionsInProgress.mission3)
                missionTimeHours = 12;
            else
                missionTimeHours = 6;

            System.DateTime missionStartTime = Account.MissionStartDate;
            // The end must be strictly earlier than now. A 6-hour mission started at 10:00 counts
            // as complete only just after 16:00.
            bool missionComplete = missionStartTime.AddHours(missionTimeHours) < System.DateTime.Now;
            SetMissionContent(missionComplete);
        }
    }

    /// <summary>
    /// Switches to the in-progress panel and shows the ad button while the mission runs or the
    /// collect button once it is finished. It picks the Car texture for missions other than
    /// mission3 and Car2 for mission3. It leaves rewardScreen as it is, so a reward screen opened
    /// by CompleteMission stays up.
    /// </summary>
    private void SetMissionContent(bool isCompleted)
    {
        missionsList.SetActive(false);
        missionInProgress.SetActive(true);

        missionAdsButton.SetActive(!isCompleted);
        missionCollectButton.SetActive(isCompleted);

        // These Find paths must match the panel's child hierarchy. Find returns null for a wrong
        // path, and reading gameObject from it then throws.
        missionInProgress.transform.Find("MissionInProgressPanel/Car").gameObject.GetComponent<UITexture>().enabled = !(Account.MissionsInProgress == AccountStorableData.MissionsInProgress.mission3);
        missionInProgress.transform.Find("MissionInProgressPanel/Car2").gameObject.GetComponent<UITexture>().enabled = (Account.MissionsInProgress == AccountStorableData.MissionsInProgress.mission3);

        // A finished mission freezes the car. A running one starts its scroll and tween after a
        // 1-second delay, run as a coroutine on this component, so disabling the component within
        // that second cancels the start.
        if (isCompleted)
            CarAnimationSetActive(false);
        else
            StartCoroutine(Actions.DelayCall(() => CarAnimationSetActive(true), 1f));
    }


    /// <summary>
    /// Polls every frame while the component is enabled and writes the countdown. Once time is up,
    /// it switches to the collect state and lights the exclamation marks on the map and missions
    /// buttons unless those windows are open. These steps repeat on every frame after completion.
    /// </summary>
    public void Update()
    {
        if (Account.MissionsInProgress == AccountStorableData.MissionsInProgress.noMission)
            return;

        float missionTimeHours;
        if (Account.MissionsInProgress == AccountStorableData.MissionsInProgress.mission3)
            missionTimeHours = 12;
        else
            missionTimeHours = 6;

        System.DateTime missionStartTime = Account.MissionStartDate;
        bool missionComplete = missionStartTime.AddHours(missionTimeHours) < System.DateTime.Now;

        if (!missionComplete)
        {
            // The hh format covers only 0–23 hours, which is enough because the longest mission is
            // 12 hours.
            timeLabel.text = I18n.GetString("ui.quests_remaining_time") + " " + missionStartTime.AddHours(missionTimeHours).Subtract(System.DateTime.Now).ToString("hh\\:mm\\:ss");
        }
        else
        {
            timeLabel.text = "00:00:00";

            SetMissionContent(true);

            if (!HUD.Instance().mapWindow.activeSelf)
                HUD.Instance().mapButtonExclMark.SetActive(true);

            if (!HUD.Instance().missionWindow.activeSelf)
                HUD.Instance().missionsButtonExclMark.SetActive(true);
        }
    }

    /// <summary>
    /// Passing true makes GetComponentsInChildren include inactive children, so their scripts are
    /// also toggled and stay in step once shown.
    /// </summary>
    private void CarAnimationSetActive(bool value)
    {
        var scrollCar = missionInProgress.GetComponentsInChildren<ScrollUVcs>(true);
        foreach (var script in scrollCar)
            script.enabled = value;

        // New car animation
        var tweenPosition = missionInProgress.GetComponentsInChildren<TweenPosition>(true);
        foreach (var tween in tweenPosition)
            tween.enabled = value;
    }

    /// <summary>
    /// Button entry points. The number passed becomes the mission enum value in StartMission.
    /// </summary>
    public void StartMission1()
    {
        StartMission(1);
    }

    public void StartMission2()
    {
        StartMission(2);
    }

    public void StartMission3()
    {
        StartMission(3);
    }

    /// <summary>
    /// The ad reward moves the start time back by one hour, which cuts the remaining time by one
    /// hour. The change happens only in the success callback. For example, a 6-hour mission started
    /// at 10:00 ends at 15:00 after one ad.
    /// </summary>
    public void MissionTimeAds()
    {
        AdsController.Instance().ShowRewardedAds(() => {
            Account.MissionStartDate = Account.MissionStartDate.AddSeconds(-3600);
            AnalyticsController.CallRewardedAdMission();
        });
    }

    /// <summary>
    /// Opens and animates the reward screen and fills its labels; nothing is paid here. mission1
    /// shows 3 hours of income and 5 nekos, mission2 3 hours and one box, and mission3 6 hours, 10
    /// nekos and one box. The amounts use the current IncomePerSecond, as ClaimReward does.
    /// </summary>
    public void CompleteMission()
    {
        rewardScreen.SetActive(true);
        HUD.TweenWindow(rewardScreen);

        switch (Account.MissionsInProgress)
        {
            case AccountStorableData.MissionsInProgress.noMission:
                break;

            case AccountStorableData.MissionsInProgress.mission1:
                rewardGold.text = Account.FormatCoins(Account.IncomePerSecond * REWARD_GOLD_1);
                rewardNeko.text = REWARD_NEKO_1.ToString();
                rewardBox.text = "0";
                break;

            case AccountStorableData.MissionsInProgress.mission2:
                rewardGold.text = Account.FormatCoins(Account.IncomePerSecond * REWARD_GOLD_1);
                rewardNeko.text = "0";
                rewardBox.text = "x1";
                break;

            case AccountStorableData.MissionsInProgress.mission3:
                rewardGold.text = Account.FormatCoins(Account.IncomePerSecond * REWARD_GOLD_2);
                rewardNeko.text = REWARD_NEKO_2.ToString();
                rewardBox.text = "x1";
                break;
        }
    }

    /// <summary>
    /// Pays mission1 at once. For mission2 and mission3 a box must be spawned first. If no location
    /// from index 1 on holds characters, location 0 is used without asking; otherwise the player
    /// picks a location through HUD.AskNextLocation. Coins, nekos and the reset to noMission happen
    /// inside SpawnRewardBox, so a refused spawn leaves the mission claimable.
    /// </summary>
    public void ClaimReward()
    {
        switch (Account.MissionsInProgress)
        {
            case AccountStorableData.MissionsInProgress.noMission:
                break;

            case  AccountStorableData.MissionsInProgress.mission1:
                // The mission is reset before the HUD refresh, so anything the refresh reads
                // already shows noMission.
                Account.Coins += Account.IncomePerSecond * REWARD_GOLD_1;
                Account.Nekos += REWARD_NEKO_1;
                Account.MissionsInProgress = AccountStorableData.MissionsInProgress.noMission;
                CloseMissionsCollectRewardWindow();
                HUD.Instance().OnMissionsWindow();
                Sounds.Instance().BuySuccess();
                AnalyticsController.CompletedMission(1);
                break;

            case AccountStorableData.MissionsInProgress.mission2:
                bool isNoCharsInOtherLocations = true;
                // Index 0 is skipped, so only the other locations decide whether the player is
                // asked to choose.
                for (int i = 1; i < (int)MapLocation.MapLocationType.Count; i++)
                {
                    if (Account.MapLocationData[i].charactersList.Count != 0)
                    {
                        isNoCharsInOtherLocations = false;
                        break;
                    }
                }

                if (isNoCharsInOtherLocations)
                {
                    SpawnRewardBox(0, AccountStorableData.MissionsInProgress.mission2);
                }
                else
                {
                    // The second callback is empty, so that path leaves the mission unclaimed.
                    HUD.Instance().AskNextLocation((selectedLoc) =>
                    {
                        SpawnRewardBox(selectedLoc, AccountStorableData.MissionsInProgress.mission2);
                    }, 
                    () =>
                    { /* no char in select location */});
                }
                break;

            case AccountStorableData.MissionsInProgress.mission3:
                bool isNoCharsInOtherLocations3 = true;
                for (int i = 1; i < (int)MapLocation.MapLocationType.Count; i++)
                {
                    if (Account.MapLocationData[i].charactersList.Count != 0)
                    {
                        isNoCharsInOtherLocations3 = false;
                        break;
                    }
                }

                if (isNoCharsInOtherLocations3)
                {
                    SpawnRewardBox(0, AccountStorableData.MissionsInProgress.mission3);
                }
                else
                {
                    HUD.Instance().AskNextLocation((selectedLoc) =>
                    {
                        SpawnRewardBox(selectedLoc, AccountStorableData.MissionsInProgress.mission3);
                    }, 
                    () =>
                    { /* no char in select location */});
                }
                break;
        }
    }

    /// <summary>
    /// Places a reward box in the chosen location, based on its strongest character. It then pays
    /// the mission's coins (plus nekos for mission3), clears the mission and refreshes the HUD. It
    /// returns early with a popup and pays nothing when the location is empty or has no room.
    /// </summary>
    private void SpawnRewardBox(int selectedLoc, AccountStorableData.MissionsInProgress missionType)
    {
        GameController.Instance().SaveCharacters(); // в лесу удаление с карты существ происходит отложенно,
        // т.к. данные о существах обновляются только при выходе из городка
        // Из-за этого весь дальнейший код работает со старыми данными
        // что приводит к ошибкам. Решение - в ресете приложения сохранить данные существ
        // Войдя в резет, город сначала выгружает существ из памяти, затем
        // обновляет данные.


        if (Account.MapLocationData[selectedLoc].charactersList.Count == 0)
        {
            HUD.Instance().OnPopupNoCharsInLoc();
            return; // не достаточно существ в локации для мисии
        }
        // Each list entry is treated as a character level. The empty check above is required
        // because Max throws on an empty sequence.
        int spawnCharLevel = Account.MapLocationData[selectedLoc].charactersList.Max((r) => r); // спавним коробку из самого сильного существа в локации
        // For example, with MAX_LEVEL 10 for a forest location and a strongest character of 10,
        // the box uses level 9; on Shore it stays at 10.
        if (selectedLoc != (int) MapLocation.MapLocationType.Shore && spawnCharLevel == Account.MAX_LEVEL[selectedLoc])
        {
            spawnCharLevel--; // кроме ->берега<- локаций. На берег спавн коробки с максимального существа в локации
        }

        // Space is checked with the positive level, before the sign is flipped.
        if (!GameController.Instance().IsEnoughSpaceInLocation(spawnCharLevel, selectedLoc))
        {
            HUD.Instance().OnTooManyCharsWindow();
            return; // остнется 7 существ (не достаточно мест)
        }

        // SpawnCharacter receives the level negated, so 9 becomes -9.
        spawnCharLevel = -spawnCharLevel;

        GameController.Instance().SpawnCharacter(spawnCharLevel, selectedLoc);
        if (missionType == AccountStorableData.MissionsInProgress.mission2)
        {
            Account.Coins += Account.IncomePerSecond * REWARD_GOLD_1;
            AnalyticsController.CompletedMission(2);
        }
        else if (missionType == AccountStorableData.MissionsInProgress.mission3)
        {
            Account.Coins += Account.IncomePerSecond * REWARD_GOLD_2;
            Account.Nekos += REWARD_NEKO_2;
            AnalyticsController.CompletedMission(3);
        }
        Account.MissionsInProgress = AccountStorableData.MissionsInProgress.noMission;
        CloseMissionsCollectRewardWindow();
        HUD.Instance().OnMissionsWindow();
        Sounds.Instance().BuySuccess();
    }

    /// <summary>
    /// Casts the number straight to the enum, so 1, 2 and 3 must equal the underlying values of
    /// mission1, mission2 and mission3. Every completion check later measures from the DateTime.Now
    /// stored here.
    /// </summary>
    private void StartMission(int i)
    {
        Sounds.Instance().StartMission();
        Account.MissionsInProgress = (AccountStorableData.MissionsInProgress) i;
        Account.MissionStartDate = System.DateTime.Now;
        SetMissionContent(false);
        if (OnMissionStarted != null)
            OnMissionStarted();
    }

    public void CloseMissionsCollectRewardWindow()
    {
        rewardScreen.SetActive(false);
    }

    /// <summary>
    /// Returns the seconds left in the current mission, or -1 once it is over. It does not check
    /// MissionsInProgress, so noMission takes the 6-hour branch from the stored start date. The
    /// cast to int drops fractions: 90.7 seconds left returns 90.
    /// </summary>
    public static int GetRemainingSecondsMissionTime()
    {
        float missionTimeHours;
        if (Account.MissionsInProgress == AccountStorableData.MissionsInProgress.mission3)
            missionTimeHours = 12;
        else
            missionTimeHours = 6;

        System.DateTime missionStartTime = Account.MissionStartDate;
        bool missionComplete = missionStartTime.AddHours(missionTimeHours) < System.DateTime.Now;

        if (missionComplete)
            return -1; // т.е. миссия уже завершена

        return (int)((missionStartTime.AddHours(missionTimeHours) - System.DateTime.Now).TotalSeconds);
    }
}
