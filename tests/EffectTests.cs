/*
 * Checks the combat pieces one at a time by building bare objects in code and sending them the
 * engine's collision and trigger messages directly, so only the last test needs a scene. Thing
 * makes each object, Host.Step advances a frame so that destroys and spawns take effect, and the
 * assertions read health, dead flags and what Host.Find can still reach. The last test loads a
 * networked mission to check the screen fade-in, which way name tags face, and which third-person
 * weapon is visible.
 */
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class EffectTests : Play
{
    /// <summary>
    /// Builds an object with the given name and tag at (0, 0, z), gives it a sphere collider, and
    /// returns the component T added last; the collider is what the touch messages below hand to
    /// the other side.
    /// </summary>
    static T Thing<T>(string name, float z = 0, string tag = "Untagged") where T : Component, new()
    {
        GameObject g = new GameObject(name);
        g.tag = tag;
        g.transform.position = new Vector3(0, 0, z);
        g.AddComponent<SphereCollider>();
        return g.AddComponent<T>();
    }

    [Fact]
    public void BulletsAndGrenadesHitWhatTheyTouch()
    {
        Enemy target = Thing<Enemy>("Target", 10, "Enemy");
        Host.Step();
        // One Collision against the target's collider is built once and reused for both the bullet
        // and the grenade.
        Collision touch = new Collision(target.GetComponent<Collider>());

        Bullet bullet = Thing<Bullet>("Bullet");
        bullet.damage = 10;
        Host.Send(bullet.gameObject, "OnCollisionEnter", touch);
        Host.Step();
        // A fresh enemy starts at 100 health, so a 10-damage bullet leaves 90, and the bullet
        // object is gone after the next frame.
        Assert.Equal(90, target.health);
        Assert.Null(Host.Find("Bullet"));

        Grenade grenade = Thing<Grenade>("Grenade", 9);
        grenade.explosion = Host.Prefab("Blast");
        Host.Send(grenade.gameObject, "OnCollisionEnter", touch);
        Host.Step();
        Assert.Null(Host.Find("Grenade"));
        // The blast appears where the grenade was, at z 9, and has the "(Clone)" suffix that
        // instantiating the prefab adds to its name.
        Assert.Equal(9, Host.Find("Blast(Clone)").transform.position.z);
    }

    [Fact]
    public void DamageOtherSparesItsOwnSide()
    {
        // The flame is tagged Player, so only the target tagged Enemy loses 5 health; the
        // Player-tagged target stays at 100 after both a trigger hit and a particle hit.
        DamageOther flame = Thing<DamageOther>("Flame", 0, "Player");
        flame.damage = 5;
        Enemy enemy = Thing<Enemy>("Enemy", 1, "Enemy");
        Enemy friend = Thing<Enemy>("Friend", 3, "Player");
        Host.Step();
        Host.Send(flame.gameObject, "OnTriggerEnter", enemy.GetComponent<Collider>());
        Host.Send(flame.gameObject, "OnTriggerEnter", friend.GetComponent<Collider>());
        Host.Send(flame.gameObject, "OnParticleCollision", friend.gameObject);
        Assert.Equal(95, enemy.health);
        Assert.Equal(100, friend.health);
    }

    [Fact]
    public void TakeDamageHurtsHealsUpToTheMaximumAndKillsAtZeroThenTheEnemyLeaves()
    {
        Enemy enemy = Thing<Enemy>("Enemy", 1, "Enemy");
        EnemyOffline enemyOffline = Thing<EnemyOffline>("EnemyOffline", 2, "Enemy");
        Host.Step();
        // Worked sequence: 30 damage takes 100 to 70; -1000 heals but is capped at 100; 99 leaves
        // 1, still alive; 500 floors at 0 and marks the enemy dead, and exactly 100 kills the
        // offline enemy.
        enemy.TakeDamage(30);
        enemyOffline.TakeDamage(30);
        Assert.Equal(70, enemy.health);
        Assert.Equal(70, enemyOffline.health);
        enemy.TakeDamage(-1000);
        enemyOffline.TakeDamage(-1000);
        Assert.Equal(100, enemy.health);
        Assert.Equal(100, enemyOffline.health);
        enemy.TakeDamage(99);
        Assert.False(enemy.dead);
        enemy.TakeDamage(500);
        enemyOffline.TakeDamage(100);
        Assert.Equal(0, enemy.health);
        Assert.True(enemy.dead);
        Assert.True(enemyOffline.dead);
        // One more frame removes the dead enemies, so nothing tagged Enemy is left.
        Host.Step();
        Assert.Empty(GameObject.FindGameObjectsWithTag("Enemy"));
    }

    [Fact]
    public void GunShootsOnlyWithAmmoAndAtItsRate()
    {
        Gun gun = new GameObject("Gun").AddComponent<Gun>();
        // 120 shots per minute gives 60 / 120 = 0.5 seconds between shots.
        gun.shotsPerMinute = 120;
        Host.Step();
        Assert.Equal(0.5f, gun.secondsBetweenShots);
        Assert.True(gun.CanShoot());
        // Setting the next shot time by hand mimics a shot, and waiting the 0.5 s clears it. An
        // empty magazine blocks shooting whatever the time, until ReloadAmmo refills it to 30.
        gun.nextPossibleShootTime = Time.time + gun.secondsBetweenShots;
        Assert.False(gun.CanShoot());
        Wait(0.5f);
        Assert.True(gun.CanShoot());
        gun.currentAmmoInMag = 0;
        Assert.False(gun.CanShoot());
        gun.ReloadAmmo();
        Assert.Equal(30, gun.currentAmmoInMag);
    }

    [Fact]
    public void ScreenFadesInNameTagsFaceTheOtherCameraAndOnlyTheHeldWeaponShows()
    {
        // At the start the screen is fully covered and the sound is muted; 3.1 s later the cover
        // has faded out and the volume is back to 1.
        Assert.Equal(1, Fade.alphaVal);
        Assert.Equal(0, AudioListener.volume);
        Wait(3.1f);
        Assert.Equal(0, Fade.alphaVal);
        Assert.Equal(1, AudioListener.volume);

        NetworkServer.active = true;
        NetworkManager manager = new GameObject("Manager").AddComponent<NetworkManager>();
        manager.playerPrefab = Scenes.Player(true);
        manager.ServerChangeScene("Mission 1");
        Wait(0.5f);
        PlayerCharacterController local = Find<PlayerCharacterController>();
        GameObject other = Object.Instantiate(manager.playerPrefab, new Vector3(5, 0, 10), Quaternion.identity);
        Wait(2);
        Transform nameTag = other.GetComponentInChildren<RotateToCamera>().transform;
        // The expected yaw is the direction from a point 4 units above the tag to the local
        // camera, turned by 180, so the tag's forward points away from the camera. DeltaAngle
        // compares the two angles within a degree across the 0/360 wrap.
        float toward = Quaternion.LookRotation(local.cam.position - (nameTag.position + Vector3.up * 4)).eulerAngles.y + 180;
        Assert.InRange(Mathf.DeltaAngle(nameTag.eulerAngles.y, toward), -1, 1);

        // After switching to the Thompson, the Garand's object is forced active by hand; its
        // renderer still ends up disabled while the Thompson's is enabled, so visibility follows
        // the held weapon and not the object's active state.
        Click("M1 Garand");
        Click("Thompson");
        GameObject garand = local.thirdPersonWeapons[0], thompson = local.thirdPersonWeapons[1];
        Assert.False(garand.activeSelf);
        garand.SetActive(true);
        Frames();
        Assert.True(thompson.GetComponent<Renderer>().enabled);
        Assert.False(garand.GetComponent<Renderer>().enabled);
    }
}
