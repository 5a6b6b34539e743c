using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instace;

    public bool mobileControl;

    private void Awake()
    {
        Instace = this;
    }
}
