/*
 * Drives the player's shooting, weapon switching, scope zoom, health and damage feedback from UI
 * input. While fire is held and no weapon switch is pending, Update casts a ray through the camera
 * viewport, passes the hit point to weaponC's current weapon, fires it and refreshes that weapon's
 * ammo text. Coroutines each guard themselves with a ready flag, so a switch, zoom, red flash or
 * hand shake cannot restart while it is running. Ammo is read from PlayerPrefs keys
 * "bullets"+index at start. When health drops low, a button appears that restores full health
 * through a rewarded ad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using UnityEngine.UI;

public class Player : MonoBehaviour {
    public Image imgHealth;

    public float maxHealth;

    bool isDie;

    float health;

    public Animator anim;


    /// <summary>
    /// Vertical viewport coordinate of the aim ray, where 0 is the bottom and 1 is the top of the
    /// screen; the horizontal coordinate is fixed at 0.5.
    /// </summary>
    [Range(0, 1)] // ограничение числа
    public float dx;

    bool isFire;

    Rigidbody rb;

    float axisX, axisY;

    public Camera cam;

    Vector3 target;

    public WeaponController weaponC;

    public Text [] bulletText;

    public GameObject scopeBtn;

    public Outline[] weaponsOutline;

    public Image redScreen;

    public GameObject btnReward;
    
    /// <summary>
    /// Each flag is cleared while its coroutine runs and set again when it ends, which blocks
    /// overlapping runs.
    /// </summary>
    bool isReadyWeapon = true,   isReadyScope = true,
         isReadyScreen = true, isReadyLerp = true,
         isReady = true;


    /// <summary>
    /// Index of the selected weapon, used for anim, weaponsOutline, bulletText and weaponC.weapons
    /// alike.
    /// </summary>
    public int oldIndex;

    /// <summary>
    /// Starts negative so the reward button can appear on the first hit; HealthReward sets it to 15
    /// seconds.
    /// </summary>
    float timerReward = -1;

    bool isScope;

    /// <summary>
    /// Target field of view for ScopeCor: 20 when zoomed, 60 otherwise. It starts at 0, so the
    /// first Scope call zooms in.
    /// </summary>
    int curFov;

    void Start() {
        Initialize();
    }

    void Initialize() {
        health = maxHealth;
        // Starts SetWeaponCor, which activates weapon 0 only after about 0.7 s, so firing is
        // blocked until then.
        SetWeaponPlayer(0);
        for (int i = 0; i < bulletText.Length; i++) {
            UpdTextBullets(i);
        }
        scopeBtn.SetActive(false);
        btnReward.SetActive(false);
        for(int i = 0; i < bulletText.Length; i++) {
            int bulletNum = PlayerPrefs.GetInt("bullets"+i, 0);
            // AddBullets adds the saved count to whatever the weapon already holds and refreshes
            // its text.
            AddBullets(i, bulletNum);
        }
    }


    float interHealth;
    public Transform hands;
    void Update() {

        if (isDie) {
            return;
        }

        CheckAnimation();
        if (isFire && isReadyWeapon) {


            RaycastHit hit;
            // The ray's origin lies on the near plane and it is cast for 100 units.
            Ray ray = cam.ViewportPointToRay(new Vector3(0.5f, dx, 0f));
            Debug.DrawRay(ray.origin, ray.direction * 100, Color.red, 0.1f);

            if (Physics.Raycast(ray, out hit, 100f)) {
                target = hit.point;
            } else {
                // On a miss, aim at the point 100 units in front of the camera along the same
                // viewport position, so the shot still follows the crosshair.
                target = cam.ViewportToWorldPoint(new Vector3(0.5f, dx, 100f));
            }

            weaponC.curweapon.SetTarget(target);

            weaponC.curweapon.Fire();

            // Runs every frame while fire is held, even when the weapon refused to shoot.
            UpdTextBullets(oldIndex);
            
        }

        // Only the sign of timerReward matters, so it keeps falling below zero.
        timerReward -= Time.deltaTime;

    }

    public void AnimFire() {
        // Weapon 1 shakes the hands instead of triggering the fire animation.
        if (oldIndex == 1) {
            Noise();
        } else {
            anim.SetTrigger("Fire");
        }
    }

    void CheckAnimation() {
         float x = CrossPlatformInputManager.GetAxis("Horizontal");
        float y = CrossPlatformInputManager.GetAxis("Vertical");

        if (Mathf.Abs(x) + Mathf.Abs(y) > 0) {
            anim.SetBool("Walk", true);
        } else {
            anim.SetBool("Walk", false);
        }
    }

    /// <summary>
    /// isDie is set at once, which stops Update and ignores further damage. The loss is reported
    /// 0.5 s later.
    /// </summary>
    IEnumerator DieCor() {
        isDie = true;
        yield return new WaitForSeconds(0.5f);
        GameManager.Instance.Lose();
    }

    /// <summary>
    /// Waits a little over 0.7 s of frames, then activates whichever weapon oldIndex names at that
    /// moment. It keeps firing and switching locked for 1 more second, about 1.7 s in total.
    /// </summary>
    IEnumerator SetWeaponCor() {
        isReadyWeapon = false;
        float timer = 0;
        while (timer <= 0.7f) {
            yield return null;
            timer += Time.deltaTime;
        }
        weaponC.SetWeapon(oldIndex);
        yield return new WaitForSeconds(1f);
        isReadyWeapon = true;
    }

    public void SetWeaponPlayer(int index) {

        if (isReadyWeapon) {
            anim.SetInteger("weapon_id", index);
            if (index == 2) {
                scopeBtn.SetActive(true);
            } else {
                scopeBtn.SetActive(false);
            }

            // The previous outline must be turned off before oldIndex is overwritten below.
            weaponsOutline[oldIndex].enabled = false;

            // Switching weapons while zoomed zooms back out to 60.
            if (isScope) {
                isScope = false;
                curFov = 60;
                StartCoroutine(ScopeCor());
            }

            weaponsOutline[index].enabled = true;

            oldIndex = index;
            StartCoroutine(SetWeaponCor());
        }
    }


    public void Scope() {

        if (isReadyScope) {
            if (curFov == 20) {
                curFov = 60;
                isScope = false;
                StartCoroutine(ScopeCor());
            } else {
                curFov = 20;
                isScope = true;
                StartCoroutine(ScopeCor());
            }
            
        }
    }

    IEnumerator ScopeCor() {

        isReadyScope = false;
        // x goes from 0 to 1 at 3 per second, so the loop lasts about 0.33 s. Each frame moves the
        // field of view x/4 of the remaining gap toward curFov, up to 25%. The value approaches
        // the target but may end slightly short of it.
        for (float x = 0; x <= 1; x += Time.deltaTime * 3) {
            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, curFov, x / 4);
            yield return null;
        }
        isReadyScope = true;

    }

    public void TakeDamage(float amount) {

        if (isDie) {
            return;
        }

        health -= amount;
        StartCoroutine(DamageCor());

        if (isReadyScreen) {
            StartCoroutine(DamageScreen());
        }

        // Health below 0.1 counts as dead. DieCor sets isDie, so later hits return early.
        if (health < 0.1f) {
            StartCoroutine(DieCor());
        }

        // Skipped for 15 s after a reward. For example, with maxHealth 100 and health 65, the
        // ratio is 0.65 < 0.7, so the button is shown; at 75 it is hidden.
        if (timerReward < 0) {
            if (health / maxHealth < 0.7f) {
                if (!btnReward.activeSelf) {
                    btnReward.SetActive(true);
                }
            } else {
                if (btnReward.activeSelf) {
                    btnReward.SetActive(false);
                }
            }

        }
    }

    IEnumerator DamageScreen() {

        isReadyScreen = false;

        // Alpha rises 0 → 0.3 at 5 per second, about 0.06 s, then falls back.
        for (float x = 0; x <= 0.3f; x += Time.deltaTime * 5) {
            Color c = redScreen.color;
            c.a = x;
            redScreen.color = c;
            yield return null;
        }

        for (float x = 0.3f; x >= 0; x -= Time.deltaTime * 5) {
            Color c = redScreen.color;
            c.a = x;
            redScreen.color = c;
            yield return null;
        }

        // The falling loop can stop with alpha just above 0, so the colour is reset to transparent
        // red.
        redScreen.color = new Color(1, 0, 0, 0);

        isReadyScreen = true;
    }


    IEnumerator DamageCor() {

        isReadyLerp = false;
        // Lasts about 0.25 s; each frame closes up to half of the gap between the bar and the
        // current health ratio.
        for (float x = 0; x <= 1; x += Time.deltaTime * 4) {
            imgHealth.fillAmount = Mathf.Lerp(imgHealth.fillAmount, health / maxHealth, x / 2);
            yield return null;
        }
        isReadyLerp = true;
    }

    public void HealthReward() {
        // Health is restored only when RewardAds returns true.
        if (Ads.Instance.RewardAds()) {
            health = maxHealth;
            imgHealth.fillAmount = health / maxHealth;
            timerReward = 15;
            btnReward.SetActive(false);
        }
    }

    public void IsFire(bool fire) => isFire = fire;

    public void AddBullets(int id, int bullets) {
        weaponC.weapons[id].SetBullets(bullets);
        UpdTextBullets(id);
    }

    void UpdTextBullets(int index) {
        // index must be valid in both bulletText and weaponC.weapons.
        bulletText[index].text = weaponC.weapons[index].GetBullets().ToString();
    }

    public void Noise() {
        if (isReady) {
            StartCoroutine(NoiseCor(0.2f));
        }
    }

    IEnumerator NoiseCor(float duration) {
        isReady = false;
        float timer = 0;
        Vector3 pos = hands.localPosition;
        while (timer <= duration) {
            hands.localPosition = pos + Random.insideUnitSphere * 0.007f;
            yield return null;
            // The timer advances at double speed, so a 0.2 duration shakes for about 0.1 s before
            // the saved position is restored.
            timer += Time.deltaTime * 2;
        }
        hands.localPosition = pos;
        isReady = true;
    }
}
