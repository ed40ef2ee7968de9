/*
 * Sends the local player's position, flip and animator values as "PI|" lines every
 * sendIntervalSeconds. Each other player is shown as a remotePlayerPrefab instance, keyed by
 * player id. An incoming position becomes that view's target, and Tick glides the view toward it
 * at smoothSpeed units per second. A view more than snapDistance away jumps straight there. A
 * "PL|id" line destroys that player's view. Packets that carry the local id are ignored.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class CoopLanPlayerSync : MonoBehaviour
{
    [SerializeField] private GameObject remotePlayerPrefab;
    [SerializeField] private TextMeshProUGUI statusText;
    [SerializeField] private float sendIntervalSeconds = 0.1f;
    [SerializeField] private float smoothSpeed = 9f;
    [SerializeField] private float snapDistance = 6.5f;

    private float sendTimer;
    private string shownStatus;
    private GameObject localPlayer;
    private SpriteRenderer localSprite;
    private Animator localAnimator;
    private readonly Dictionary<int, RemotePlayerView> remotePlayers = new Dictionary<int, RemotePlayerView>();

    public void Initialize(bool startAsHost)
    {
        ResolveLocalPlayer();
    }

    /// <summary>
    /// The text is only written when the status string differs from the last one shown.
    /// </summary>
    public void SetConnectionState(bool connected, string status)
    {
        if (statusText == null || status == shownStatus)
        {
            return;
        }

        shownStatus = status;
        statusText.text = status;
    }

    public void BuildOutgoingMessages(List<string> messages)
    {
        // Nothing is sent until a player id has been given (it stays -1 until then).
        if (CoopLanRuntime.LocalPlayerId < 0)
        {
            return;
        }

        sendTimer += Time.fixedDeltaTime;
        if (sendTimer < sendIntervalSeconds)
        {
            return;
        }

        sendTimer = 0f;
        // Looks the local player up again if it was not found at Initialize or has been destroyed
        // since.
        if (localPlayer == null)
        {
            ResolveLocalPlayer();
        }

        if (localPlayer == null)
        {
            return;
        }

        PlayerNetworkPacket packet = new PlayerNetworkPacket();
        packet.playerId = CoopLanRuntime.LocalPlayerId;
        packet.x = localPlayer.transform.position.x;
        packet.y = localPlayer.transform.position.y;
        // Without a SpriteRenderer, the flip is sent as false.
        packet.flipX = localSprite != null && localSprite.flipX;
        if (localAnimator != null)
        {
            packet.horizontal = localAnimator.GetFloat("Horizontal");
            packet.vertical = localAnimator.GetFloat("Vertical");
            packet.magnitude = localAnimator.GetFloat("Magnitude");
        }

        messages.Add("PI|" + JsonUtility.ToJson(packet));
    }

    public void HandleIncomingLine(string line)
    {
        if (line.StartsWith("PL|"))
        {
            RemoveRemotePlayer(int.Parse(line.Substring("PL|".Length)));
            return;
        }

        if (!line.StartsWith("PI|"))
        {
            return;
        }

        PlayerNetworkPacket packet = JsonUtility.FromJson<PlayerNetworkPacket>(line.Substring("PI|".Length));
        if (packet == null || packet.playerId == CoopLanRuntime.LocalPlayerId)
        {
            return;
        }

        Vector2 targetPosition = new Vector2(packet.x, packet.y);
        RemotePlayerView state;
        // A new view is made when the id is unknown or its old view was destroyed (Unity null).
        // Without a prefab, the packet is dropped.
        if (!remotePlayers.TryGetValue(packet.playerId, out state) || state.view == null)
        {
            if (remotePlayerPrefab == null)
            {
                return;
            }

            GameObject view = Instantiate(remotePlayerPrefab, targetPosition, Quaternion.identity);
            state = new RemotePlayerView
            {
                view = view,
                sprite = view.GetComponent<SpriteRenderer>(),
                animator = view.GetComponent<Animator>()
            };
            remotePlayers[packet.playerId] = state;
        }

        state.targetPosition = targetPosition;
        // With snapDistance 6.5: a view at (0,0) and a target at (10,0) are 10 apart, so it jumps.
        // A target at (3,0) is left for Tick to glide to.
        if (Vector2.Distance(state.view.transform.position, targetPosition) > snapDistance)
        {
            state.view.transform.position = targetPosition;
        }

        if (state.sprite != null)
        {
            state.sprite.flipX = packet.flipX;
        }

        if (state.animator != null)
        {
            state.animator.SetFloat("Horizontal", packet.horizontal);
            state.animator.SetFloat("Vertical", packet.vertical);
            state.animator.SetFloat("Magnitude", packet.magnitude);
        }
    }

    public void Tick()
    {
        // With smoothSpeed 9 at 60 fps, each frame moves about 0.15 units.
        float step = smoothSpeed * Time.deltaTime;
        foreach (KeyValuePair<int, RemotePlayerView> kv in remotePlayers)
        {
            RemotePlayerView state = kv.Value;
            if (state.view == null)
            {
                continue;
            }

            Vector2 current = state.view.transform.position;
            state.view.transform.position = Vector2.MoveTowards(current, state.targetPosition, step);
        }
    }

    /// <summary>
    /// Destroys every remote view and empties the table, so later packets create new views.
    /// </summary>
    public void ClearRemotePlayers()
    {
        foreach (KeyValuePair<int, RemotePlayerView> kv in remotePlayers)
        {
            if (kv.Value.view != null)
            {
                Destroy(kv.Value.view);
            }
        }

        remotePlayers.Clear();
    }

    private void RemoveRemotePlayer(int playerId)
    {
        RemotePlayerView state;
        if (!remotePlayers.TryGetValue(playerId, out state))
        {
            return;
        }

        if (state.view != null)
        {
            Destroy(state.view);
        }

        remotePlayers.Remove(playerId);
    }

    private void ResolveLocalPlayer()
    {
        localPlayer = GameObject.FindGameObjectWithTag("Player");
        if (localPlayer != null)
        {
            localSprite = localPlayer.GetComponent<SpriteRenderer>();
            localAnimator = localPlayer.GetComponent<Animator>();
        }
    }

    /// <summary>
    /// Per-remote-player state: the view, its sprite and animator, and the newest target position.
    /// </summary>
    private class RemotePlayerView
    {
        public GameObject view;
        public SpriteRenderer sprite;
        public Animator animator;
        public Vector2 targetPosition;
    }
}
