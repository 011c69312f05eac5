/*
 * A unit on the play field that earns coins, wanders and can be dragged. After random delays,
 * Start launches two endless coroutines: one pays Coins every six seconds through AddMoney, and
 * the other tweens the unit to random positions supplied by GameController. Pressing a unit with a
 * negative level raises OnHatched. Pressing any other active unit scales it and plays a sound, and
 * releasing it pays coins and raises OnReleased. The static methods compute per-level income and
 * purchase prices from Account constants and the player's unlocked locations.
 */
using System.Collections;
using UnityEngine;

public class Character : MonoBehaviour
{
    public int level;
    public int locationId;

    public UnityEngine.Transform cachedTransform;

    public TweenScale tweenScale;
    public TweenPosition tweenPosition;

    public UISprite sprite;
    public UILabel amountLabel;

    private const float DELAY_MONEY_TIME = 6;
    TweenPosition tweenRandomMove;
    private const float DELAY_MOVE_TIME = 6;

    public event System.Action<Character> OnDragged;
    public event System.Action<Character> OnReleased;
    public event System.Action<Character> OnHatched;

    bool isActive_;
    /// <summary>
    /// Also turns a UIDragObject on the same object, when one exists, on or off, so an inactive
    /// unit cannot be dragged.
    /// </summary>
    public bool IsCharActive
    {
        get { return isActive_; }
        set
        {
			isActive_ = value;
            var drag = GetComponent<UIDragObject>();
			if (drag != null)
				drag.enabled = value;
        }
    }

    /// <summary>
    /// -1 means the income has not been computed yet. The value is cached on first read, so a later
    /// change to level does not change Coins.
    /// </summary>
    long _coins = -1;
    public long Coins
    {
        get
        {
            if (_coins == -1)
            {
                _coins = CoinsOnLevel(level);
            }
            return _coins;
        }
    }

    /// <summary>
    /// A level beyond the first location is remapped by the order in which its location was
    /// unlocked. Example with MAX_LEVEL[0] = 12: level 26 falls in location 2. If that location is
    /// the second entry in UnlockedLocations, the level becomes 12*1 + 26%12 = 14.
    /// </summary>
    public static long CoinsOnLevel(int level, float mult = Account.PROFIT_MULT)
    {
        int unlockedLevel = WhenWasUnlockedLevel(level);
        if (level > Account.MAX_LEVEL[0])
        {
            level = (Account.MAX_LEVEL[0] * unlockedLevel) + (level % Account.MAX_LEVEL[0] == 0 ? Account.MAX_LEVEL[0] : level % Account.MAX_LEVEL[0]);
        }

        return (long)CoinsOnLevelRaw(level, mult);
    }

    /// <summary>
    /// Returns the index in UnlockedLocations of the location that holds this level. It returns 0
    /// for first-location levels and for locations not in the list.
    /// </summary>
    public static int WhenWasUnlockedLevel(int level)
    {
        int unlockedLevel = 0;
        if (level > Account.MAX_LEVEL[0])
        {
            var location = Mathf.FloorToInt((level - 1) / (float)Account.MAX_LEVEL[0]);
            for (int i = 0; i < Account.UnlockedLocations.Count; i++)
            {
                if (Account.UnlockedLocations[i] == location)
                {
                    unlockedLevel = i;
                    break;
                }
            }
        }

        return unlockedLevel;
    }

    /// <summary>
    /// Level 1 earns 1, and each further level multiplies by mult, so level n earns mult^(n-1). For
    /// example, level 3 with mult 2 earns 4. The recursion depth equals the level.
    /// </summary>
    static double CoinsOnLevelRaw(int level, float mult = Account.PROFIT_MULT)
    {
        if (level <= 0)
            return 0;
        if (level == 1)
        {
            return 1;
        }

        return CoinsOnLevelRaw(level - 1, mult) * mult;
    }

    /// <summary>
    /// The base price is the income formula run with EXPONENTIAL_COST_MULT and scaled by
    /// PRICE_MULT. It is then multiplied by COST_MULT once per unit already bought, truncating to
    /// long after each step.
    /// </summary>
    public static long Price(int level, int boughtAmount)
    {
        long coins = (long)(CoinsOnLevel(level, Account.EXPONENTIAL_COST_MULT) * Account.PRICE_MULT);
        
        while (boughtAmount > 0)
        {
            Debug.Log(boughtAmount);
            boughtAmount--;

            coins = (long)(coins * Account.COST_MULT);
        }
        return coins;
    }

    /// <summary>
    /// A level that has never been bought counts as 0 purchases.
    /// </summary>
    public static long Price(int level)
    {
        var bought = Account.BoughtCharactersAmount.ContainsKey(level) ? Account.BoughtCharactersAmount[level] : 0;
        return Price(level, bought);
    }

