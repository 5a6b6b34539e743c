/*
 * Holds the axe's particle, trail and audio settings plus its Activated and IsAttacking flags. It
 * implements IWeaponEffect, so GodOfWarClass.ShowWeaponEffect can switch its trail. Both audio
 * methods look up the AudioSource on the same object on every call.
 */
using UnityEngine;

namespace TorroFen.GodOfWar
{
    public class Leviathan : MonoBehaviour, IWeaponEffect
    {
        public ParticleSystem GlowParticle;
        public ParticleSystem TrailParticle;
        public ParticleSystem CatchParticle;
        public TrailRenderer TrailRenderer;
        public float ThrowPower;
        public AudioClip SwingClip;
        public AudioClip CatchClip;
        public bool Activated;
        public bool IsAttacking;

        /// <summary>
        /// Only the trail renderer follows the flag; the particle systems are not touched here.
        /// </summary>
        public void ShowEffect(bool state)
        {
            TrailRenderer.emitting = state;
        }

        public void PlaySwingAudio()
        {
            var audio = GetComponent<AudioSource>();
            audio.clip = SwingClip;
            // Looped, so the swing clip keeps sounding until the source is stopped.
            audio.loop = true;
            audio.Play();
        }

        public void PlayCatchAudio()
        {
            GetComponent<AudioSource>().PlayOneShot(CatchClip);
        }
    }
}
