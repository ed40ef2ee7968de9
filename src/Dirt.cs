/*
 * Floor dirt that a player in the Wash state cleans in two steps. InterractWithWait starts the
 * wait state, the wash animation and the particles. Interract later ends the animation, restores
 * the previous job state and destroys the object. On a client, each step also sends a "DC|" JSON
 * packet to the host with this spot's index and whether the effect is starting. Destroying the
 * dirt tells both DirtSpawner and the parent DirtSpawn, so the count drops and the spot can be
 * used again, unless SkipDestroyNotify was called first.
 */
using UnityEngine;
using UnityEngine.Events;

public class Dirt : InterractObject
{
    private PlayerJobStates jobStates;
    private PlayerAnimation playerAnimation;
    private DirtSpawner dirtSpawner;
    private DirtSpawn ParentSpawn;
    private bool skipDestroyNotify;
    private bool washEffectActive;

    [SerializeField] private AudioClip WashClip;

    [SerializeField] private UnityEvent onDirtWash;

    [SerializeField] private ParticleSystem puddleParticle;
    [SerializeField] private ParticleSystem waterSplashParticle;
    protected  void Start()
    {
        WaitInterracing = true;

        // Found once here. If no DirtSpawner exists it stays null, and both the network sends and
        // the spawner notice on destroy are skipped.
        dirtSpawner = FindObjectOfType<DirtSpawner>();
    }

    public void SetParentSpawn(DirtSpawn spawn)
    {
        ParentSpawn = spawn;
    }

    public void SetWashEvent(UnityEvent Event)
    {
        onDirtWash = Event;
    }

    public override void Interract()
    {
        ResolvePlayerContext();
        if (playerAnimation != null)
            playerAnimation.EndAnimation("DirtWash");

        if (jobStates != null && jobStates.CurrentState != null)
        {
            jobStates.ReturnPreviousState();
        }
        // Only clients send this packet. Elsewhere, the count update happens in OnDestroy.
        if (CoopLanRuntime.IsClient && dirtSpawner != null)
        {
            DirtCommandPacket packet = new DirtCommandPacket
            {
                spawnIndex = dirtSpawner.GetSpawnIndex(ParentSpawn),
                playWashEffect = false
            };
            CoopLanRuntime.SendClientMessage?.Invoke("DC|" + JsonUtility.ToJson(packet));
        }
        
        // Invoked before Destroy, which Unity defers to the end of the frame, so listeners can
        // still reach this object.
        onDirtWash?.Invoke();
        Destroy(gameObject);
    }

    public override void InterractWithWait()
    {
        ResolvePlayerContext();
        // With no resolved player there is nothing to animate, so the wash does not start and
        // base.InterractWithWait is not called.
        if (jobStates == null || playerAnimation == null)
        {
            return;
        }

        jobStates.SetWaitState();
        playerAnimation.PlayAnimation("DirtWash", WashClip);
        PlayWashEffect();

        if (CoopLanRuntime.IsClient && dirtSpawner != null)
        {
            DirtCommandPacket packet = new DirtCommandPacket
            {
                spawnIndex = dirtSpawner.GetSpawnIndex(ParentSpawn),
                playWashEffect = true
            };
            CoopLanRuntime.SendClientMessage?.Invoke("DC|" + JsonUtility.ToJson(packet));
        }
        base.InterractWithWait();
    }
    public override bool CheckInterractable() // Если подходит состояние уборки, то убирай 
    {
        ResolvePlayerContext();
        if (jobStates != null)
        {
            if (jobStates.CurrentState.StateType == PlayerStateType.Wash && CanInterracting)
                return true;
            else
                return false;
        }
        else return false;
    }
    public void SkipDestroyNotify()
    {
        skipDestroyNotify = true;
    }
    /// <summary>
    /// Returns true once PlayWashEffect has run, because washEffectActive is never cleared. It is
    /// also true while either particle system is playing. DirtSpawner's network snapshot reads
    /// this.
    /// </summary>
    public bool IsWashEffectActive()
    {
        return washEffectActive || (puddleParticle != null && puddleParticle.isPlaying) || (waterSplashParticle != null && waterSplashParticle.isPlaying);
    }

    /// <summary>
    /// Can only turn the effect on. Passing false leaves everything as it is.
    /// </summary>
    public void ApplyNetworkWashEffect(bool active)
    {
        if (active)
        {
            PlayWashEffect();
        }
    }
    private void PlayWashEffect()
    {
        washEffectActive = true;

        if (puddleParticle != null && !puddleParticle.isPlaying)
            puddleParticle.Play();

        if (waterSplashParticle != null && !waterSplashParticle.isPlaying)
            waterSplashParticle.Play();
    }

    private void ResolvePlayerContext()
    {
        // With no current context, the fields keep the player found in an earlier call.
        PlayerInterract currentContext = CurrentPlayerInterractContext;
        if (currentContext == null)
        {
            return;
        }

        jobStates = currentContext.PlayerJobStates;
        playerAnimation = jobStates != null ? jobStates.GetComponent<PlayerAnimation>() : null;
    }
    private void OnDestroy() // Когда уничтожается разрешаем новый спаун 
    {
        // Set when a network sync has already cleared the spot and fixed the count. Notifying
        // again would take this dirt off the count twice.
        if (skipDestroyNotify)
        {
            return;
        }

        if (dirtSpawner != null)
            dirtSpawner.DeleteDirt();

        if (ParentSpawn != null)
            ParentSpawn.DeleteDirt();
    }


}
