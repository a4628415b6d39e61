using UnityEngine;

/// <summary>
/// The enemy: aims its current weapon at the player and fires whenever it is ready.
/// </summary>
public class Bot : MonoBehaviour {
    public float health;

    public WeaponController weaponC;

    public Transform player;

    /// <summary>
    /// True when the last shot that hit came from the player.
    /// </summary>
    public bool killPlayer;

    void Start() {
        weaponC.SetWeapon(0);
    }

    void Update() {
        weaponC.curweapon.SetTarget(player.position);
        weaponC.curweapon.LookAtTarget();
        if (weaponC.curweapon.IsReadyFire()) {
            weaponC.curweapon.Fire();
        }
    }

    /// <summary>
    /// The bot is destroyed at 0 health or below.
    /// </summary>
    public void TakeDamage(float amount) {
        health -= amount;
        if (health <= 0) {
            Destroy(gameObject);
        }
    }

    public void SetKillPlayer(bool kill) => killPlayer = kill;
}
