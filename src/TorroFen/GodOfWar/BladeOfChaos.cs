/*
 * Blade visuals: ShowEffect switches the trail's emission, and BladeEffect starts or stops the
 * fire particles; both fields must be assigned before either call.
 */
using UnityEngine;

namespace TorroFen.GodOfWar
{
    public class BladeOfChaos : MonoBehaviour, IWeaponEffect
    {
        public TrailRenderer TrailRenderer;
        public ParticleSystem FireParticle;

        public void ShowEffect(bool state)
        {
            TrailRenderer.emitting = state;
        }

        public void BladeEffect(bool state)
        {
            if (state)
                FireParticle.Play();
            else
                FireParticle.Stop();
        }
    }
}
