using UnityEngine;

// Sits on each first-person weapon; its weapon's animation clips call these as events,
// and each is handed on to the player controller above it.
public class AnimEvents : MonoBehaviour
{
    public int orderInLoadout;

    void Shoot()
    {
        transform.parent.SendMessageUpwards("BoomBoom");
    }

    void ShootRocket()
    {
        transform.parent.SendMessageUpwards("CmdShootRocket");
    }

    void Reload()
    {
        transform.parent.SendMessageUpwards("CmdReload");
        GetComponent<Animator>().SetBool("Reloading", false);
    }

    void PlaySound(int i)
    {
        transform.parent.SendMessageUpwards("Play", i);
    }

    void ResetMelee()
    {
        transform.parent.SendMessageUpwards("ResetMelee");
    }
}
