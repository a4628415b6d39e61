/*
 * Builds the weapon list from weaponsPrefab components and switches the active one. SetWeapon
 * hides the current weapon, shows weapons[id] and sets its hitsBots flag from isPlayer, so player
 * weapons hit bots and other weapons hit the player.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponController : MonoBehaviour {

    public List<IWeapon> weapons;

    public GameObject[] weaponsPrefab;

    public IWeapon curweapon;

    int oldId;

    public bool isPlayer;

    void Awake() {
        weapons = new List<IWeapon>();


        foreach (var x in weaponsPrefab) {
            weapons.Add(x.GetComponent<IWeapon>());
        }



    }

    private void Start() {
        if (isPlayer) {
            foreach(var x in weapons) {
                x.SetPlayer(true);
            }
        }
    }


    public void SetWeapon(int id) {
        // On the first call nothing is active yet, so weapon 0 is hidden.
        if (curweapon == null) {
            curweapon = weapons[0];
        }

        curweapon.SetActive(false);

        oldId = id;

        curweapon = weapons[id];

        curweapon.SetActive(true);

        curweapon.SetFlag(isPlayer);
    }
}
