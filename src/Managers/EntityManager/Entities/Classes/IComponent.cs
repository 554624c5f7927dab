/*
 * Entity component lifecycle: Initialize, Tick and LateTick, and Dispose, with IsTickable and
 * IsLateTickable reporting whether the two tick calls are wanted. Also declares an animator
 * extension and a material animator for flashes, alpha and fades.
 */
using UnityEngine;

namespace Game.Managers.EntityManager.Entities.Classes
{
    public interface IComponent
    {
        bool IsTickable();
        bool IsLateTickable();
        void Initialize();
        void Tick();
        void LateTick();
        void Dispose();
    }

    public interface ICharacterAnimatorComponent : IComponent
    {
        void SetAttackType(int assetAttackAnimation);
        void Stop();
        void SetServerSelectAttackType(bool b);
    }

    public interface IMaterialAnimator
    {
        void Flash(Color c);
        void SetAlpha(float f);
        void FadeTo(float target, float timeout, float delay);
        void SetBaseColor(Color color);
    }
}
