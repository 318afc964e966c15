/*
 * Holds a gun's magazine and fire-rate state and loads its muzzle and impact effect prefabs from
 * Resources at Awake; CanShoot only reads the ammo count and cooldown, which nothing here spends
 * or advances.
 */
using UnityEngine;

public class Gun : MonoBehaviour
{
    public float bulletDamage = 2;
    public float shotsPerMinute=60;
    public int ammoPerMag=30;
    public float bulletSpread=1;
    public int currentAmmoInMag;
    public float secondsBetweenShots;
    public float nextPossibleShootTime;

    public Transform[] firePoints;
    public Transform aimPoint;

    public GameObject muzzleFlash;
    public GameObject[] hitEffects;

    void Awake()
    {
        currentAmmoInMag = ammoPerMag;
        muzzleFlash = Resources.Load("MuzzleFlashEffect") as GameObject;
        hitEffects = new GameObject[2];
        hitEffects[0] = Resources.Load("BulletImpactFleshSmallEffect") as GameObject;
        hitEffects[1] = Resources.Load("BulletImpactStoneEffect") as GameObject;
    }
    void Start()
    {
        // 60 shots per minute gives 1 second between shots, 600 gives 0.1; zero would divide to
        // infinity.
        secondsBetweenShots = 60 / shotsPerMinute;
    }
    public bool CanShoot()
    {
        bool canShoot = true;
        if (currentAmmoInMag == 0 || nextPossibleShootTime > Time.time)
        {
            canShoot = false;
        }
        return canShoot;
    }
    public void ReloadAmmo()
    {
        currentAmmoInMag = ammoPerMag;
    }
}
