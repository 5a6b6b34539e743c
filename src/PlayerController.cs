/*
 * Each frame, the player object hands itself to every PlayerAction on it, and it offers the aim
 * and UI helpers that those actions and animation events call. The Animator is fetched in Awake,
 * so it must already be on the object when this component is added.
 */
using System.Collections;
using UnityEngine;
using TorroFen.GodOfWar;

public class PlayerController : MonoBehaviour
{
    #region SerializeField
    [Header("Player Data")]

    [SerializeField] private PlayerData _data;

    [SerializeField] private RuntimeAnimatorController _defaultAnimator;

    [Header("UI")]

    [SerializeField] private GameObject _aimUI;

    [SerializeField] private GameObject[] _weaponUI;

    [SerializeField] private GameObject _axeCallBackUI;
    #endregion

    public Animator Animator { get; private set; }
    public PlayerData Data => _data;
    public RuntimeAnimatorController DefaultAnimator => _defaultAnimator;
    public GameObject AimUI => _aimUI;
    public bool IsGrounded { get; set; } = true;
    public bool IsTakingDamage { get; set; }
    public bool BlockMovement { get; set; }

    private void Awake()
    {
        Animator = GetComponent<Animator>();
    }

    private void Update()
    {
        // Actions run in the order their components were added.
        foreach (var action in GetComponents<PlayerAction>())
        {
            action.HandleAction(this);
        }
    }

    public void Aim(bool state)
    {
        Animator.SetBool(PlayerAnimationConstants.IsAimming, state);
    }

    public void WaitAndAim(bool state)
    {
        StartCoroutine(WaitAim(state));
    }

    /// <summary>
    /// Aim is applied 0.2 s later; several calls each queue their own delay, and the last one to
    /// finish sets the final value.
    /// </summary>
    IEnumerator WaitAim(bool state)
    {
        yield return new WaitForSeconds(0.2f);
        Aim(state);
    }

    public void SetWeaponUI(int index)
    {
        // An index outside 0..Length-1, such as -1, hides every icon.
        for (int i = 0; i < _weaponUI.Length; i++)
        {
            _weaponUI[i].SetActive(i == index);
        }
    }

    public void AxeCallBackUI(bool state)
    {
        _axeCallBackUI.SetActive(state);
    }
}
