/*
 * Publishes the most recently awakened GameManager as the static Instance, which carries the
 * mobileControl flag.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public bool mobileControl;

    private void Awake()
    {
        Instance = this;
    }
}
