/*
 * Runs three slot reels made of cloned UI items and scores where they land. Awake stacks five
 * random clones on each reel. startSpinning resets per-spin state and starts two coroutines:
 * spiningTest slides items down on a timed speed curve, and moveItemsOnTop recycles the lowest
 * item to the top with a new type. Once a reel's stop time has passed and its trigger fires,
 * bounceTest and bounceTestBack snap it onto rows, and the last unheld reel sets
 * SPINNING_FINISHED. The check methods then match the bottom three items of each reel against
 * paylinePattern and update GameController's multipliers, free spins or BONUS_GAME, while the
 * payline methods toggle line objects and their paired side buttons.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;
using DigitalRuby.FastLineRenderer;

public class GameBarsController : MonoBehaviour {

    /// <summary>
    /// Three panels. Their anchored x positions become the reels' x positions, and the first
    /// panel's height sets the row spacing, so initData needs at least three entries.
    /// </summary>
    public GameObject[] bubonPanels;

    /// <summary>
    /// Per-reel trigger objects; spiningTest starts a reel's bounce only once the matching
    /// TriggerScript reports triggered after that reel's stop time.
    /// </summary>
    [SerializeField]
    private GameObject trigger0, trigger1, trigger2;

    // script accesses
    private TriggerScript[] triggerScript;

    //data
    private float[] B_REFPOINT_X = new float[NUM_OF_BARS];
    /// <summary>
    /// Panel geometry is read once in initData. B_HEIGHT_THIRD is the gap between neighbouring
    /// items, and B_REFPOINT_Y is fixed at 0, so after a bounce the rows sit at -B_HEIGHT_THIRD, 0
    /// and B_HEIGHT_THIRD.
    /// </summary>
    private float B_WIDTH, B_HEIGHT, B_WIDTH_THIRD, B_HEIGHT_THIRD, B_REFPOINT_Y;
    /// <summary>
    /// Count of templates that random picks choose from; initData sets it from spinItems.Count only
    /// while it is still 0.
    /// </summary>
    private int NUM_OF_LOADED_ITEMS;
    private const int NUM_OF_GENERATED_ITEMS = 5; //cant be less than 5
    /// <summary>
    /// Size of the first template. I_HEIGHT decides how far below the panel an item must fall
    /// before it is recycled, and how far reels dip when they bounce.
    /// </summary>
    private float I_WIDTH, I_HEIGHT;
    private const int NUM_OF_BARS = 3;

    /// <summary>
    /// Templates; every reel item is a clone of one of these. Random picks index this list by
    /// position, so its order matters for the forced tutorial picks.
    /// </summary>
    public List<GameObject> spinItems                       = new List<GameObject>();
    /// <summary>
    /// One payline object per pattern row: index i lines up with paylinePattern[i], and the select
    /// methods touch indices 0 to 8.
    /// </summary>
    public List<GameObject> payLines                        = new List<GameObject>();
    /// <summary>
    /// Side buttons are indexed through buttonPairs, not by payline number.
    /// </summary>
    public List<Button> leftButtonLines                     = new List<Button>();
    public List<Button> rightButtonLines                    = new List<Button>();
    /// <summary>
    /// Each reel's items, ordered from lowest to highest. Spinning moves index 0 to the end, so
    /// indices 0 to 2 are the rows that the payline, scatter and chest checks read.
    /// </summary>
    private List<RectTransform>[] bar                       = new List<RectTransform>[] { new List<RectTransform>(), new List<RectTransform>(), new List<RectTransform>() };
    /// <summary>
    /// Maps a payline index to a left-side button index; linePairButtonOn derives the right-side
    /// index from it.
    /// </summary>
    private int[] buttonPairs                               = { 4, 1, 7, 0, 8, 3, 5, 2, 6 };
    /// <summary>
    /// One parent per reel for its clones; refillSingleBar parents with worldPositionStays false,
    /// so clone positions are local to the container.
    /// </summary>
    public List<GameObject> spinItemsContainer;
    /// <summary>
    /// Shared cursor: spiningTest leaves it on the reel item where the reel stopped, and
    /// moveItemOnTop moves whatever it points to.
    /// </summary>
    private RectTransform tempRectTransform;
    //vectors
    private Vector2 velocity = Vector2.zero;
    /// <summary>
    /// Reused every frame to hold an item's position one row lower, which is the target passed to
    /// SuperSmoothLerp.
    /// </summary>
    private Vector2 targetPositionVector;

    //arrays of speeds
    private static float MINIMUM_SPEED = 1.5f;
    /// <summary>
    /// Speed bounds for the reels. initData multiplies these static values by 3.24 on each call, so
    /// after one call they are 4.86 and 32.4, shared by every instance.
    /// </summary>
    private static float MAXIMUM_SPEED = 10;
    /// <summary>
    /// Per-reel speed fed to SuperSmoothLerp; resetForNewSpin refills it with the scaled minimum.
    /// </summary>
    private float[] currentSpeed = new float[] {MINIMUM_SPEED,MINIMUM_SPEED,MINIMUM_SPEED};

    /// <summary>
    /// Played during a spin; spiningTest pauses and resumes it as the game enters and leaves
    /// PAYTABLE or MENU.
    /// </summary>
    public AudioSource spinSound;

    //state holder array - main state could be merged with one of these
    //each index represents one bar
    public static bool[] stopSpin = new bool[NUM_OF_BARS]; //i used stop spin but it doesnt have to work that way, 
                                                 //but stop cant be working with just start, so i modified it

    public bool BONUS_GAME = false;

    /// <summary>
    /// Scratch holders reused by getRandomItemType.
    /// </summary>
    private ItemDefinition tempRandomItemDefinition;
    private AnimationScriptItem animTemp;

    private Vector2 moveOnTopPosition;

    /// <summary>
    /// Seconds spent spinning, with paused time excluded; getRandomItemType reads it to time the
    /// tutorial overrides.
    /// </summary>
    private float timeSpinning;

    //times
    private const float SEC_TO_FULL_SPEED = 0.5f;
    /// <summary>
    /// Spin timeline: speed ramps to maximum over the first 0.5 s. Reel r starts slowing at 1.5 + r
    /// s and is flagged to stop at 3.5 + r s, so reels 0, 1 and 2 stop at 3.5, 4.5 and 5.5 s.
    /// </summary>
    private const float SEC_AT_FULL_SPEED = 1.5f;
    private const float SEC_DIFF_BETWEEN_BARS = 1f;
    private const float SEC_TO_LOW_SPEED = 3.5f; //this data says how long it takes to be on low speed
    
    /// <summary>
    /// Remembers whether spinSound was paused, so spiningTest pauses or resumes it only when the
    /// state changes.
    /// </summary>
    private bool wasPaused;
    /// <summary>
    /// Equals 1.8 s with the constants above. From then on, plus one second per reel, tutorial
    /// spins force chosen item types.
    /// </summary>
    private float TUTORIAL_FORCE_ITEMS_TIME = SEC_TO_FULL_SPEED + SEC_AT_FULL_SPEED - 0.2f;

    //PAYLINES
    int[][] paylinePattern = {
            new int[] {1,1,1},
            new int[] {2,2,2},
            new int[] {0,0,0},
            new int[] {2,1,0},
            new int[] {0,1,2},
            new int[] {1,2,1},
            new int[] {1,0,1},
            new int[] {2,1,2},
            new int[] {0,1,0}
    };

    /// <summary>
    /// Set when the last reel finishes its bounce; resetForNewSpin clears it.
    /// </summary>
    private bool bounceCompleted;

    /// <summary>
    /// skipCycle stops spiningTest from moving a reel once its bounce starts. bounced lets
    /// bounceBarAtEnd start at most one bounce per reel per spin, and lets LineButtonsAnimation
    /// detect the end of the spin.
    /// </summary>
    private bool[] skipCycle = new bool[NUM_OF_BARS];
    private bool[] bounced = new bool[NUM_OF_BARS];

    /// <summary>
    /// Kept so that a new hide timer can cancel a pending one instead of several timers hiding the
    /// lines.
    /// </summary>
    Coroutine hidePaylinesCoroutine;

    // Use this for initialization
    public void Awake () {
        // initBar uses the geometry and item count that initData sets, so initData must run first.
        initData();
        initBar();
        deselectAllPaylines();
    }

    public void Start() {
        // Shows all nine lines at startup without starting the hide timer, so they stay visible
        // until another payline call hides them.
        selectAllPaylines(false);
    }

    private void initData() {
        B_REFPOINT_X[0] = bubonPanels[0].GetComponent<RectTransform>().anchoredPosition.x;
        B_REFPOINT_X[1] = bubonPanels[1].GetComponent<RectTransform>().anchoredPosition.x;
        B_REFPOINT_X[2] = bubonPanels[2].GetComponent<RectTransform>().anchoredPosition.x;
        B_REFPOINT_Y = 0;
        B_HEIGHT = bubonPanels[0].GetComponent<RectTransform>().rect.height;
        B_HEIGHT_THIRD = B_HEIGHT / 3;

        if (spinItems.Count > 0 && NUM_OF_LOADED_ITEMS == 0) {
            NUM_OF_LOADED_ITEMS = spinItems.Count;
        }
        if (I_HEIGHT == 0 || I_WIDTH == 0) {
           I_HEIGHT = spinItems[0].GetComponent<RectTransform>().rect.height;
           I_WIDTH = spinItems[0].GetComponent<RectTransform>().rect.width;
        }
        
        Log.l("Retrieved: " + spinItems.Count + " children");
        
        triggerScript = new TriggerScript[]
        {
            trigger0.GetComponent<TriggerScript>(),
            trigger1.GetComponent<TriggerScript>(),
            trigger2.GetComponent<TriggerScript>()
        };
        
        MINIMUM_SPEED *= 3.24f; //magical number, constant thing 
        MAXIMUM_SPEED *= 3.24f;
    }

    private void initBar() {
        //populate players with items
        for (int reel = 0; reel < NUM_OF_BARS; reel++) {
            // Each reel's lowest item starts one row below the reference point, so five items
            // occupy -B_HEIGHT_THIRD up to B_HEIGHT in steps of B_HEIGHT_THIRD.
            var x = B_REFPOINT_X[reel];
            var y = B_REFPOINT_Y-B_HEIGHT_THIRD;
            refillSingleBar(reel, x, y, NUM_OF_GENERATED_ITEMS);
        }
    }

    //resets only model - the turn state, play state is being changed elsewhere
    public void resetForNewSpin() {
        Log.l("Reset for new spin");

        // New arrays each spin. stopSpin is static, so the reset reaches every instance.
        stopSpin = new bool[] { false, false, false };
        bounced = new bool[] { false, false, false, };
        skipCycle = new bool[] { false, false, false };
        BONUS_GAME = false;
        bounceCompleted = false;

        currentSpeed = new float[] { MINIMUM_SPEED, MINIMUM_SPEED, MINIMUM_SPEED };

        // Pause totals are zeroed because timeSpinning subtracts wholePauseTime; a leftover value
        // would shift every reel's ramp and stop times.
        GameController.pauseTime = 0.0f;
        GameController.wholePauseTime = 0.0f;

        stopAllItemAnimations();
    }

    /// <summary>
    /// Wakes the Rigidbody2D of each template in spinItems, not of the reel clones, so each
    /// template needs that component.
    /// </summary>
    public void wakeUpRigidBodies() {
        for (int i = 0; i < spinItems.Count; i++) {
            spinItems[i].GetComponent<Rigidbody2D>().WakeUp();
        }
    }

    private void refillSingleBar(int barID, float xPos, float yPos, int numberOfNewItems) {
        var selectedBaubleID = 0;

        var tempYPos = yPos;
        
        for (int i = 0; i < numberOfNewItems; i++) {
            // Templates are picked uniformly here, without the probability and mode filters that
            // getRandomItemType applies.
            selectedBaubleID = GameController.random.Next(NUM_OF_LOADED_ITEMS);
            var tempRectTransform = spinItems[selectedBaubleID].GetComponent<RectTransform>();
            
            RectTransform temp = RectTransform.Instantiate(tempRectTransform, tempRectTransform.position, tempRectTransform.rotation);

            // worldPositionStays false keeps the clone's layout local, so the anchoredPosition set
            // below is in the container's space.
            temp.SetParent(spinItemsContainer[barID].transform, false);

            temp.transform.localScale = new Vector3(1, 1, 1);
            temp.anchoredPosition = new Vector2(xPos, tempYPos);
            // With yPos = -B_HEIGHT_THIRD and five items, positions are -1, 0, 1, 2 and 3 thirds
            // of the panel height.
            tempYPos += B_HEIGHT_THIRD;

            bar[barID].Add(temp);
        }
    }

    /// <summary>
    /// Re-skins the existing item t instead of creating one. It copies the sprite, type and
    /// animation defaults from the chosen template and sets the item to its off state, so a
    /// recycled item keeps its RectTransform and position.
    /// </summary>
    private RectTransform getRandomItemType(RectTransform t, int barID) {
        var selectedBaubleID = 0;

        selectedBaubleID = GameController.random.Next(NUM_OF_LOADED_ITEMS);

        tempRandomItemDefinition = spinItems[selectedBaubleID].GetComponent<ItemDefinition>();

        // Rejection sampling: a uniform pick is kept only if its probability beats a draw from 0
        // to 99, so probability 30 passes on draws 0 to 29, about 30% of tries. Chests are also
        // refused while free spins remain, and both chests and scatters are refused during the
        // tutorial.
        while (tempRandomItemDefinition.probability <= GameController.random.Next(0, 100) ||
            (PlayerController.Data.numberOfFreeSpins != 0 && (tempRandomItemDefinition.type == ItemDefinition.ItemType.CHEST)) ||
            (GameController.TUTORIAL_ON && (tempRandomItemDefinition.type == ItemDefinition.ItemType.CHEST || tempRandomItemDefinition.type == ItemDefinition.ItemType.SCATTER))
            ) {
            selectedBaubleID = GameController.random.Next(NUM_OF_LOADED_ITEMS);
            tempRandomItemDefinition = spinItems[selectedBaubleID].GetComponent<ItemDefinition>();
        }

        //test first run
        if (GameController.TUTORIAL_ON) {
            // Tutorial overrides choose the template index from the type of the reel's current top
            // item, which the new item lands above. Reel 0 switches at 1.8 s, reel 1 at 2.8 s and
            // reel 2 at 3.8 s, and these picks bypass the filter above.
            if (timeSpinning > TUTORIAL_FORCE_ITEMS_TIME && barID == 0) {
                var bar = this.bar[barID];
                var itemHit = bar[ bar.Count-1 ].GetComponent<ItemDefinition>().type;
                if (itemHit == ItemDefinition.ItemType.PLUM) {
                    selectedBaubleID = 10;
                }
                else if (itemHit == ItemDefinition.ItemType.CHERRY) {
                    selectedBaubleID = 10;
                }
                else {
                    selectedBaubleID = 8;
                }
            }
            if (timeSpinning > TUTORIAL_FORCE_ITEMS_TIME + SEC_DIFF_BETWEEN_BARS && barID == 1) {
                var bar = this.bar[barID];
                var itemHit = bar[bar.Count - 1].GetComponent<ItemDefinition>().type;
                if (itemHit == ItemDefinition.ItemType.CHERRY) {
                    selectedBaubleID = 7;
                }
                else if (itemHit == ItemDefinition.ItemType.PINEAPPLE) {
                    selectedBaubleID = 1;
                }
                else {
                    selectedBaubleID = 10;
                }
            }
            if (timeSpinning > TUTORIAL_FORCE_ITEMS_TIME + SEC_DIFF_BETWEEN_BARS * 2 && barID == 2) {
                var bar = this.bar[barID];
                var itemHit = bar[bar.Count - 1].GetComponent<ItemDefinition>().type;
                if (itemHit == ItemDefinition.ItemType.MELON) {
                    selectedBaubleID = 10;
                }
                else if (itemHit == ItemDefinition.ItemType.CHERRY) {
                    selectedBaubleID = 8;
                }
                else {
                    selectedBaubleID = 6;
                }
            }
        }

        // Only the sprite, type and animation defaults are copied; any other components stay as
        // they were cloned.
        t.GetComponent<Image>().sprite = spinItems[selectedBaubleID].GetComponent<Image>().sprite;
        t.GetComponent<ItemDefinition>().type = spinItems[selectedBaubleID].GetComponent<ItemDefinition>().type;

        animTemp = spinItems[selectedBaubleID].GetComponent<AnimationScriptItem>();
        t.GetComponent<AnimationScriptItem>().onDefault = animTemp.onDefault;
        t.GetComponent<AnimationScriptItem>().offDefault = animTemp.offDefault;

        t.GetComponent<AnimationScriptItem>().setOffState();

        return t;
    }

    public void startSpinning() {
        // resetForNewSpin runs before startSpinTime is set and the state changes, so the
        // coroutines start from fresh flags and a zero time base.
        resetForNewSpin();
        stopAllItemAnimations();
        stopAllPaylineAnimations();
        deselectAllPaylines();

        GameController.startSpinTime = Time.time;
        GameController.changeGameState(GameState.SPINNING);

        StopCoroutine("spiningTest"); //affects controller during pause could have stayed, so need to stop it first
        StopCoroutine("moveItemsOnTop");

        // Both coroutines are started by name, which is what lets the StopCoroutine calls above
        // find them on the next spin.
        StartCoroutine("moveItemsOnTop");
        StartCoroutine("spiningTest"); //spin the bar type shit

        // Started without a name, so the calls above do not stop it; it ends on its own after the
        // last unheld reel bounces.
        StartCoroutine(LineButtonsAnimation());
    }

    /* array of Item defs */
    public void checkAllPatterns() {
        // Only the first Data.lines patterns are scored. Each pattern entry is a row index into
        // that reel's list, so {2,1,0} reads bar[0][2], bar[1][1] and bar[2][0].
        var count = PlayerController.Data.lines;

        Debug.Log("Check paylines: " + count + " Data.lines: " + PlayerController.Data.lines);
        for (int i = 0; i < count; i++) {
            var item0 = bar[0][paylinePattern[i][0]];
            var item1 = bar[1][paylinePattern[i][1]];
            var item2 = bar[2][paylinePattern[i][2]];

            // checkItemsInPayline also adds the win multiplier as a side effect, so each winning
            // line here changes the GameController totals.
            if (checkItemsInPayline(item0.GetComponent<ItemDefinition>().type, item1.GetComponent<ItemDefinition>().type, item2.GetComponent<ItemDefinition>().type)) {
                item0.GetComponent<AnimationScriptItem>().startAnimation();
                item1.GetComponent<AnimationScriptItem>().startAnimation();
                item2.GetComponent<AnimationScriptItem>().startAnimation();
                
                payLines[i].SetActive(true); // this should be the only one to be changing state, since there can be 2 payine indicators at the start of the game theory : D
                payLines[i].GetComponent<AnimationPaylines>().startAnimatePaylines();
                
                //turn on adequate buttons on both sides
                linePairButtonOn(i);
            } else {
                payLines[i].SetActive(false);
                linePairButtonOff(i);
            }
        }
    }
    //should take a tuple of item defs , compare, then push
    public void getWinMultiplier(ItemDefinition.ItemType item) {
        // Types not listed add 0. The largest single value is tracked apart from the running sum:
        // a CHERRY line then a WILD line adds 25 + 1000 = 1025 to the total and leaves 1000 as the
        // maximum.
        var MULTIPLIER = 0;
        switch (item) {
            case ItemDefinition.ItemType.WILD:
                MULTIPLIER += 1000;
                break;
            case ItemDefinition.ItemType.BAR3:
                MULTIPLIER += 100;
                break;
            case ItemDefinition.ItemType.BAR2:
                MULTIPLIER += 75;
                break;
            case ItemDefinition.ItemType.BAR1:
                MULTIPLIER += 50;
                break;
            case ItemDefinition.ItemType.CHERRY:
                MULTIPLIER += 25;
                break;
            case ItemDefinition.ItemType.PINEAPPLE:
                MULTIPLIER += 20;
                break;
            case ItemDefinition.ItemType.LEMON:
                MULTIPLIER += 15;
                break;
            case ItemDefinition.ItemType.PLUM:
                MULTIPLIER += 10;
                break;
            case ItemDefinition.ItemType.MELON:
                MULTIPLIER += 5;
                break;
            case ItemDefinition.ItemType.ANY_BAR_TYPE:
                MULTIPLIER += 15;
                break;
        }

        if (MULTIPLIER > GameController.Game.CURRENT_WIN_MAX_SINGLE_MUL) {
            GameController.Game.CURRENT_WIN_MAX_SINGLE_MUL = MULTIPLIER;
        }

        Log.l("MUL: " + MULTIPLIER);

        GameController.Game.CURRENT_WIN_MULTIPLIER += MULTIPLIER;
    }

    //checks if we have 2 or more jewel, if so, start the scatter paylines and bonus spins awarding
    public void checkForScatter() {
        
        Transform anim;
        List<AnimationScriptItem> animations = new List<AnimationScriptItem>();
        // Counts scatters in rows 0 to 2 of every reel, so at most nine.
        var scatterCount = 0;

        //count animations
        for (int i = 0; i < NUM_OF_BARS; i++) {
            for (int j = 0; j < 3; j++) {
                anim = bar[i][j];
                if (anim.GetComponent<ItemDefinition>().type == ItemDefinition.ItemType.SCATTER) {
                    scatterCount++;
                    animations.Add(anim.GetComponent<AnimationScriptItem>());
                }
            }
        }

        //start animations
        if (scatterCount >= 2) {
            // Pausing is disabled as soon as the scatter animations start.
            GameController.canPause = false;
            foreach (AnimationScriptItem aAnimation in animations) {
                aAnimation.startAnimation();
                StartCoroutine(scaleAnimation(aAnimation.transform));
            }
        }

        // Three or more scatters give 5 free spins and exactly two give 3; fewer leave the free
        // spin count untouched.
        if (scatterCount >= 3) {
            GameController.Game.setNumberOfFreeSpins(5);
        } else if (scatterCount == 2) {
            GameController.Game.setNumberOfFreeSpins(3);
        }
       
    }

    IEnumerator scaleAnimation(Transform t) {
        // Two pulses to 1.25 times size and back, each step 0.5 s. The waits match the tween
        // durations so steps never overlap, and the scale ends at 1 after 2 s.
        t.DOScale(1.25f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        t.DOScale(1.0f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        t.DOScale(1.25f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        t.DOScale(1.0f, 0.5f);
    }

    public void checkForChests() {

        Transform anim;
        List<AnimationScriptItem> animations = new List<AnimationScriptItem>();
        // Same scan as checkForScatter, but for chests: two or more animate and set BONUS_GAME,
        // which resetForNewSpin clears.
        var chestCount = 0;

        //count animations
        for (int i = 0; i < NUM_OF_BARS; i++) {
            for (int j = 0; j < 3; j++) {
                anim = bar[i][j];
                if (anim.GetComponent<ItemDefinition>().type == ItemDefinition.ItemType.CHEST) {
                    chestCount++;
                    animations.Add(anim.GetComponent<AnimationScriptItem>());
                }
            }
        }

        //start animations
        if (chestCount >= 2) {
            foreach (AnimationScriptItem aAnimation in animations) {
                aAnimation.startAnimation();
                StartCoroutine(scaleAnimation(aAnimation.transform));
            }
        }
        if (chestCount >= 2) {
            BONUS_GAME = true;
        }
    }

    //you have 3 possible payline pairs, turns out its just bit mask

    private int getPaylineMask(ItemDefinition.ItemType type0, ItemDefinition.ItemType type1, ItemDefinition.ItemType type2) {
        // Bit 1 means type0 equals type1, bit 2 means type0 equals type2, and bit 4 means type1
        // equals type2. Because equality is transitive, only 0, 1, 2, 4 or 7 can occur: CHERRY,
        // CHERRY, LEMON gives 1, and three equal types give 7.
        var pairMask = 0;
        if(type0 == type1) {
            pairMask++;
        }

        if (type0 == type2) {
            pairMask+=2;
        }

        if (type1 == type2) {
            pairMask+=4;
        }

        return pairMask;
    }

    private bool isItemAnyBarType(ItemDefinition.ItemType type) {
        // WILD counts as a bar for the any-bar win.
        if(type == ItemDefinition.ItemType.BAR1 ||
        type == ItemDefinition.ItemType.BAR2 ||
        type == ItemDefinition.ItemType.BAR3 ||
        type == ItemDefinition.ItemType.WILD) {
            return true;
        }
        return false;
    }

    private bool checkItemsInPayline(ItemDefinition.ItemType type0, ItemDefinition.ItemType type1, ItemDefinition.ItemType type2) {
        // In the pair cases, a lone WILD turns the line into three of the paired type, and a WILD
        // pair turns it into three of the odd item; both are re-checked as case 7. Otherwise a
        // pair plus an odd item wins only as any-bar. For example, WILD, WILD, CHERRY recurses
        // with three CHERRY and adds 25; BAR2, BAR2, BAR1 adds 15; CHERRY, LEMON, CHERRY returns
        // false.
        switch (getPaylineMask(type0, type1, type2)) {
            case 0: //all 3 different >>> check if all items are bar >>> return true
                // BAR1, WILD, BAR2 passes this test and adds 15.
                if (isItemAnyBarType(type0) && isItemAnyBarType(type1) && isItemAnyBarType(type2)) {
                    getWinMultiplier(ItemDefinition.ItemType.ANY_BAR_TYPE);
                    Log.l("WIN REWARD FOR: " + "ANY_BAR_TYPE");
                    return true;
                } else {
                    return false;
                }
            case 1: //first pair matches
                // A scatter or chest pair falls through to false.
                if (type0 != ItemDefinition.ItemType.WILD) {
                    if (isItemFruit(type0)) {
                        if (type2 == ItemDefinition.ItemType.WILD) {
                            Log.l("");
                            return checkItemsInPayline(type0, type0, type0);
                        }
                        else if (isItemAnyBarType(type0) && isItemAnyBarType(type2)) {
                            getWinMultiplier(ItemDefinition.ItemType.ANY_BAR_TYPE);
                            return true;
                        }
                    }
                } else {
                    if (isItemFruit(type2)) {
                        Log.l("");
                        return checkItemsInPayline(type2, type2, type2);
                    }
                }
                return false;
            case 2: //second pair matches
                if (type0 != ItemDefinition.ItemType.WILD) {
                    if (isItemFruit(type0)) {
                        if (type1 == ItemDefinition.ItemType.WILD) {
                            Log.l("");
                            return checkItemsInPayline(type0, type0, type0);
                        }
                        else if (isItemAnyBarType(type0) && isItemAnyBarType(type1)) {
                            getWinMultiplier(ItemDefinition.ItemType.ANY_BAR_TYPE);
                            return true;
                        }
                    }
                } else {
                    if (isItemFruit(type1)) {
                        Log.l("");
                        return checkItemsInPayline(type1, type1, type1);
                    }
                }
                return false;
            case 4: //third pair matches
                if (type1 != ItemDefinition.ItemType.WILD) {
                    if (isItemFruit(type1)) {
                        if (type0 == ItemDefinition.ItemType.WILD) {
                            Log.l("");
                            return checkItemsInPayline(type1, type1, type1);
                        }
                        else if (isItemAnyBarType(type1) && isItemAnyBarType(type0)) {
                            getWinMultiplier(ItemDefinition.ItemType.ANY_BAR_TYPE);
                            return true;
                        }
                    }
                } else {
                    if (isItemFruit(type0)) {
                        Log.l("");
                        return checkItemsInPayline(type0, type0, type0);
                    }
                }
                return false;
            case 7:
                // All three equal: the line wins its own type's multiplier unless that type is
                // scatter or chest, so three WILDs add 1000.
                if (isItemFruit(type0)) {
                    getWinMultiplier(type0);
                    Log.l("WIN REWARD FOR: " + type0.ToString() + " " + type1.ToString() + " " + type2.ToString());
                    return true;
                }
                return false;
            default:
                return false;
        }
    }

    private bool checkIfItemsSameType(ItemDefinition.ItemType type0, ItemDefinition.ItemType type1, ItemDefinition.ItemType type2) {
        if (type0 == type1 && type1 == type2) return true;
        return false;
    }

    private bool isItemFruit(ItemDefinition.ItemType type) {
        // Everything except SCATTER and CHEST counts here, including WILD and the bars.
        if (type != ItemDefinition.ItemType.SCATTER && type != ItemDefinition.ItemType.CHEST) return true;
        return false;
    }

    public void stopAllItemAnimations() {
        // Stops only indices 0 to 2, the rows; items above them are left as they are.
        for (int i = 0; i < NUM_OF_BARS; i++) {
            for (int j = 0; j < 3; j++) {
                bar[i][j].GetComponent<AnimationScriptItem>().stopAnimation();
            }
        }
    }

    public void stopAllPaylineAnimations() {
        for (int i = 0; i < payLines.Count; i++) {
            payLines[i].GetComponent<AnimationPaylines>().stopAnimatePaylines();
        }
    }

    //adjusting speed to match the limits over the time its changing
    private float getChangeOverTime(bool addToValue, float valueToChange, float expectedDuration, float currentDuration, float frameTime, float adjustValueRange, float topOrBottomLimit, float changeMultiplicator) {
        // Steps a value so that it reaches its limit by the end of expectedDuration, splitting the
        // gap over the frames left, (expectedDuration - currentDuration) / frameTime. Rising from
        // 4.86 to 32.4 at 0.1 s of 0.5 s with 0.02 s frames gives 27.54 / 20 = 1.377, so the new
        // value is 6.237. Results are clamped to the limit, and once the time is used up the limit
        // itself is returned.
        float valueToDeterminateSpeed = addToValue ? topOrBottomLimit - valueToChange : valueToChange + adjustValueRange;
        
        if ((expectedDuration / changeMultiplicator) - currentDuration <= 0) {
            return topOrBottomLimit;
        }
        
        var howMuchToChange = (valueToDeterminateSpeed + adjustValueRange) / (((expectedDuration / changeMultiplicator) - currentDuration) / frameTime);
        // When falling, the step is the current value plus twice adjustValueRange, divided by the
        // frames left. At 32.4, 1.5 s into 3.5 s with 0.02 s frames, that is 32.4 / 100, a drop of
        // 0.324.
        if (addToValue) {
            return (valueToChange + howMuchToChange < topOrBottomLimit) ? valueToChange + howMuchToChange : topOrBottomLimit;
        }
        else {
            return (valueToChange - howMuchToChange > topOrBottomLimit) ? valueToChange - howMuchToChange : topOrBottomLimit;
        }
    }
    
    private void Update() {
        // Keeps timeSpinning current between spiningTest steps, so getRandomItemType, called from
        // moveItemsOnTop, sees a time with pauses excluded.
        if (GameController.currentState == GameState.SPINNING) {
            timeSpinning = Time.time - GameController.wholePauseTime - GameController.startSpinTime; // this isnt syncable with the movetop coroutine
        }
    }

    private Vector3 SuperSmoothLerp(Vector3 pastPosition, Vector3 pastTargetPosition, Vector3 targetPosition, float time, float speed) {
        // Closed-form smoothing toward targetPosition. As called, pastPosition equals
        // pastTargetPosition; with k = speed * time, the item moves d * (1 - (1 - e^-k) / k),
        // where d is one row down. At speed 32.4 and 0.02 s, k = 0.648 and the item moves about
        // 26% of a row per frame; at speed 4.86 it moves about 4.7%.
        var f = pastPosition - pastTargetPosition + (targetPosition - pastTargetPosition) / (speed * time);
        return targetPosition - (targetPosition - pastTargetPosition) / (speed * time) + f * Mathf.Exp(-speed * time);
    }

    //a main spin coroutine, its hierarchically put before moving on top, but it resets with it's state time at the start of game turn
    
    IEnumerator spiningTest() {
        spinSound.Play();
        // The loop survives pauses into PAYTABLE or MENU from SPINNING, freezing only motion and
        // sound, and ends once the state moves anywhere else.
        while (GameController.currentState == GameState.SPINNING ||
           (GameController.currentState == GameState.PAYTABLE && GameController.previousState == GameState.SPINNING) ||
           (GameController.currentState == GameState.MENU && GameController.previousState == GameState.SPINNING)
           ) {

            if (GameController.currentState == GameState.PAYTABLE || GameController.currentState == GameState.MENU) {
                if (!wasPaused) {
                    wasPaused = true;
                    spinSound.Pause();
                }
            }
            
            if(GameController.currentState == GameState.SPINNING) {
                if (wasPaused) {
                    wasPaused = false;
                    spinSound.Play();
                }
                for (int reel = 0; reel < NUM_OF_BARS; reel++) {

                    //speed calculation based on time
                    timeSpinning = Time.time - GameController.wholePauseTime - GameController.startSpinTime;

                    if (timeSpinning < SEC_TO_FULL_SPEED && currentSpeed[reel] < MAXIMUM_SPEED) {
                        currentSpeed[reel] = getChangeOverTime(true, currentSpeed[reel], SEC_TO_FULL_SPEED, timeSpinning, Time.deltaTime, 0, MAXIMUM_SPEED, 1);
                    }
                    // Reel r starts slowing one SEC_DIFF_BETWEEN_BARS after reel r-1 and is
                    // flagged to stop at SEC_TO_LOW_SPEED + r seconds; reel 2, for example, slows
                    // from 3.5 s and is flagged at 5.5 s.
                    if (timeSpinning >= SEC_AT_FULL_SPEED + reel * SEC_DIFF_BETWEEN_BARS) {
                        if (currentSpeed[reel] > MINIMUM_SPEED) {
                            currentSpeed[reel] = getChangeOverTime(false, currentSpeed[reel], SEC_TO_LOW_SPEED + reel * SEC_DIFF_BETWEEN_BARS, timeSpinning, Time.deltaTime, 0, MINIMUM_SPEED, 1);
                        }
                        if (timeSpinning >= SEC_TO_LOW_SPEED + reel*SEC_DIFF_BETWEEN_BARS) {
                            if (!stopSpin[reel]) {
                                stopSpin[reel] = true;
                            }
                        }
                    }

                    // Held reels and reels that are already bouncing are not moved at all.
                    if (!GameController.holdStates[reel] && !skipCycle[reel]) {

                        for (var i = 0; i < bar[reel].Count; i++) {
                            tempRectTransform = bar[reel][i];

                            // The check comes before any item moves, so the break happens at i = 0
                            // and leaves tempRectTransform on the reel's lowest item, which
                            // bounceTest's moveItemOnTop then recycles. A reel flagged to stop
                            // keeps moving at its current speed until its trigger fires.
                            if (stopSpin[reel] && triggerScript[reel].triggered) {
                                GameController.canPause = false;
                                bounceBarAtEnd(reel);
                                skipCycle[reel] = true;
                                break;
                            }

                            targetPositionVector.x = tempRectTransform.anchoredPosition.x;
                            targetPositionVector.y = tempRectTransform.anchoredPosition.y - B_HEIGHT_THIRD;

                            // Each frame the item eases part of the way toward a target one row
                            // lower. The target moves with the item, so the reel keeps running
                            // instead of settling.
                            tempRectTransform.anchoredPosition = SuperSmoothLerp(tempRectTransform.anchoredPosition, tempRectTransform.anchoredPosition, targetPositionVector, Time.deltaTime, currentSpeed[reel]);
                        }
                    }
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }
    //coroutines are good, so that you dont need initial state check!
    IEnumerator moveItemsOnTop() {
        // Runs for the component's lifetime but acts only while SPINNING; startSpinning stops and
        // restarts it so that one copy runs.
        while(true) {
            if (GameController.currentState == GameState.SPINNING) {
                //refill bar down, ASSUMING THAT SPEED AND POSITIONS (AFTER MOVING UP) ARE EQUAL
                for (int reel = 0; reel < NUM_OF_BARS; reel++) {
                    var tempRectTransform = bar[reel][0];
                    var moveOnTopPosition = tempRectTransform.anchoredPosition;

                    // The item is placed one row above the current top item, so spacing holds only
                    // if all items on the reel moved by equal amounts.
                    if (tempRectTransform.anchoredPosition.y <= B_REFPOINT_Y-B_HEIGHT/2-I_HEIGHT) { //was I_HEIGHT/2, but the bubon shining moved 
                        moveOnTopPosition.y = bar[reel][bar[reel].Count - 1].anchoredPosition.y + B_HEIGHT_THIRD;
                        tempRectTransform.anchoredPosition = moveOnTopPosition;
                        // The item is re-skinned in place, then moved from the front of the list
                        // to the back, so the order stays lowest to highest.
                        bar[reel][0] = getRandomItemType(bar[reel][0], reel);

                        bar[reel].Add(bar[reel][0]);
                        bar[reel].RemoveAt(0);
                    }
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Same recycling as moveItemsOnTop, but for the item in tempRectTransform; force skips the
    /// position test. It expects tempRectTransform to be bar[i][0], since it re-skins and removes
    /// index 0.
    /// </summary>
    private void moveItemOnTop(int i, bool force) {
        moveOnTopPosition = tempRectTransform.anchoredPosition;

        if (force || tempRectTransform.anchoredPosition.y <= B_REFPOINT_Y - B_HEIGHT / 2 - I_HEIGHT) { //was I_HEIGHT/2, but the shining bubon moved it slightly below
            moveOnTopPosition.y = bar[i][bar[i].Count - 1].anchoredPosition.y + B_HEIGHT_THIRD;
            tempRectTransform.anchoredPosition = moveOnTopPosition;
            bar[i][0] = getRandomItemType(bar[i][0], i);

            bar[i].Add(bar[i][0]);
            bar[i].RemoveAt(0);
        }
    }

    private void bounceBarAtEnd(int i) {
        if(!bounced[i]) {
            bounced[i] = true;
            StartCoroutine("bounceTest", i);
        }
    }
         
    //true to false switching is serving 2 purposes: prevents executing things more than once normally, but also resets at the start of play state with resetForNewSpin()

    private int getLastBarID() {
        // Returns the rightmost reel that can still finish: 2, or 1 if reel 2 is held, or 0 if
        // reels 1 and 2 are both held, as with holds {false, true, true}. Held reels never bounce,
        // so they are skipped.
        var barID = 2;
        if(GameController.holdStates[2]) {
            if (GameController.holdStates[1]) {
                barID--;
            }
            barID--;
        }
        return barID;
    }

    IEnumerator bounceTest(int i) {

        // Waits while the paytable paylines window is open, so the bounce plays only after it
        // closes.
        while(GameController.Game.paytablePaylinesWindow.activeInHierarchy) {
            yield return new WaitForEndOfFrame();
        }
        //BOUNCE

        List<RectTransform> tempBar = new List<RectTransform>();
       
        // The copy keeps the order from before the recycle, so the old top item, last in tempBar,
        // is the one whose dip completion calls bounceTestBack.
        for(int j = 0; j < bar[i].Count; j++) {
            tempBar.Add(bar[i][j]);
        }
      
        // Forces one last recycle, so the reel settles with a freshly picked item on top.
        moveItemOnTop(i, true); //move at the end only in the bounce test
       
        for(int j = 0; j < bar[i].Count; j++) {
            if (j == bar[i].Count - 1) {
                // Every item dips by a third of an item height over 0.5 s.
                tempBar[j].DOLocalMoveY(tempBar[j].anchoredPosition.y - (I_HEIGHT / 3), 0.5f).SetEase(Ease.Linear).SetLoops(1).OnComplete(() => bounceTestBack(i));
            }
            else {
                tempBar[j].DOLocalMoveY(tempBar[j].anchoredPosition.y - (I_HEIGHT / 3), 0.5f).SetEase(Ease.Linear).SetLoops(1);
            }
        }

        yield return new WaitForEndOfFrame();
    }

    private void bounceTestBack(int i) {
        // Snaps item j to -B_HEIGHT_THIRD + j * B_HEIGHT_THIRD with a bounce ease, so indices 0, 1
        // and 2 land on the rows and index 4 on B_HEIGHT. Only the top item of the last unheld
        // reel ends the spin, setting bounceCompleted and SPINNING_FINISHED when its 0.5 s tween
        // completes.
        for (int j = 0; j < bar[i].Count; j++) {
            if (j == bar[i].Count - 1 && i == getLastBarID()) {//this is last bar
                bar[i][j].DOLocalMoveY(B_REFPOINT_Y - B_HEIGHT_THIRD + (j * B_HEIGHT_THIRD), 0.5f).SetEase(Ease.OutBounce).SetLoops(1).OnComplete(() => {
                    bounceCompleted = true;
                    GameController.changeGameState(GameState.SPINNING_FINISHED);
                } );
            }
            else { //handles the offset correctly
                bar[i][j].DOLocalMoveY(B_REFPOINT_Y - B_HEIGHT_THIRD + (j * B_HEIGHT_THIRD), 0.5f).SetEase(Ease.OutBounce).SetLoops(1);
            }
            
        }
    }

    public void deselectAllPaylines() {
        // Hides all nine paylines and dims their button pairs, so payLines needs at least nine
        // entries.
        for(int i = 0; i < 9; i++) {
            payLines[i].SetActive(false);
            linePairButtonOff(i);
        }
    }

    private void selectAllPaylines(bool hide=true) {
        // hide defaults to true, which starts the timer that hides the lines after
        // SEC_AT_FULL_SPEED.
        Log.l("Select all paylines");

        for (int i = 0; i < 9; i++) {
            payLines[i].SetActive(true);
            linePairButtonOn(i);
        }
        PlayerController.Player.selectedLines(9);
        
        //hide the paylines after a while
        if (hide) {
            if (hidePaylinesCoroutine != null) {
                StopCoroutine(hidePaylinesCoroutine);
            }
            hidePaylinesCoroutine = StartCoroutine(hidePaylinesAfterTime());
        }
    }

    public void selectActivePaylines() {
        Log.l("Select Active Paylines. Active Paylines: " + PlayerController.Data.lines);
        deselectAllPaylines();

        // Zero lines shows all nine. The other branch shows only the first Data.lines payline
        // objects and leaves their buttons unlit.
        if (PlayerController.Data.lines == 0) {
            selectAllPaylines();
        }
        else {
            for (int i = 0; i < PlayerController.Data.lines; i++) {
                payLines[i].SetActive(true);
            }
        }
        PlayerController.Player.selectedLines(PlayerController.Data.lines);

        //hide the paylines after a while
        if (hidePaylinesCoroutine != null) {
            StopCoroutine(hidePaylinesCoroutine);
        }
        hidePaylinesCoroutine = StartCoroutine(hidePaylinesAfterTime());
    }

    private bool areAllPaylinesActive() {
        // Uses activeInHierarchy, so a line also counts as inactive when one of its parents is
        // inactive.
        var isActive = true;
        for (int i = 0; i < 9; i++) {
            if(payLines[i].activeInHierarchy == false) {
                isActive = false;
            }
        }
        Log.l("All Paylines Active? " + isActive);
        return isActive;
    }

    //used from editor
    public void selectSinglePayline(int ID, bool showOnly) {
        // Shows a single payline and its buttons, then hides it after the usual delay.
        if (hidePaylinesCoroutine != null) {
            StopCoroutine(hidePaylinesCoroutine);
        }

        deselectAllPaylines();
        payLines[ID].SetActive(true);
        linePairButtonOn(ID);

        hidePaylinesCoroutine = StartCoroutine(hidePaylinesAfterTime());
    }

    public void cyclePaylines() {
        if(PlayerController.Data.lines == 9) {
            PlayerController.Data.lines = 1;
        } else {
            PlayerController.Data.lines++;
        }
        
        deselectAllPaylines();
        for (int i = 0; i < PlayerController.Data.lines; i++) {
            payLines[i].SetActive(true);
            linePairButtonOn(i);
        }

        PlayerController.Player.selectedLines(PlayerController.Data.lines);
        //hide the paylines after a while
        if (hidePaylinesCoroutine != null) {
            StopCoroutine(hidePaylinesCoroutine);
        }
        hidePaylinesCoroutine = StartCoroutine(hidePaylinesAfterTime());
    }

    public void bringPaylinesBack() {

        // Moves every renderer of every payline to the Default layer at order -1.
        for (int i = 0; i < payLines.Count; i++) {

            List<MeshRenderer> payLinesRenderers = payLines[i].GetComponent<FastLineRenderer>().getRenderers();

            foreach (MeshRenderer t in payLinesRenderers) {
                t.sortingLayerName = "Default";
                t.sortingOrder = -1;
            }
        }
        
    }

    public void bringPaylinesToFront() {
        // Puts the renderers on the Tutorial sorting layer at order 0; bringPaylinesBack undoes
        // this.
        for (int i = 0; i < payLines.Count; i++) {

            List<MeshRenderer> payLinesRenderers = payLines[i].GetComponent<FastLineRenderer>().getRenderers();

            foreach (MeshRenderer t in payLinesRenderers) {
                t.sortingLayerName = "Tutorial";
                t.sortingOrder = 0;
            }
        }
    }

    IEnumerator hidePaylinesAfterTime() {
        // Reuses SEC_AT_FULL_SPEED, 1.5 s, as the display time.
        yield return new WaitForSeconds(SEC_AT_FULL_SPEED);
        Log.l("Hide paylines");
        deselectAllPaylines();
    }

    public void resetPaylines() {
        // Back to a single line, shown through the usual select path.
        PlayerController.Data.lines = 1;
        selectActivePaylines();
    }

    private void lineButtonOn(int lineID, bool on, bool leftButtons=true) {
        // Swaps the image sprite directly, using pressedSprite for on and disabledSprite for off
        // from the button's own SpriteState.
        var selectedButton = leftButtons ? leftButtonLines[lineID] : rightButtonLines[lineID];

        if (on) {
            selectedButton.image.sprite = selectedButton.spriteState.pressedSprite;
        } else {
            selectedButton.image.sprite = selectedButton.spriteState.disabledSprite;
        }
    }

    //buttonPairs[lineID] corresponds to y-flipped buttons
    private void linePairButtonOn(int lineID) {
        var pair = 0;
        // The left button is buttonPairs[lineID], and the right one uses the same index except
        // that 0 and 8 swap. Payline 3 maps to 0, lighting left 0 and right 8; payline 0 maps to 4
        // on both sides.
        var pair2 = buttonPairs[lineID]; //mapping function

        if (pair2 == 0) {
            pair = 8;
        } else if (pair2 == 8) {
            pair = 0;
        } else {
            pair = pair2;
        }

        lineButtonOn(pair2, true, true);

        lineButtonOn(pair, true, false);

    }

    private void linePairButtonOff(int lineID) {
        var pair = 0;
        // Turns off the same left and right pair that linePairButtonOn lights.
        var pair2 = buttonPairs[lineID]; //mapping function

        if (pair2 == 0) {
            pair = 8;
        } else if (pair2 == 8) {
            pair = 0;
        } else {
            pair = pair2;
        }

        lineButtonOn(pair2, false, true);

        lineButtonOn(pair, false, false);
    }

    IEnumerator LineButtonsAnimation() {

        var currPointer = 0;

        // Phase one: over nine 0.1 s steps, buttons 0 to j light in alternating parity, so the
        // pattern grows by one button per step. Both sides use the raw index here, not the
        // buttonPairs mapping.
        for (int j = 0; j < 9; j++) {
            for (int i = 0; i < j + 1; i++) {
                lineButtonOn(i, i % 2 == j % 2, true);
                lineButtonOn(i, i % 2 == j % 2, false);
            }
            yield return new WaitForSeconds(0.1f);
        }

        // Phase two: flips the alternating pattern every 0.1 s until the last unheld reel has
        // started its bounce.
        while (!bounced[getLastBarID()]) {
            currPointer = (currPointer == 0) ? 1 : 0;
            for (int i = 0; i < 9; i++) {
                lineButtonOn(i, i % 2 == currPointer, true);
                lineButtonOn(i, i % 2 == currPointer, false);
            }
            yield return new WaitForSeconds(0.1f);
        }

        // Phase three: keeps flipping the remaining buttons and switches off button j at each
        // step, so they go dark from 0 to 8 and all end off.
        for (int j = 0; j < 9; j++) {
            currPointer = (currPointer == 0) ? 1 : 0;
            for (int i = j; i < 9; i++) {
                lineButtonOn(i, i % 2 == currPointer, true);
                lineButtonOn(i, i % 2 == currPointer, false);
            }
            lineButtonOn(j, false, true);
            lineButtonOn(j, false, false);
            yield return new WaitForSeconds(0.1f);
        }
    }
}
