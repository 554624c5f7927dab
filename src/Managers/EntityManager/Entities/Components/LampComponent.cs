/*
 * Shows a lamp's lit sprite at night and its unlit sprite by day. The entity's first child holds
 * the lit renderer and its second child the unlit one, so the prefab's child order matters. Both
 * are set on reinitialization and again on each hour update from the day time manager, and exactly
 * one of the two is active at a time.
 */
using System;
using DG.Tweening;
using Game.Managers.DayTimeManager;
using Game.Managers.EntityManager.Entities.Classes;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Components
{
    public class LampComponent : IDisposable, IComponent
    {
        private readonly DayTimeManager.DayTimeManager _dayTimeManager;

        private readonly IEntity _entity;
        private readonly SpriteRenderer _offRenderer;
        private readonly SpriteRenderer _onRenderer;
        private readonly SignalBus _signalBus;

        private EntityManager _entityManager;

        public LampComponent(IEntity entity, SignalBus signalBus, DayTimeManager.DayTimeManager dayTimeManager)
        {
            _onRenderer = entity.GetTransform().GetChild(0).GetComponent<SpriteRenderer>();
            _offRenderer = entity.GetTransform().GetChild(1).GetComponent<SpriteRenderer>();
            _entity = entity;
            _signalBus = signalBus;
            _dayTimeManager = dayTimeManager;
            _entity.ReinitializeHandler += OnReset;
            // The hour signal is global; this subscription is removed again in Dispose.
            _signalBus.Subscribe<DayTimeHourUpdatedSignal>(OnDayTimeChanged);
        }

        public bool IsTickable()
        {
            return false;
        }

        public bool IsLateTickable()
        {
            return false;
        }

        public void Initialize()
        {
        }

        public void Tick()
        {
        }

        public void LateTick()
        {
        }

        public void Dispose()
        {
            _entity.ReinitializeHandler -= OnReset;
            _signalBus.Unsubscribe<DayTimeHourUpdatedSignal>(OnDayTimeChanged);
        }

        /// <summary>
        /// Reads IsNight afresh on every hour signal rather than tracking when night begins or
        /// ends.
        /// </summary>
        private void OnDayTimeChanged()
        {
            _onRenderer.gameObject.SetActive(_dayTimeManager.IsNight());
            _offRenderer.gameObject.SetActive(!_dayTimeManager.IsNight());
        }

        private void OnReset()
        {
            _onRenderer.gameObject.SetActive(_dayTimeManager.IsNight());
            _offRenderer.gameObject.SetActive(!_dayTimeManager.IsNight());
        }
    }
}
