/*
 * Shop screen that sells ammo packs for coins and cycles through the child objects of mesh. Coins
 * and per-weapon ammo persist in PlayerPrefs under "coins" and "bullets"+index, the same ammo keys
 * Player reads at start. Start guarantees that weapon 0 has at least 16 saved rounds.
 */
using UnityEngine;
using UnityEngine.UI;

public class Shop : MonoBehaviour {

    public Text [] txtBullets;

    GameObject[] meshes;

    public GameObject mesh;

    int indexMesh, oldIndex;

    int [] bullets;

    int coins;

    public Text coinTxt;

    void Start() {
        coins = PlayerPrefs.GetInt("coins", 0);
        UpdCoinsTxt();
        bullets = new int [txtBullets.Length];
        meshes = new GameObject[mesh.transform.childCount];
        for (int i = 0; i < mesh.transform.childCount; i++) {
            meshes[i] = mesh.transform.GetChild(i).gameObject;
        }
        // Because indexMesh starts past the end, the first NextMesh wraps to child 0 and the first
        // BackMesh shows the last child. oldIndex starts at 0, so child 0 is the first one hidden.
        indexMesh = meshes.Length;
        if(PlayerPrefs.GetInt("bullets"+0,0) < 16) {
            PlayerPrefs.SetInt("bullets"+0, 16);
        }

        int k = 0;
        foreach(var x in txtBullets) {
            // Each bullets slot is read from the key with the same index as its text field.
            bullets[k] = PlayerPrefs.GetInt("bullets"+k, 0);
            k++;
            UpdBullet();
        }
    }

    public void AddCoins() {
        if (Ads.Instance.RewardAds()) {
            coins += 100;
            PlayerPrefs.SetInt("coins", coins);
            UpdCoinsTxt();
        }
    }

    void UpdCoinsTxt() {
        coinTxt.text = coins.ToString();
    }

    public void Buyweapon(int id) {
        // Every pack costs 50 coins; packs hold 12, 24, 6 or 4 rounds for ids 0–3.
        if(coins >= 50) {
            switch(id) {
                case 0:
                    bullets[0] += 12;
                    break;
                case 1:
                    bullets[1] += 24;
                    break;
                case 2:
                    bullets[2] += 6;
                    break;
                case 3:
                    bullets[3] += 4;
                    break;
            }

            UpdBullet();
            coins -= 50;
            PlayerPrefs.SetInt("coins", coins);
            UpdCoinsTxt();
            // Only the bought weapon's key is written, storing its new total.
            PlayerPrefs.SetInt("bullets" + id, bullets[id]);
        }
    }

    void UpdBullet() {
        int m = 0;
        foreach (var x in txtBullets) {
            x.text = bullets[m].ToString();
            m++;
        }
    }

    void SetMeshes () {
        // Hides the previously shown child, then records and shows the new one.
        meshes[oldIndex].SetActive(false);
        oldIndex = indexMesh;
        meshes[indexMesh].SetActive(true);
    }

    public void NextMesh() {
        indexMesh++;
        if(indexMesh >= meshes.Length) {
            indexMesh = 0;
        }
        SetMeshes();
    }

    public void BackMesh() {
        indexMesh--;
        if (indexMesh < 0) {
            indexMesh = meshes.Length - 1;
        }
        SetMeshes();
    }

}
