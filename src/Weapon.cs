/*
 * Hitscan weapon: Fire spends a round and starts FireCor, which raycasts from pointFire toward
 * target up to distance and damages a Bot or a Player depending on hitsBots. isReadyFire enforces
 * delayFire between shots, while isReadyEffect separately limits sound, tracer and muzzle flash to
 * one per timeEffect. SetTarget sets the aim point with random spread before Fire.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Weapon : MonoBehaviour, IWeapon {
    public GameObject mesh;

    public Transform pointFire;

    public AudioSource fireSource;

    bool isReadyFire = true,
        isReadyEffect = true;

    public Vector3 target;

    bool isActive;

    public float delayFire; // задержка времени выстрелов

    public float force; // урон

    public float distance; // дальность стрельбы

    public int bullets; // кол-во выстрелов

    bool hitsBots;

    public GameObject trailPrefab;

    public float distortion;

    public float timeEffect = 0.15f;

    public GameObject effectFire;

    bool isPlayer;

    public void SetPlayer(bool _isPlayer) {
        isPlayer = _isPlayer;
    }

    public bool IsReadyFire() => isReadyFire;

    public void SetBullets(int num) {
        // Adds to the current count rather than replacing it.
        bullets += num;
    }

    public int GetBullets() {
        return bullets;
    }

    public void SetFlag(bool _flag) => hitsBots = _flag;

    public void SetActive(bool active) {
        isActive = active;
        mesh.SetActive(active);
    }

    public void Fire() {
        if (isReadyFire && bullets > 0) {
            StartCoroutine(FireCor());
            // FireCor runs up to its first yield inside StartCoroutine, so the ray is cast before
            // the round is subtracted.
            bullets--;
        }
    }

    IEnumerator FireCor() {
        isReadyFire = false;
        if (isPlayer) {
            GameManager.Instance.AnimPlayer();
        }
        RaycastHit hit;

        // The ray runs from the muzzle toward target, up to distance. When hitsBots is true, hits
        // damage "Bot"-tagged objects; otherwise they damage "Player".
        if (Physics.Raycast(pointFire.position, target - pointFire.position, out hit, distance)) {
            if (hitsBots) { // Если луч попал в противника

                if (hit.collider.tag == "Bot") {
                    Bot bot = hit.collider.GetComponent<Bot>();
                    bot.TakeDamage(force);
                    if (isPlayer) {
                        // Tells the bot whether the player's weapon dealt this damage.
                        bot.SetKillPlayer(true);
                    } else {
                        bot.SetKillPlayer(false);
                    }
                }
            } else {
                if (hit.collider.tag == "Player") {
                    hit.collider.GetComponent<Player>().TakeDamage(force);
                }
            }
            // The tracer lives hit.distance/150 s at 160 units per second. For a hit 30 units
            // away, it lives 0.2 s and travels 32 units, about reaching the hit point.
            Effect(hit.distance / 150);
        } else {
            // On a miss, the tracer lives 1 s and flies 160 units.
            Effect(1);
        }

        yield return new WaitForSeconds(delayFire);
        isReadyFire = true;
    }

    public void SetTarget(Vector3 tar) {
        // Spread: the aim point is moved by a random offset of up to distortion units in any
        // direction.
        target = tar + Random.insideUnitSphere * distortion;
    }

    public void LookAtTarget() {
        transform.LookAt(target);
    }

    public void Effect(float _delay) {
        if (isReadyEffect) {
            StartCoroutine(EffectCor(_delay));
        }
    }

    IEnumerator EffectCor(float _delay) {

        isReadyEffect = false;
        fireSource.PlayOneShot(fireSource.clip);
        //направить луч в сторону цели (target)
        GameObject go = Instantiate(trailPrefab, pointFire.position, Quaternion.identity);
        // Trail's Start runs after this assignment, so Destroy uses the delay set here.
        go.GetComponent<Trail>().delay = _delay;
        go.transform.LookAt(target);

        GameObject go_effect = Instantiate(effectFire, pointFire.position, pointFire.transform.rotation);
        go_effect.transform.localScale = Vector3.one * Random.Range(0.15f, 0.3f);
        // EffectPos keeps the flash on the muzzle each frame until Destroy removes it 0.1 s later;
        // the destroyed object then tests false and the loop ends.
        StartCoroutine(EffectPos(go_effect));
        Destroy(go_effect, 0.1f);

        yield return new WaitForSeconds(timeEffect);
        isReadyEffect = true;
    }

    IEnumerator EffectPos(GameObject go_temp) {
        while(go_temp) {
            go_temp.transform.position = pointFire.position;
            go_temp.transform.rotation = pointFire.rotation;
            yield return null;
        }
    }
}
