/*
 * Weapon contract: ammo count, visibility, aiming at a target point, firing, side flag and
 * readiness.
 */
using UnityEngine;

public interface IWeapon
{

    void SetBullets(int num);

    int GetBullets();

    void SetActive(bool active);

    void Fire();

    void LookAtTarget();

    void SetTarget(Vector3 tar);

    void SetFlag(bool bot);

    bool IsReadyFire();
    void SetPlayer(bool _isPlayer);
}
