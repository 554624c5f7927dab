/*
 * Makes a lamp hat react to the time of day. The hat's container takes the day-time manager from
 * its parent container and adds a component that subscribes to hour updates on each reinitialize.
 * On every update it switches the hat between its lit and unlit children. The subscription is
 * removed on despawn, so a pooled hat listens only while it is in use.
 */
using Game.Managers.DayTimeManager;
using Game.Managers.EntityManager.Entities.Classes;
using ServerDefinitions;
using System;
using UnityEngine;
using Zenject;

namespace Game.Managers.EntityManager.Entities.Hats
{
    public class LampHat : BaseHat
    {
        protected override void Install()
        {
            base.Install();

            Container.BindInstance(ParentContainer.Resolve<DayTimeManager.DayTimeManager>());
            Container.BindInterfacesAndSelfTo<LampHatComponent>().AsSingle().NonLazy();
        }
    }

    public class LampHatComponent : IDisposable
    {
        private readonly BaseHat _hat;
        private readonly SignalBus _signalBus;
        private readonly DayTimeManager.DayTimeManager _dayTimeManager;

        private readonly GameObject _onState;
        private readonly GameObject _offState;
        private readonly GameObject _light;

        public LampHatComponent(BaseHat hat, DayTimeManager.DayTimeManager dayTimeManager, SignalBus signalBus)
        {
            _hat = hat;
            _signalBus = signalBus;
            _dayTimeManager = dayTimeManager;

            // Child order must match the prefab: index 0 is the on look, 1 the off look and 2 the
            // light. A prefab with fewer than three children makes GetChild throw here.
            _onState = _hat.transform.GetChild(0).gameObject;
            _offState = _hat.transform.GetChild(1).gameObject;
            _light = _hat.transform.GetChild(2).gameObject;

            _hat.DespawnedHandler += OnDespawned;
            _hat.ReinitializeHandler += Reinitialize;
        }

        public void Dispose()
        {
            _hat.ReinitializeHandler -= Reinitialize;
            _hat.DespawnedHandler -= OnDespawned;
        }

        public void Reinitialize()
        {
            _signalBus.Subscribe<DayTimeHourUpdatedSignal>(OnDayTimeHourUpdated);
            CheckEnableLight();
        }

        private void OnDayTimeHourUpdated()
        {
            CheckEnableLight();
        }

        private void CheckEnableLight()
        {
            _light.gameObject.SetActive(_dayTimeManager.IsNight());

            _onState.gameObject.SetActive(_dayTimeManager.IsNight());
            _offState.gameObject.SetActive(!_dayTimeManager.IsNight());
        }

        public void OnDespawned()
        {
            // TryUnsubscribe tolerates a despawn with no active subscription. Paired with the
            // Subscribe in Reinitialize, it keeps each reuse to one subscription.
            _signalBus?.TryUnsubscribe<DayTimeHourUpdatedSignal>(OnDayTimeHourUpdated);
        }
    }
}
