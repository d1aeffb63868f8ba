/*
 * Runs the player of a side-scrolling runner: holding the mouse button pushes the body upward, a
 * mana counter fills while grounded and drains while airborne, and collisions and triggers sort
 * tagged objects into deaths, damage, pickups or harmless hits. State is shared through static
 * fields here (canJump, notJump, fireNotJump, PointMana) and statics of HeartManager,
 * ItemController, ScoreManager and ScrollBackground. Timed effects such as the shield, speed
 * boost, countdown text, hit flash and end screen run as coroutines. The shield and the boost keep
 * counters, so a second pickup extends the effect instead of cutting it short. Animation changes
 * go through SetAnimation, which restarts a clip only when it differs from the current one.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CharController : MonoBehaviour
{
    public float jumpHight;
    Rigidbody2D rigbody;
    /// <summary>
    /// Static, so it is shared by every instance and Start does not reset it; true means the player
    /// counts as grounded, both for mana gain and for the first lift-off.
    /// </summary>
    public static bool canJump = false;
    public bool die;
    /// <summary>
    /// Set by the first Endgame call and never cleared, so the end screen is scheduled at most
    /// once.
    /// </summary>
    bool endgameStarted;
    public bool hitBoom;
    public bool fastfly;
    /// <summary>
    /// Counts speed boosts still pending; each EndFastSpeed decrements it, and only the call that
    /// reaches zero restores normal speed.
    /// </summary>
    int fastflyCount;
    /// <summary>
    /// True while mana is zero; LateUpdate refuses lift until mana rises again, which needs ground
    /// contact.
    /// </summary>
    public static bool notJump;
    /// <summary>
    /// Set by a boom death and not cleared in this class, so lift stays blocked for the rest of the
    /// run.
    /// </summary>
    public static bool fireNotJump;
    SkeletonAnimation skeletonAni;

    public Text txtmana;
    public GameObject panelTextCd;
    public Text txttime;
    public static float PointMana;
    /// <summary>
    /// Mana per step: 1 normally, 0 during a speed boost, which freezes mana.
    /// </summary>
    int pointCrease;
    /// <summary>
    /// Grows by ten units per second of frame time and is spent in steps of 0.7 while grounded or 2
    /// while airborne, which paces mana changes.
    /// </summary>
    private float timeReal;
    public bool isRunning = true;

    public GameObject panelEndgame;
    public GameObject theShield;
    public bool checkShield;
    int shieldCount;
    public GameObject PanelHitEnemy;

    public string fastflyAnimation = "fastfly";
    public string runAnimation = "run";
    public string flyAnimation = "fly";
    public string dieAnimation = "die";
    /// <summary>
    /// Starts empty so the first SetAnimation call always plays its clip.
    /// </summary>
    private string currentAnimation = string.Empty;

    /// <summary>
    /// Resets per-run values: mana 50, item speed 2, time scale 1, and an empty countdown text.
    /// </summary>
    void Start()
    {
        txttime.text = string.Empty;
        pointCrease = 1;
        rigbody = GetComponent<Rigidbody2D>();
        skeletonAni = GetComponent<SkeletonAnimation>();
        PointMana = 50;
        ItemController.speed = 2;
        Time.timeScale = 1;
    }

    private void LateUpdate()
    {
        // At most one mana step happens per frame. At 60 fps timeReal gains about 0.167 per frame,
        // so grounded it rises by 1 about every four frames (about 14 per second) and airborne it
        // drops by 1 about every 12 frames (about 5 per second).
        timeReal += Time.deltaTime * 10;
        if (timeReal > 0.1f)
        {
            if (canJump)
            {
                PointMana += pointCrease;
                timeReal -= 0.7f;
            }
            else
            {
                PointMana -= pointCrease;
                timeReal -= 2;
            }
            if (PointMana <= 0)
            {
                PointMana = 0;
                notJump = true;
                txtmana.text = "0";
            }
            else
                notJump = false;
        }        
        txtmana.text = PointMana.ToString();

        // Velocity is set on every frame the button is held, so lift is continuous rather than a
        // single impulse.
        if (Input.GetMouseButton(0) && (!fireNotJump) && (!notJump) && (HeartManager.life > 0))
        {
            rigbody.velocity = new Vector2(0, jumpHight);
            // Only the first frame of lift from the ground switches to the fly clip and clears
            // canJump; during a boost the boost clip stays.
            if (canJump && !fastfly)
            {
                isRunning = false;
                SetAnimation(flyAnimation, true);
                canJump = false;
            }
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        // xử lý máu nhân vật và cháy nổ.
        if ((coll.gameObject.tag == "Ground") && (!die) && (!fastfly))
        {
            canJump = true;
            SetAnimation(runAnimation, true);
            isRunning = true;
        }
        // A boom kills only when neither shield nor boost is active; otherwise the branches
        // further down just destroy it.
        if ((coll.gameObject.tag == "boom" && !fastfly)&&(!checkShield))
        {
            // Boom death does not lower life here: the player falls, and the dead-on-ground branch
            // below sets life to 0 while OnCollisionStay2D starts the end screen.
            hitBoom = true;
            die = true;
            SetAnimation(dieAnimation, false);
            ScrollBackground.timeScroll = 0;
            fireNotJump = true;
            Destroy(coll.gameObject);
        }

        // thu thập vật phẩm.
        if (coll.gameObject.tag == "heart")
        {
            HeartManager.life++;
            Destroy(coll.gameObject);
        }
        if (coll.gameObject.tag == "shield")
        {
            theShield.SetActive(true);
            Destroy(coll.gameObject);
            checkShield = true;
            // Each shield pickup starts its own 7-second timer; only the newest one ends the shield.
            shieldCount++;
            StartCoroutine(EndShield(7));
        }

        // kiểm tra trạng thái chết.
        if ((coll.gameObject.tag == "Ground") && die)
        {
            // Zeroing life also blocks lift in LateUpdate and makes HeartManager show 0.
            HeartManager.life = 0;
        }
        if ((coll.gameObject.tag == "boom") && checkShield)
        {
            Destroy(coll.gameObject);
        }

        // xử lý thu thập vật phẩm fastfly.
        if (coll.gameObject.tag == "speed")
        {
            fastfly = true;
            // The 15 to 18 second timers count 3, 2, 1, 0 once per second. EndFastSpeed then fires
            // at 19 seconds. A second speed pickup during a boost stacks another full set of
            // timers; only the newest EndFastSpeed ends the boost.
            fastflyCount++;
            panelTextCd.SetActive(true);
            if (fastfly)
            {
                // The boost doubles item speed from 2 to 4, raises ScoreManager.pointTime from 10
                // to 15, freezes mana and sets background scroll to 1; EndFastSpeed restores them,
                // with scroll set to 0.5.
                ItemController.speed = 4;
                ScoreManager.pointTime = 15;
                pointCrease = 0;
                SetAnimation(fastflyAnimation, true);
                Destroy(coll.gameObject);
                ScrollBackground.timeScroll = 1;
                StartCoroutine(Timeto3(15));
                StartCoroutine(Timeto2(16));
                StartCoroutine(Timeto1(17));
                StartCoroutine(Timeto0(18));
            }
        }
        if (coll.gameObject.tag == "boom" && fastfly)
        {
            Destroy(coll.gameObject);
        }
        if (coll.gameObject.tag == "Ground" && fastfly)
        {
            isRunning = true;
        }
    }

    private void OnCollisionStay2D(Collision2D coll)
    {
        if ((coll.gameObject.tag == "Ground") && (die))
        {
            // This fires on every physics step while the dead player rests on Ground; Endgame
            // runs only once.
            StartCoroutine(Endgame(0.6f));
        }
    }

    private void OnCollisionExit2D(Collision2D coll)
    {
        // During a boost, leaving the ground keeps canJump true, so the mana step stays on its
        // gain branch, which adds zero while pointCrease is 0.
        if ((coll.gameObject.tag == "Ground") && (fastfly))
        {
            isRunning = false;
            canJump = true;
        }
        if ((coll.gameObject.tag == "Ground") && (!fastfly))
        {
            // Normal lift-off marks the player airborne, so mana starts draining.
            canJump = false;
            isRunning = false;
        }
    }

    /// <summary>
    /// For each hostile tag, a hit costs one life and flashes PanelHitEnemy only when neither
    /// shield nor boost is active; with either protection the object is just destroyed.
    /// </summary>
    void OnTriggerEnter2D(Collider2D coll)
    {
        // xử lý máu nhân vật và cháy nổ.
        if ((coll.gameObject.tag == "bulletEnemy") && (!checkShield) && (!fastfly))
        {
            Destroy(coll.gameObject);           
            HeartManager.life--;
            // The flash turns change on and back off; BackPanel reverses both 0.2 s later.
            PanelHitEnemy.GetComponent<Animator>().SetBool("change", true);
            PanelHitEnemy.GetComponent<Animator>().SetBool("back", false);
            StartCoroutine(BackPanel(0.2f));           
            // Here death needs life to land on exactly 0 from this hit, and the end screen follows
            // after 0.4 s without waiting for ground contact.
            if (HeartManager.life == 0)
            {
                die = true;
                SetAnimation(dieAnimation, true);
                StartCoroutine(Endgame(0.4f));
                ScrollBackground.timeScroll = 0;
            }
        }
        if ((coll.gameObject.tag == "bulletEnemy") && checkShield)
        {
            Destroy(coll.gameObject);
        }
        if (coll.gameObject.tag == "bulletEnemy" && fastfly && !checkShield)
        {
            Destroy(coll.gameObject);
        }

        if ((coll.gameObject.tag == "enemy") && (!checkShield) && (!fastfly))
        {
            Destroy(coll.gameObject);
            HeartManager.life--;
            PanelHitEnemy.GetComponent<Animator>().SetBool("change", true);
            PanelHitEnemy.GetComponent<Animator>().SetBool("back", false);
            StartCoroutine(BackPanel(0.2f));
            if (HeartManager.life == 0)
            {
                die = true;
                SetAnimation(dieAnimation, true);
                StartCoroutine(Endgame(0.4f));
                ScrollBackground.timeScroll = 0;
            }
        }
        if ((coll.gameObject.tag == "enemy") && checkShield && !fastfly)
        {
            Destroy(coll.gameObject);
        }
        if (coll.gameObject.tag == "enemy" && fastfly && !checkShield)
        {
            Destroy(coll.gameObject);
        }
        if (coll.gameObject.tag == "enemy" && fastfly && checkShield)
        {
            Destroy(coll.gameObject);
        }

        if ((coll.gameObject.tag == "boss") && (!checkShield) && (!fastfly))
        {
            Destroy(coll.gameObject);
            HeartManager.life--;
            PanelHitEnemy.GetComponent<Animator>().SetBool("change", true);
            PanelHitEnemy.GetComponent<Animator>().SetBool("back", false);
            StartCoroutine(BackPanel(0.2f));
            if (HeartManager.life == 0)
            {
                die = true;
                SetAnimation(dieAnimation, true);
                StartCoroutine(Endgame(0.4f));
                ScrollBackground.timeScroll = 0;
            }
        }
        if (coll.gameObject.tag == "boss" && checkShield)
        {
            Destroy(coll.gameObject);
        }
        if (coll.gameObject.tag == "boss" && fastfly)
        {
            Destroy(coll.gameObject);
        }
    }

    IEnumerator EndShield(float t)
    {
        yield return new WaitForSeconds(t);
        // Example: shields picked up at 0 s and 4 s raise the count to 2; the timer at 7 s drops
        // it to 1 and exits, and the one at 11 s drops it to 0 and hides the shield.
        if (--shieldCount > 0)
            yield break;
        checkShield = false;
        theShield.SetActive(false);
    }

    IEnumerator Endgame(float t)
    {
        // Later calls, whether from OnCollisionStay2D on each physics step or from a trigger
        // death, exit here, so the first caller's delay wins.
        if (endgameStarted)
            yield break;
        endgameStarted = true;
        yield return new WaitForSeconds(t);
        panelEndgame.SetActive(true);
        // GameObject.Find only finds an active object named "Panel", which must carry an Animator.
        GameObject.Find("Panel").GetComponent<Animator>().SetBool("isDisplayed", true);
        cls_public.ShowAdmodFull();
    }

    IEnumerator Timeto3(float t)
    {
        yield return new WaitForSeconds(t);
        txttime.text = "3";
        // Only the 3 step starts the countdown panel's animation, found by the name "paneltext".
        GameObject.Find("paneltext").GetComponent<Animator>().SetBool("change", true);
    }
    IEnumerator Timeto2(float t)
    {
        yield return new WaitForSeconds(t);
        txttime.text = "2";
    }
    IEnumerator Timeto1(float t)
    {
        yield return new WaitForSeconds(t);
        txttime.text = "1";
    }
    IEnumerator Timeto0(float t)
    {
        yield return new WaitForSeconds(t);
        txttime.text = "0";
        // Waits one more second after showing 0, so a boost ends 19 s after its pickup.
        StartCoroutine(EndFastSpeed(1));
    }

    IEnumerator BackPanel(float t)
    {
        yield return new WaitForSeconds(t);
        PanelHitEnemy.GetComponent<Animator>().SetBool("back", true);
        PanelHitEnemy.GetComponent<Animator>().SetBool("change", false);
    }

    IEnumerator EndFastSpeed(float k)
    {
        yield return new WaitForSeconds(k);
        // Example: boosts picked up at 0 s and 5 s give a count of 2; the call at 19 s drops it to
        // 1 and returns, and the call at 24 s restores everything.
        if (--fastflyCount > 0)
            yield break;
        ItemController.speed = 2;
        panelTextCd.SetActive(false);
        txttime.text = string.Empty;
        ScoreManager.pointTime = 10;
        fastfly = false;

        // canJump was kept true in the air during the boost; it follows the ground again.
        canJump = isRunning;
        if (!canJump)
            SetAnimation(flyAnimation, true);
        if (isRunning)
            SetAnimation(runAnimation, true);
        pointCrease = 1;
        ScrollBackground.timeScroll = 0.5f;
    }

    private void SetAnimation(string anim, bool loop)
    {
        // Skips clips already playing on track 0, so repeated ground contacts do not restart them;
        // the loop flag is then ignored.
        if (currentAnimation != anim)
        {
            skeletonAni.state.SetAnimation(0, anim, loop);
            currentAnimation = anim;
        }
    }
}
