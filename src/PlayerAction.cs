/*
 * Base for the player components that PlayerController.Update finds on its own object and calls
 * once per frame, passing itself in.
 */
using UnityEngine;

public abstract class PlayerAction : MonoBehaviour
{
    public abstract void HandleAction(PlayerController controller);
}