    void Awake()
    {
        cachedTransform = transform;
        IsCharActive = true;
    }

    // Use this for initialization
    void Start()
    {
        if (level > 0)
        {
            // Add movement component
            tweenRandomMove = gameObject.AddComponent<TweenPosition>();
            tweenRandomMove.enabled = false;
            // When a wander tween finishes, it is disabled again.
            tweenRandomMove.AddOnFinished(CheckIfRandomMoving);

            // Start move coroutine
            StartCoroutine(Actions.DelayCall(() =>
            {
                // Random start offsets of up to six seconds stagger the wandering and paying of
                // units spawned together.
                StartCoroutine(RepeatRandomMove());
                }, Random.Range(0, DELAY_MOVE_TIME)));

            // Start money gen coroutine
            StartCoroutine(Actions.DelayCall(() =>
            {
                StartCoroutine(RepeatAddMoney());
                }, Random.Range(0, DELAY_MONEY_TIME)));
        }
    }

    void Update()
    {
    }

    bool IsPressed;
    void OnPress(bool state)
    {
        // Any press stops a wander tween in progress, even when the unit is inactive.
        CheckIfRandomMoving();

        if (!IsCharActive)
            return;
        IsPressed = state;

        if (state)
        {
            if (level < 0)
            {
                OnHatched(this);
            }
            else
            {
                tweenScale.PlayForward();
                Sounds.Instance().ClickOnChar();
            }
        }
        else
        {
            AddMoney();
            tweenScale.PlayReverse();

            if (OnReleased != null)
                OnReleased(this);

            // A second OnReleased follows half a second later, but only if the unit is still
            // active at that point.
            StartCoroutine(Actions.DelayCall(() =>
            {
                if (IsCharActive && OnReleased != null)
                    OnReleased(this);
            }, .5f));
        }
    }

    void AddMoney()
    {
        // A floating coin label is spawned under the unit and destroyed after one second.
        Object obj = Resources.Load("UI/CoinsAboveUnit");
        GameObject go = Instantiate(obj, cachedTransform) as GameObject;
        Vector2 size = sprite.localSize;
        go.transform.localPosition = new Vector3(-180, size.y - 50, 0);
        Destroy(go, 1);

        int multiplier = 1;
        // Multiplier example: a top-level unit with a last-char count of 3 starts at 3, a
        // successful 15% roll makes it 6, and an active double-coins timer doubles the final coins
        // again.
        if (level == Account.MAX_LEVEL[locationId])
        {
            // Last char in loc, bonus!
            multiplier = GameController.Instance().AmountOfLastCharsInLoc(level);
        }

        if (Random.Range(0, 100) < 15) // 15% x2
            multiplier *= 2;

        long coins = Coins * multiplier;

        if (GameController.Instance().DoubleCoinsTimer > 0)
            coins *= 2;

        go.GetComponentInChildren<UILabel>().text = Account.FormatCoins(coins);
        Account.Coins += coins;
    }

    IEnumerator RepeatAddMoney()
    {
        while (true)
        {
            yield return new WaitForSeconds(DELAY_MONEY_TIME);

            tweenScale.PlayForward();

            StartCoroutine(Actions.DelayCall(() =>
            {
                if (IsCharActive)
                    tweenScale.PlayReverse();
            }, .2f));

            AddMoney();
        }
    }

    IEnumerator RepeatRandomMove()
    {
        while (true)
        {
            // While the unit is inactive or held, moves are skipped, but the loop keeps waiting
            // and trying again.
            if (IsCharActive && !IsPressed)
            {
                tweenRandomMove.from = transform.localPosition;

                tweenRandomMove.to = GameController.Instance().RandomPositionInPlayScreen(this);

                // The duration is the distance divided by 100, with the distance capped at three
                // sprite widths. With a 200-wide sprite, a 500-unit move takes 5 seconds, while a
                // 900-unit move is capped at 600 and takes 6 seconds.
                tweenRandomMove.duration = (Vector3.ClampMagnitude(tweenRandomMove.to - tweenRandomMove.from, sprite.localSize.x * 3).magnitude / 100);
                tweenRandomMove.ignoreTimeScale = false;

                tweenRandomMove.ResetToBeginning();
                tweenRandomMove.PlayForward();
            }

            // Random selector for instant moving
            yield return new WaitForSeconds(Random.Range(0, 10) < 1 ? 0 : Random.Range(DELAY_MOVE_TIME, DELAY_MOVE_TIME * 3));
        }
    }

    void CheckIfRandomMoving()
    {
        if (tweenRandomMove != null)
            tweenRandomMove.enabled = false;
    }
}
